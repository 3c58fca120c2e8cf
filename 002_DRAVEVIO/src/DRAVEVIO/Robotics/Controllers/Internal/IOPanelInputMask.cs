namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Enum describing IO Panel input mask.
	/// Needed to identify which bits should be changed in order
	/// to do what was only specified with bits.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum IOPanelInputMask
	{
		/// <summary>
		/// None selected.
		/// </summary>
		None = 0,
		/// <summary>
		/// Emergency Stop for Channel 1.
		/// </summary>
		Es1 = 1,
		/// <summary>
		/// Emergency Stop for Channel 2.
		/// </summary>
		Es2 = 2,
		/// <summary>
		/// Emergency Stop Input for channel 1 from base frame.
		/// </summary>
		SoftEsi = 4,
		/// <summary>
		/// Enable for Channel 1.
		/// </summary>
		En1 = 8,
		/// <summary>
		/// Enable for Channel 2.
		/// </summary>
		En2 = 16,
		/// <summary>
		/// Automatic mode for Channel 1.
		/// </summary>
		Auto1 = 32,
		/// <summary>
		/// Automatic mode for Channel 2.
		/// </summary>
		Auto2 = 64,
		/// <summary>
		/// Manual Mode for Channel 1.
		/// </summary>
		Man1 = 128,
		/// <summary>
		/// Manual full speed for Channel 1.
		/// </summary>
		ManFs1 = 256,
		/// <summary>
		/// Manual mode for Channel 2.
		/// </summary>
		Man2 = 512,
		/// <summary>
		/// Manual full speed for Channel 2.
		/// </summary>
		ManFs2 = 1024,
		/// <summary>
		/// Start button pressed.
		/// </summary>
		Start = 2048,
		/// <summary>
		/// Motor on button pressed.
		/// </summary>
		MonPb = 4096,
		/// <summary>
		/// Safeguard Stop for Channel 1.
		/// </summary>
		As1 = 8192,
		/// <summary>
		/// Safeguard Stop for channel 2.
		/// </summary>
		As2 = 16384,
		/// <summary>
		/// Safeguard stop input for channel 1 from base frame.
		/// </summary>
		SoftAsi = 32768,
		/// <summary>
		/// General Stop for Channel 1.
		/// </summary>
		Gs1 = 65536,
		/// <summary>
		/// General Stop for Channel 2.
		/// </summary>
		Gs2 = 131072,
		/// <summary>
		/// General Stop input for channel 1 from the base frame.
		/// </summary>
		SoftGsi = 262144,
		/// <summary>
		/// Superior Emergency Stop for Channel 1.
		/// </summary>
		SupEs1 = 524288,
		/// <summary>
		/// Superior Emergency Stop for Channel 2.
		/// </summary>
		SupEs2 = 1048576,
		/// <summary>
		/// Superior Emergency Stop input for channel 1 from the base frame.
		/// </summary>
		SoftSsi = 2097152,
		/// <summary>
		/// Interlocking deadman for channel 1.
		/// </summary>
		Ch1 = 4194304,
		/// <summary>
		/// Interlocking deadman for channel 2.
		/// </summary>
		Ch2 = 8388608,
		/// <summary>
		/// Enable Input for channel 1.
		/// </summary>
		Enable1 = 16777216,
		/// <summary>
		/// Enable 2-step for channel 1.
		/// </summary>
		Enable2_1 = 33554432,
		/// <summary>
		/// Enable 2-step for channel 1.
		/// </summary>
		Enable2_2 = 67108864,
		/// <summary>
		/// Enable 2-step for channel 2.
		/// </summary>
		Enable2_3 = 134217728,
		/// <summary>
		/// Enable 2-step for channel 2.
		/// </summary>
		Enable2_4 = 268435456,
	}
}
