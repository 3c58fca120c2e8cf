/*
 * Three commands run against a FileSystemInternal on the controller: copy a directory, copy a
 * file, and create a directory. Each Execute first replaces its stored paths with the results of
 * filesystem.ExpandPath. It then checks existence through filesystem.Browser and only after that
 * calls the browser operation, so the checks and the operation all use the same expanded paths. A
 * failed precondition throws InvalidOperationException before the operation itself is called.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	class CopyDirectoryCmd : FileSystemCmd
	{
		private string _source;
		private string _destination;
		private readonly bool _overwrite;

		public CopyDirectoryCmd(string source, string destination, bool overwrite)
		{
			_source = source;
			_destination = destination;
			_overwrite = overwrite;
		}

		public override void Execute(FileSystemInternal filesystem)
		{
			this.ExpandPaths(filesystem);

			this.DemandSourceExists(filesystem);
			// If the destination exists and overwrite is false, this throws. If overwrite is true,
			// the whole destination tree is removed first (RemoveDirectoryW gets true), so the
			// copy never merges into an existing directory.
			if (this.DestinationExists(filesystem))
			{
				if (_overwrite)
				{
					this.DeleteDestination(filesystem);
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
			this.CopyDirectory(filesystem);
		}

		private void CopyDirectory(FileSystemInternal filesystem)
		{
			filesystem.Browser.CopyLocalDirectory(_source, _destination);
		}

		private void DemandSourceExists(FileSystemInternal filesystem)
		{
			if (!(filesystem.Browser.DirectoryExists(_source)))
			{
				throw new InvalidOperationException();
			}
		}

		private void DeleteDestination(FileSystemInternal filesystem)
		{
			filesystem.Browser.RemoveDirectoryW(_destination, true);
		}

		private bool DestinationExists(FileSystemInternal filesystem)
		{
			return filesystem.Browser.DirectoryExists(_destination);
		}

		private void ExpandPaths(FileSystemInternal filesystem)
		{
			_source = filesystem.ExpandPath(_source);
			_destination = filesystem.ExpandPath(_destination);
		}
	}
	class CopyFileCmd : FileSystemCmd
	{
		private string _source;
		private string _destination;
		private bool _overwrite;

		public CopyFileCmd(string source, string destination, bool overwrite)
		{
			_source = source;
			_destination = destination;
			_overwrite = overwrite;
		}

		public override void Execute(FileSystemInternal filesystem)
		{
			ExpandPaths(filesystem);

			DemandSourceExist(filesystem);

			// Unlike the directory copy, overwrite true accepts a missing destination and removes
			// an existing one. Overwrite false rejects any existing destination file.
			if (_overwrite)
			{
				if (DestinationExists(filesystem))
				{
					RemoveDestination(filesystem);
				}
			}
			else
			{
				DemandDestMissing(filesystem);
			}

			CopyFile(filesystem);
		}

		private void CopyFile(FileSystemInternal filesytem)
		{
			filesytem.Browser.CopyLocalFile(_source, _destination);
		}

		private void DemandSourceExist(FileSystemInternal filesystem)
		{
			if (!(filesystem.Browser.FileExists(_source)))
			{
				throw new InvalidOperationException();
			}
		}

		private void DemandDestMissing(FileSystemInternal filesystem)
		{
			if (filesystem.Browser.FileExists(_destination))
			{
				throw new InvalidOperationException();
			}
		}

		private bool DestinationExists(FileSystemInternal filesystem)
		{
			return filesystem.Browser.FileExists(_destination);
		}

		private void ExpandPaths(FileSystemInternal filesystem)
		{
			_source = filesystem.ExpandPath(_source);
			_destination = filesystem.ExpandPath(_destination);
		}

		private void RemoveDestination(FileSystemInternal filesystem)
		{
			filesystem.Browser.RemoveFile(_destination);
		}
	}
	class CreateDirectoryCmd : FileSystemCmd
	{
		private string _path;
		ControllerFileEntry _directoryEntry;

		public CreateDirectoryCmd(string path)
		{
			_path = path;
		}

		public ControllerFileEntry Entry
		{
			get
			{
				return _directoryEntry;
			}
		}

		public override void Execute(FileSystemInternal filesystem)
		{
			this._path = filesystem.ExpandPath(this._path);

			Adapters.FileBrowser fileBrowser = filesystem.Browser;
			// An existing directory is an error, not a no-op. The message comes from the resource
			// string.
			if (fileBrowser.DirectoryExists(_path))
			{
				throw new InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.DirectoryAlreadExist);
			}

			fileBrowser.CreateDirectory(_path);

			// The entry is read back only after creation succeeds, so Entry stays null until
			// Execute completes.
			_directoryEntry = fileBrowser.GetDirectoryEntry(_path);
		}
	}
}
