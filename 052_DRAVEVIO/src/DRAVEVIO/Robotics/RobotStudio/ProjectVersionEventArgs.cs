using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments passed to the <see cref="RobotStudioAPI.ProjectVersion"/> event.
	/// </summary>
	public class ProjectVersionEventArgs : System.ComponentModel.CancelEventArgs
	{
		/// <summary>
		/// Not cancelled unless a handler sets Cancel.
		/// </summary>
		internal ProjectVersionEventArgs(string fileName, string docType, Version saveVersion, bool compatible) : base(false)
		{
			FileName = fileName;
			ProjectType = docType;
			SaveVersion = saveVersion;
			Compatible = compatible;
		}

		/// <summary>
		/// Gets the version the document was saved as.
		/// </summary>
		public Version SaveVersion { get; private set; }

		/// <summary>
		/// Gets whether the application version compared to the document version is compatible or not.
		/// </summary>
		public bool Compatible { get; private set; }

		/// <summary>Gets the document file name.</summary>
		public string FileName { get; private set; }

		/// <summary>Gets the project type.</summary>
		public string ProjectType { get; private set; }
	}
}
