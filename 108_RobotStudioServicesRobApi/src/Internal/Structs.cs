/*
 * Interop structs and enums used by the event and IPC methods of IRobCommServer. Sequential layout
 * with Pack = 4 fixes field order and alignment, so reordering or retyping a field changes the
 * native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.Internal
{
    public enum RobContainData
    {
        Data = 0,
        NoData = 1,
        BinaryData = 2
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobEventParams
    {
        public IntPtr riid; // GUID
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pSink;
        public uint subscriptionType;
        public uint pollTime;
        public uint userDef;
        public RobContainData containData;
    }

    /// <summary>
    /// With Pack = 4 the header is 28 bytes: RobIPCParams takes 16 (an int-sized enum, four shorts
    /// and an int), uasUid 4, bodySize 4 and the short service 2, followed by 2 bytes of padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobIPCHeaderInternal
    {
        public RobIPCParams ipcParams;
        public uint uasUid;
        public int bodySize;
        public RobIPCServices service;
    }

    public enum RobIPCMsgType
    {
        RobIPCMessageType = 1,
        RobIPCPackageType = 5,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobIPCParams
    {
        public RobIPCMsgType msgType;
        public short did;
        public short sid;
        public short cmd;
        public short userDef;
        public int userData;
    }

    public enum RobIPCServices : short
    {
        RobIPCServiceCtrl = 1,
        RobIPCServiceConnect = 2,
        RobIPCServiceDisconnect = 3,
        RobIPCServiceSend = 4,
    }
}
