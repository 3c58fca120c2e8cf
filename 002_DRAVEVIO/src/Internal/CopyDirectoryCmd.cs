using System;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class CopyDirectoryCmd : FileSystemCmd
	{
		#region Private fields

		private string _source;
		private string _destination;
		private bool _overwrite;

		#endregion

		#region Constructors

		public CopyDirectoryCmd(string source, string destination, bool overwrite)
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
			DemandSourceExists(filesystem);

			bool destinationExists = DestinationExists(filesystem);
			if (destinationExists)
			{
				// If the destination folder exists, it is removed with its contents only when
				// overwrite is set; otherwise the copy is refused.
				if (_overwrite)
					DeleteDestination(filesystem);
				else
					throw new InvalidOperationException();
			}

			CopyDirectory(filesystem);
		}

		#endregion

		#region CopyFileCmd helpers

		private void CopyDirectory(FileSystem filesystem)
		{
			filesystem.Browser.CopyLocalDirectory(_source,_destination);		
		}

		private void DemandSourceExists(FileSystem filesystem)
		{
			if (!filesystem.Browser.DirectoryExists(_source))
				throw new InvalidOperationException();
		}

		private void DeleteDestination(FileSystem filesystem)
		{
			filesystem.Browser.RemoveDirectoryW(_destination,true);
		}

		private bool DestinationExists(FileSystem filesystem)
		{
			return filesystem.Browser.DirectoryExists(_destination);
		}

		private void ExpandPaths(FileSystem filesystem)
		{
			_source = filesystem.ExpandPath(_source);
			_destination = filesystem.ExpandPath(_destination);
		}

		#endregion		
	}
}
