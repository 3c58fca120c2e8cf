using System;

namespace DRAVEVIO.Robotics.Internal
{
    /// <summary>
    /// Specifies the physical state of an IO bus. These states apply to any bus in the controller.
    /// </summary>
    public enum IOBusPhysState
    {
        /// <summary>The physical state could not be retrieved.</summary>
        Unknown = 0,
        /// <summary>The bus is not running.</summary>
        Halted = 1,
        /// <summary>The bus is running.</summary>
        Running = 2,
        /// <summary>An error has occurred on the bus.</summary>
        Error = 3,
        /// <summary>The bus is starting up.</summary>
        Startup = 4,
        /// <summary>The bus is initializing.</summary>
        Init = 5
    }

    /// <summary>
    /// Specifies the physical state of an IO unit. These states apply to any unit on any bus in the controller.
    /// </summary>
    public enum IOUnitPhysState
    {
        /// <summary>The physical state could not be retrieved.</summary>
        Unknown = 0,
        /// <summary>The IO unit is deactivated.</summary>
        Deactivated = 1,
        /// <summary>The IO unit is running.</summary>
        Running = 2,
        /// <summary>An error has occurred on the IO unit.</summary>
        Error = 3,
        /// <summary>The IO unit is not present.</summary>
        Unconnected = 4,
        /// <summary>The IO unit has not been configured.</summary>
        Unconfigured = 5,
        /// <summary>The IO unit is starting up.</summary>
        Startup = 6,
        /// <summary>The IO unit is initializing.</summary>
        Init = 7
    }

    /// <summary>
    /// Specifies the logical state of an IO bus. These states apply to any bus in the controller.
    /// </summary>
    public enum IOBusLogState
    {
        /// <summary>The logic state could not be retrieved.</summary>
        Unknown = 0,
        /// <summary>The bus has been stopped. Its configuration can be changed.</summary>
        Stopped = 1,
        /// <summary>The bus has been started. Its configuration cannot be changed.</summary>
        Started = 2
    }

    /// <summary>
    /// Specifies the logical state of an IO unit. These states apply to any unit on any bus in the controller.
    /// </summary>
    public enum IOUnitLogState
    {
        /// <summary>The logic state could not be retrieved.</summary>
        Unknown = 0,
        /// <summary>The IO unit is disabled.</summary>
        Disabled = 1,
        /// <summary>The IO unit is enabled.</summary>
        Enabled = 2
    }

	/// <summary>
	/// A data class representing a single IO bus.
	/// </summary>
	public struct IOBusData
	{
		/// <summary>
		/// The name of the IO bus.
		/// </summary>
		public string Name;
		/// <summary>
		/// The type of the IO bus.
		/// </summary>
		public string Type;
		/// <summary>
		/// The physical state of the IO bus.
		/// </summary>
		public IOBusPhysState State;
	}

	/// <summary>
	/// A data class representing an IO unit including its mask and data parts.
	/// </summary>
	public struct IOUnitData
	{
		/// <summary>
		/// Mask part
		/// </summary>
		public byte mask;
		/// <summary>
		/// Data part
		/// </summary>
		public byte data;
	}
}
