using System;


namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    /// <summary>
    /// Represents category of a controller.
    /// </summary>
    public enum CategoryType
    {
        Common = 0,
        Operational = 1,
        System = 2,
        Hardware = 3,
        Program = 4,
        Motion = 5,
        Operator = 6,
        IOCommunication = 7,
        User = 8,
        Internal = 10,
        Process = 11,
        Configuration = 12,
        /// <summary>
        /// Shares the value 12 with Configuration, so a value of 12 matches both names;
        /// Enum.ToString on 12 may return either one.
        /// </summary>
        [Obsolete("Category not in use any more", true)]
        SpotWeld = 12,
        /// <summary>
        /// Marked obsolete with error set to true, so any reference to it fails to compile; the
        /// value stays reserved.
        /// </summary>
        [Obsolete("Category not in use any more", true)]
        Paint = 13,
        [Obsolete("Category not in use any more", true)]
        Picker = 14,
    }


    /// <summary>
    /// Represents type of event log entry.
    /// </summary>
    public enum EventLogEntryType
    {
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        /// <summary>
        /// Information
        /// </summary>
        Information
    }



    /// <summary>
    /// MessageWrittenEventHandler delegate.
    /// </summary>
    [Obsolete("Use EventHandler<MessageWrittenEventArgs> instead")]
    public delegate void MessageWrittenEventHandler(Object sender, MessageWrittenEventArgs e);

}
