using System;
using System.IO;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal class DownloadFileCmd : FileSystemCmd
	{
		#region Private fields

		private string _destination;
		private bool _overwrite;
		private string _source;

		#endregion

		#region Constructors


		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadFileCmd"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="destination">The destination.</param>
		/// <param name="overwrite">If true overwrite the target.</param>
		public DownloadFileCmd(string source, string destination, bool overwrite)
		{
			_source = source;
			_destination = destination;
			_overwrite = overwrite;
		}

		#endregion

		#region DirectoryExistsCmd implements

		public string Destination
		{
			get
			{
				return _destination;
			}
		}

        public override void Execute(FileSystem filesystem)
		{
		    _source = filesystem.ExpandPath(_source);
		    FileBrowser browser = filesystem.Browser;
		    bool exist = browser.FileExists(_source);

		    if (!exist)
		    {
		        throw new FileNotFoundException("File does not exist: ", _source);
		    }

		    // The destination is a local path and is never expanded; only the controller-side
		    // source goes through ExpandPath.
		    if (File.Exists(_destination))
		    {
                if (!_overwrite)
                    throw new InvalidOperationException();

                File.Delete(_destination);
		    }

		    // Deletion of an existing local file happens only after the controller source is
		    // confirmed, so a missing source never costs the local copy.
		    browser.Download(_source,_destination);		}

		#endregion
	}
}
