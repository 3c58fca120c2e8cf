using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for the RobotWareChanged event of RobotStudioAPI.
	/// </summary>
	public class SectionChangedEventArgs : EventArgs
	{
		internal SectionChangedEventArgs(string section)
		{
			// Name of the section that changed.
			Section = section;
		}

		/// <summary>
		/// The RobotWare section that changed.
		/// </summary>
		public string Section { get; private set; }
	}
}
