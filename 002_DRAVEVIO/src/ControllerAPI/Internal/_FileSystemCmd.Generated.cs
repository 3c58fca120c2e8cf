/*
 * Two commands that FileSystemInternal runs on its worker thread. Each expands its path with
 * ExpandPath, queries the browser that FileSystemInternal has just prepared, and stores the answer
 * in a field. The matching End method reads that field after completion.
 */
using Resources = DRAVEVIO.Robotics.Controllers.Properties.Resources;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class FileExistsCmd : FileSystemCmd
	{
		public FileExistsCmd(string path)
		{
			this._path = path;
		}

		public bool Exists
		{
			get
			{
				return this._exists;
			}
		}

		public override void Execute(FileSystemInternal filesystem)
		{
			// A local copy is expanded, so the field keeps the path as given.
			string _path = this._path;
			_path = filesystem.ExpandPath(_path);
			this._exists = filesystem.Browser.FileExists(_path);
		}

		private string _path;

		private bool _exists;
	}

	internal class GetEntryCmd : FileSystemCmd
	{
		public GetEntryCmd(string path, bool directory)
		{
			this._path = path;
			this._directory = directory;
		}

		public ControllerFileEntry Entry
		{
			get
			{
				return this._entry;
			}
		}

		public override void Execute(FileSystemInternal filesystem)
		{
			this._path = filesystem.ExpandPath(this._path);
			Adapters.FileBrowser browser = filesystem.Browser;
			this._entry = this._directory ? browser.GetDirectoryEntry(this._path) : browser.GetFileEntry(this._path);
		}

		private string _path;

		private bool _directory;

		private ControllerFileEntry _entry;
	}
}
