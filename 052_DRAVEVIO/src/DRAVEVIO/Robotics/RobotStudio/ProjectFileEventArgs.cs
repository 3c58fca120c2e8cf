using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for OpenProject and CloseProject events of RobotStudioAPI.
	/// </summary>
	public class ProjectFileEventArgs : EventArgs
	{
		internal ProjectFileEventArgs(string fileName)
		{
			// The file name given at creation.
			FileName = fileName;
		}

		/// <summary>
		/// The file name of the Project that is being worked on.
		/// </summary>
		public string FileName { get; private set; }
	}
}
