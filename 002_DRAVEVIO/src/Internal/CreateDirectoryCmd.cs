using System;
using System.IO;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class CreateDirectoryCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;
		private ControllerFileEntry _directoryEntry;

		#endregion

		#region Constructors

		public CreateDirectoryCmd(string path)
		{
			_path = path;
		}

		#endregion

		#region CreateDirectoryCmd implements

		public ControllerFileEntry Entry
		{
			get
			{
				return _directoryEntry;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
			_path = filesystem.ExpandPath(_path);

			FileBrowser browser = filesystem.Browser;
			// An existing directory is an error and is not reused. The entry is read back only
			// after a successful create.
			if (!browser.DirectoryExists(_path))
			{
				browser.CreateDirectory(_path);
				_directoryEntry = browser.GetDirectoryEntry(_path);
			}
			else
			{
				throw (new InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.DirectoryAlreadExist));
			}
		}

		#endregion
	}
}
