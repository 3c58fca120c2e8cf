/*
 * Holds unmanaged copies of COM interface IDs, built once by the static constructor, for native
 * calls that take a pointer to a GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.Interop
{
    internal static class Guids
    {
        public static IntPtr IRobCallback;
        public static IntPtr IRobObjectEvents;
        public static IntPtr IRobIPCMessages;
        public static IntPtr IUnknown;

        static Guids()
        {
            IRobCallback = GuidToIntPtr(typeof(_IRobCallback).GUID);
            IRobObjectEvents = GuidToIntPtr(typeof(_IRobObjectEvents).GUID);
            IRobIPCMessages = GuidToIntPtr(typeof(_IRobIPCMessages).GUID);
            // The well-known COM interface ID of IUnknown.
            IUnknown = GuidToIntPtr(Guid.Parse("00000000-0000-0000-C000-000000000046"));
        }

        private static IntPtr GuidToIntPtr(Guid guid)
        {
            // Allocates HGlobal memory the size of a Guid, 16 bytes, and copies the struct into
            // it; the pointer stays valid until that memory is released.
            IntPtr userId = Marshal.AllocHGlobal(Marshal.SizeOf(guid));
            Marshal.StructureToPtr(guid, userId, false);
            return userId;
        }
    }
}
