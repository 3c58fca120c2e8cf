/*
 * Declares Win32 and COM calls used by the interop layer: the CLSCTX flags and CoGetClassObject
 * for reaching a COM class factory, plus a wrapper that turns a path into its short form.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.Interop
{
    internal static class Win32
    {
        /// <summary>
        /// Values follow the COM CLSCTX bit flags; the last three members are unions, e.g.
        /// CLSCTX_SERVER is 0x1 | 0x4 | 0x10 = 0x15 and CLSCTX_ALL adds 0x2 to give 0x17.
        /// </summary>
        [Flags]
        public enum CLSCTX :uint
        {
            CLSCTX_INPROC_SERVER = 0x00000001,
            CLSCTX_INPROC_HANDLER = 0x00000002,
            CLSCTX_LOCAL_SERVER = 0x00000004,
            CLSCTX_INPROC_SERVER16 = 0x00000008,
            CLSCTX_REMOTE_SERVER = 0x00000010,
            CLSCTX_INPROC_HANDLER16 = 0x00000020,
            CLSCTX_RESERVED1 = 0x00000040,
            CLSCTX_RESERVED2 = 0x00000080,
            CLSCTX_RESERVED3 = 0x00000100,
            CLSCTX_RESERVED4 = 0x00000200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x00000400,
            CLSCTX_RESERVED5 = 0x00000800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x00001000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x00002000,
            CLSCTX_NO_FAILURE_LOG = 0x00004000,
            CLSCTX_DISABLE_AAA = 0x00008000,
            CLSCTX_ENABLE_AAA = 0x00010000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x00020000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into a thrown exception, and each Guid
        /// parameter is marshalled as a pointer to the GUID struct.
        /// </summary>
        [DllImport("ole32.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object CoGetClassObject(
            [MarshalAs(UnmanagedType.LPStruct)][In] Guid /*CLSID*/ rclsid,
            CLSCTX                               dwClsContext,
            IntPtr                               pServerInfo,
            [MarshalAs(UnmanagedType.LPStruct)][In] Guid /*IID*/ riid);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetShortPathName(string path, System.Text.StringBuilder shortPath, int shortPathLength);

        private const int MAX_PATH = 255;

        /// <summary>
        /// Fills a buffer of MAX_PATH characters and reads only the buffer; when Windows writes
        /// nothing, as for a path that does not exist, the input is returned unchanged.
        /// </summary>
        public static string GetShortPath(string path)
        {
            var shortPath = new System.Text.StringBuilder(MAX_PATH);
            GetShortPathName(path, shortPath, MAX_PATH);

            var uiResult = shortPath.ToString();

            // path doesn't exist, return original path
            if (string.IsNullOrEmpty(uiResult))
            {
                return path;
            }

            return uiResult;
        }
    }
}
