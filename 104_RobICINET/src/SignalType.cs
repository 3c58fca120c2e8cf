namespace RobICI.NET
{
	/// <summary>
	/// the data-type of the signal
	/// </summary>
	public enum SignalType
	{
		/// <summary>
		/// a signed integer value
		/// </summary>
		Integer,
		/// <summary>
		/// a true/false value
		/// </summary>
		Boolean,
		/// <summary>
		/// a floating point value
		/// </summary>
		Float
	}
}
