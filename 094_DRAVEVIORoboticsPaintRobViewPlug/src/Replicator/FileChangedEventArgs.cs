/*
 * Event data for a file change: the kind of change plus information about the affected file, both
 * given to the constructor.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
	public class FileChangedEventArgs : EventArgs
	{
		#region Fields

		private FileChangedType m_fileChangeType;
		private IFileServiceInfo m_fileServiceInfo;

		#endregion

		#region Properties

		/// <summary>
		/// This property and FileChangeType have public setters. Any handler that changes them
		/// alters what later subscribers see on the same instance.
		/// </summary>
		public IFileServiceInfo FileServiceInfo
		{
			get { return m_fileServiceInfo; }
			set { m_fileServiceInfo = value; }
		}


		public FileChangedType FileChangeType
		{
			get { return m_fileChangeType; }
			set { m_fileChangeType = value; }
		}

		#endregion

		#region Constructor

		public FileChangedEventArgs(FileChangedType fileChangedType, IFileServiceInfo fileServiceInfo)
		{
			m_fileChangeType = fileChangedType;
			m_fileServiceInfo = fileServiceInfo;
		}



		#endregion
	}
}
