using System;
using System.Collections.Generic;

using Adapters;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class RenameCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;
		private string _new;
		private string _newPath;

		#endregion

		#region Constructors

		public RenameCmd(string path, string name)
		{
			_path = path;
			_new = name;
		}

		#endregion

		public string NewPath
		{
			get
			{
				return _newPath;
			}
		}

		#region CreateDirectoryCmd implements

		public override void Execute(FileSystemInternal filesystem)
		{
			string expandedPath = filesystem.ExpandPath(_path);

			FileBrowser browser = filesystem.Browser;
			List<ControllerFileEntry> found = browser.ListDirectory(expandedPath);
			// A path that lists no entries is treated as not existing.
			if (found.Count == 0)
				throw new ArgumentException();

			string dirpath = FileSystemPath.GetDirectoryPath(expandedPath);
			_newPath = FileSystemPath.Combine(dirpath, _new);
			// The move is given the bare new name, while NewPath is built from the parent folder
			// of the expanded path plus that name.
			browser.Move(expandedPath,_new);
		}
		#endregion
	}
}
