using System;
using System.Runtime.Serialization;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// The controller does not offer the service asked for.
    /// </summary>
    [Serializable]
    public class ServiceNotSupportedException : GeneralException
    {
        public ServiceNotSupportedException() { }
        public ServiceNotSupportedException(string message) : base(message) { }
        public ServiceNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
        protected ServiceNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The system directory of the controller is corrupt.
    /// </summary>
    [Serializable]
    public class SystemDirectoryCorruptException : GeneralException
    {
        public SystemDirectoryCorruptException() { }
        public SystemDirectoryCorruptException(string message) : base(message) { }
        public SystemDirectoryCorruptException(string message, Exception innerException) : base(message, innerException) { }
        protected SystemDirectoryCorruptException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The resource (e.g. mastership) is held by another client.
    /// </summary>
    [Serializable]
    public class ResourceHeldException : GeneralException
    {
        public ResourceHeldException() { }
        public ResourceHeldException(string message) : base(message) { }
        public ResourceHeldException(string message, Exception innerException) : base(message, innerException) { }
        protected ResourceHeldException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// A buffer of the controller overflowed.
    /// </summary>
    [Serializable]
    public class ControllerBufferOverflowException : GeneralException
    {
        public ControllerBufferOverflowException() { }
        public ControllerBufferOverflowException(string message) : base(message) { }
        public ControllerBufferOverflowException(string message, Exception innerException) : base(message, innerException) { }
        protected ControllerBufferOverflowException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// No user is logged on, or the log-on was refused.
    /// </summary>
    [Serializable]
    public class AuthenticationException : GeneralException
    {
        public AuthenticationException() { }
        public AuthenticationException(string message) : base(message) { }
        public AuthenticationException(string message, Exception innerException) : base(message, innerException) { }
        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// A backup failed.
    /// </summary>
    [Serializable]
    public class BackupException : GeneralException
    {
        public BackupException() { }
        public BackupException(string message) : base(message) { }
        public BackupException(string message, Exception innerException) : base(message, innerException) { }
        protected BackupException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// The controller is in system failure and rejects the request.
    /// </summary>
    [Serializable]
    public class SysFailRejectException : GeneralException
    {
        public SysFailRejectException() { }
        public SysFailRejectException(string message) : base(message) { }
        public SysFailRejectException(string message, Exception innerException) : base(message, innerException) { }
        protected SysFailRejectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The user authorization system rejects the request: the user lacks a grant.
    /// </summary>
    [Serializable]
    public class UasRejectException : GeneralException
    {
        public UasRejectException() { }
        public UasRejectException(string message) : base(message) { }
        public UasRejectException(string message, Exception innerException) : base(message, innerException) { }
        protected UasRejectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// A text is no valid value of the RAPID data type.
    /// </summary>
    [Serializable]
    public class RapidDataFormatException : GeneralException
    {
        public RapidDataFormatException() { }
        public RapidDataFormatException(string message) : base(message) { }
        public RapidDataFormatException(string message, Exception innerException) : base(message, innerException) { }
        protected RapidDataFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// No RAPID symbol has the name searched for.
    /// </summary>
    [Serializable]
    public class RapidSymbolNotFoundException : GeneralException
    {
        public RapidSymbolNotFoundException() { }
        public RapidSymbolNotFoundException(string message) : base(message) { }
        public RapidSymbolNotFoundException(string message, string symbol) : base(message + ": " + symbol) { Symbol = symbol; }
        public RapidSymbolNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected RapidSymbolNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The name that was searched for.
        /// </summary>
        public string Symbol { get; private set; }
    }

    /// <summary>
    /// The controller has no RAPID task of that name.
    /// </summary>
    [Serializable]
    public class RapidTaskNotFoundException : GeneralException
    {
        public RapidTaskNotFoundException() { }
        public RapidTaskNotFoundException(string message) : base(message) { }
        public RapidTaskNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected RapidTaskNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The task has no module of that name.
    /// </summary>
    [Serializable]
    public class RapidModuleNotFoundException : GeneralException
    {
        public RapidModuleNotFoundException() { }
        public RapidModuleNotFoundException(string message) : base(message) { }
        public RapidModuleNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected RapidModuleNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The module has no routine of that name.
    /// </summary>
    [Serializable]
    public class RapidRoutineNotFoundException : GeneralException
    {
        public RapidRoutineNotFoundException() { }
        public RapidRoutineNotFoundException(string message) : base(message) { }
        public RapidRoutineNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected RapidRoutineNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The UI instruction of the task is no longer active (it was answered or ended).
    /// </summary>
    [Serializable]
    public class UIInstructionNotActiveException : GeneralException
    {
        public UIInstructionNotActiveException() { }
        public UIInstructionNotActiveException(string taskName) : base(taskName) { }
        public UIInstructionNotActiveException(string taskName, Exception innerException) : base(taskName, innerException) { }
        protected UIInstructionNotActiveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
