using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event Argument class used for the ReferencedProjectFileNotSame event of RobotStudioAPI.
	/// </summary>
	public class ReferencedProjectFileNotSameEventArgs : EventArgs
	{
		internal ReferencedProjectFileNotSameEventArgs(ProjectType containingType, string fileName)
		{
			ContainingProjectType = containingType;
			// Read-only; only Cancel can be set by handlers.
			FileName = fileName;
		}

		/// <summary>
		/// The full path for the original referenced file that has been replaced with a file containing the same object.
		/// </summary>
		public string FileName { get; private set; }

		/// <summary>
		/// The type of project that contains the reference to the replaced file.
		/// </summary>
		public ProjectType ContainingProjectType { get; private set; }

		/// <summary>
		/// Determines if the opening of the whole Project shall be Cancelled.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
