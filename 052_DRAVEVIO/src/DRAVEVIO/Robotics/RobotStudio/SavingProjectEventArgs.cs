using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for the SavingProject event of RobotStudioAPI.
	/// </summary>
	public class SavingProjectEventArgs : EventArgs
	{
		internal SavingProjectEventArgs(string fileName)
		{
			// The file being saved.
			FileName = fileName;
		}

		/// <summary>
		/// The file name of the Project that is being worked on.
		/// </summary>
		public string FileName { get; private set; }
	}
}
