using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
    /// <summary>
    /// What happened to a file in a replica.
    /// </summary>
    public enum FileChangedType
    {
        Unknown,
        Added,
        Changed,
        Deleted,
        Renamed
    }

    /// <summary>
    /// The replication state of a replica.
    /// </summary>
    public enum FileServiceState
    {
        Online,
        Offline,
        OutOfSync,
        Reset,
        ConnectionFailure
    }

    /// <summary>
    /// The operation of a replica that failed or was logged.
    /// </summary>
    public enum ReplicaOperation
    {
        Save,
        Rename,
        DeleteFile,
        CreateDirectory,
        GetFiles,
        PutFile,
        EndTransaction
    }

    /// <summary>
    /// The part of a machine that a replica mirrors.
    /// </summary>
    public enum ReplicatorElement
    {
        Controller,
        IPS,
        Connection
    }

    /// <summary>
    /// Raised by a replica when an operation cannot be carried out.
    /// </summary>
    public class ReplicaException : Exception
    {
        public ReplicaException(string message)
            : base(message)
        {
        }

        public ReplicaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
