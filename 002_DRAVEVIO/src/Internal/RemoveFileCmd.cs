using System.IO;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class RemoveFileCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;

		#endregion

		#region Constructors

		public RemoveFileCmd(string path)
		{
			_path = path;
		}

		#endregion

		#region FileSystemCmd implements

		public override void Execute(FileSystemInternal filesystem)
		{
			FileBrowser browser = filesystem.Browser;
			_path = filesystem.ExpandPath(_path);

			// A missing file throws instead of being silently skipped.
			if (browser.FileExists(_path))
			{
                browser.RemoveFile(_path);
			}
			else
			{
				throw new FileNotFoundException();
			}
		}

		#endregion
	}
}
