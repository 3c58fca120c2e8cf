namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Represents the current user selection.
	/// </summary>
	public sealed class Selection
	{
		public static ProjectSelection SelectedObjects
		{
			get
			{
				// One selection instance is shared for the process. Engine shutdown calls its
				// Shutdown method.
				return _selection;
			}
		}

        private static ProjectSelection _selection = new ProjectSelection();
		
        /// <summary>
		/// Not allowed to be invoked.
		/// </summary>
		public Selection()
		{
			// Static-only access. Creating an instance always throws.
			throw new System.InvalidOperationException();
		}
	}
}
