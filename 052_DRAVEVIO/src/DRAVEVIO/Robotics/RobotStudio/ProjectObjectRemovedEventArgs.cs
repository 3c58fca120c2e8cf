using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event Arguments related to ProjectObjectRemoved event for removal of Project Objects.
	/// </summary>
	public class ProjectObjectRemovedEventArgs : EventArgs
	{
		internal ProjectObjectRemovedEventArgs(Project prj, ProjectObject obj)
		{
			// Both are fixed when the event is created.
			Project = prj;
			RemovedObject = obj;
		}

		/// <summary>
		/// The ProjectObject that is being removed.
		/// </summary>
		public ProjectObject RemovedObject { get; private set; }

		/// <summary>
		/// The Project from which the Project Object is being removed.
		/// </summary>
		public Project Project { get; private set; }
	}
}
