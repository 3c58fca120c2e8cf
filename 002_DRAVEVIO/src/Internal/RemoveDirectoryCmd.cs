using System.IO;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class RemoveDirectoryCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;
		private bool _recursive;

		#endregion

		#region Constructors

		public RemoveDirectoryCmd(string path, bool recursive)
		{
			_path = path;
			_recursive = recursive;
		}

		#endregion

		#region CreateDirectoryCmd implements

		public override void Execute(FileSystemInternal filesystem)
		{
		    _path = filesystem.ExpandPath(_path);

			FileBrowser browser = filesystem.Browser;
			// A missing directory throws instead of being silently skipped.
			if (browser.DirectoryExists(_path))
			{
                browser.RemoveDirectoryW(_path, _recursive);
			}
			else
			{
				throw new DirectoryNotFoundException();
			}
		}
        #endregion
	}
}
