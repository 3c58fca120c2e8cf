using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class GetEntryCmd : FileSystemCmd
	{
		#region Private fields

		private string _path;
		private bool _directory;
		private ControllerFileEntry _entry;

		#endregion

		#region Constructors

		public GetEntryCmd(string path, bool directory)
		{
			_path = path;
			_directory = directory;
		}

		#endregion

		#region GetEntryCmd implements

		public ControllerFileEntry Entry
		{
			get
			{
				return _entry;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
			_path = filesystem.ExpandPath(_path);

			FileBrowser browser = filesystem.Browser;
			// The caller chooses directory or file lookup; the path itself is not checked to
			// decide.
			_entry = _directory ? browser.GetDirectoryEntry(_path) 
				: browser.GetFileEntry(_path);
		}

		#endregion
	}
}
