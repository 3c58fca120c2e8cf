using System;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class FileExistsCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;
		private bool _exists;

		#endregion

		#region Constructors

		public FileExistsCmd(string path)
		{
			_path = path;
		}

		#endregion

		#region FileExistsCmd implements

		public bool Exists
		{
			get
			{
				return _exists;
			}
		}

		#endregion

		public override void Execute(FileSystem filesystem)
		{
            String expandedFilePath = filesystem.ExpandPath(_path);
		    FileBrowser browser = filesystem.Browser;
		    // The stored path is left unexpanded, so running this again expands the original path
		    // once more.
		    _exists = browser.FileExists(expandedFilePath);
		}
	}
}
