using System;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class CopyFileCmd : FileSystemCmd
	{
		#region Private fields

		private string _source;
		private string _destination;
		private bool _overwrite;

		#endregion

		#region Constructors

		public CopyFileCmd(string source, string destination, bool overwrite)
		{
			_source = source;
			_destination = destination;
			_overwrite = overwrite;
		}

		#endregion

		#region CopyLocalFileCmd implements

		public override void Execute(FileSystem filesystem)
		{
			ExpandPaths(filesystem);
			DemandSourceExist(filesystem);

			// When overwrite is set, a missing destination is not an error.
			if (_overwrite)
			{
				if (DestinationExists(filesystem))
					RemoveDestination(filesystem);
			}
			else
			{
				DemandDestMissing(filesystem);
			}

			CopyFile(filesystem);
		}

		#endregion

		#region CopyFileCmd helpers

		private void CopyFile(FileSystem filesytem)
		{
			filesytem.Browser.CopyLocalFile(_source,_destination);		
		}

		private void DemandSourceExist(FileSystem filesystem)
		{
			if (!filesystem.Browser.FileExists(_source))
				throw new InvalidOperationException();
		}

		private void DemandDestMissing(FileSystem filesystem)
		{
			if (filesystem.Browser.FileExists(_destination))
				throw new InvalidOperationException();
		}

		private bool DestinationExists(FileSystem filesystem)
		{
			return filesystem.Browser.FileExists(_destination);
		}

		private void ExpandPaths(FileSystem filesystem)
		{
			_source = filesystem.ExpandPath(_source);
			_destination = filesystem.ExpandPath(_destination);
		}

		private void RemoveDestination(FileSystem filesystem)
		{
			filesystem.Browser.RemoveFile(_destination);
		}

		#endregion		
	}
}
