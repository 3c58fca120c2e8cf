namespace RobICI.NET
{
	/// <summary>
	/// the signal quality used by RobICI
	/// </summary>
	public enum SignalQuality
	{
		/// <summary>
		/// let the system determine the quality of the signal
		/// </summary>
		Unknown     = 0,
		/// <summary>
		/// the signal is not available
		/// </summary>
		Unavailable = 1,
		/// <summary>
		/// the signal is bad
		/// </summary>
		Bad         = 2,
		/// <summary>
		/// the signal is good
		/// </summary>
		Good        = 3
	}
}
