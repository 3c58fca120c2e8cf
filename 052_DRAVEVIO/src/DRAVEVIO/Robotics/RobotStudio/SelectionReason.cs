namespace DRAVEVIO.Robotics.RobotStudio {
	/// <summary>
	/// A enumeration detailing the reason for the current selection
	/// </summary>
	public enum SelectionReason
	{
		/// <summary>
		/// No reason given
		/// </summary>
		None,
		/// <summary>
		/// The selection has been updated by a new object being created
		/// </summary>
		ObjectCreated,
		/// <summary>
		/// The selection was modified from the object browser
		/// </summary>
		Browser,
		/// <summary>
		/// The selection was modified in the graphics window
		/// </summary>
		Graphics
	};
}
