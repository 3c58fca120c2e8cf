using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    public struct RobIPCMaxProperties
    {
        public int MaxMessageSize;
        public int MaxPackageSize;
        public int MaxBodySize;
    }

    public struct RobIPCOutParams
    {
        public RobIPCParams Params;
        public byte[] Data;
    }
    
    /// <summary>
    /// Describes one IPC message slot; SlotId is the handle used for reads and writes, and SlotName
    /// is for lookup.
    /// </summary>
    public struct RobIPCSlot
    {
        /// <summary>
        /// Name of the slot.
        /// </summary>
        public string SlotName;

        /// <summary>
        /// Id of the slot, used to make an input or output to the slot.
        /// </summary>
        public short SlotId;

        /// <summary>
        /// For an input slot then this member hold the number of messages that can be queued for the slot. 
        /// </summary>
        public short QueueSize;

        /// <summary>
        /// Maximum message size.
        /// </summary>
        public int MaxMessageSize;

        /// <summary>
        /// If slot is remotely accessible then True.
        /// </summary>
        public bool RemoteAccessible;
    }    
}
