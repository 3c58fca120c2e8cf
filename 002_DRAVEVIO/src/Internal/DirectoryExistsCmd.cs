using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class DirectoryExistsCmd : FileSystemCmd
	{
		#region Private fields

		private bool _exists;
		private string _path;

		#endregion

		#region Constructors

		public DirectoryExistsCmd(string path)
		{
			_path = path;
		}

		#endregion

		#region DirectoryExistsCmd implements

		public bool Exists
		{
			get
			{
				return _exists;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
			_path = filesystem.ExpandPath(_path);

			FileBrowser browser = filesystem.Browser;
			// The result is only valid after Execute has run; before that it is false.
			_exists = browser.DirectoryExists(_path);
		}

		#endregion
	}
}
