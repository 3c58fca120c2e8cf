using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for ProjectFileLocked event of RobotStudioAPI.
	/// </summary>
	public class ProjectFileLockedEventArgs : EventArgs
	{
		internal ProjectFileLockedEventArgs(string fileName)
		{
			FileName = fileName;
		}

		/// <summary>
		/// The file name of the Project that is being worked on.
		/// </summary>
		public string FileName { get; private set; }

		/// <summary>
		/// Reserved, no longer supported.
		/// </summary>
		[Obsolete("No longer supported")]
		public string UserName { get; private set; }

		/// <summary>
		/// Determines whether the OpenProject method should continue and throw an exception
		/// or cancel the call. The default is to throw the exception.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
