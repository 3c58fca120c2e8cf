using System;
using System.IO;

namespace Internal
{
	internal struct FileInfoScope : IDisposable
	{
		#region Private fields

		private FileInfo _file;

		#endregion

		#region Constructors

		public FileInfoScope(FileInfo file)
		{
			// A null file is rejected at construction, so Dispose always has a file to delete.
			if (file == null)
			{
				throw new InvalidOperationException();
			}
			_file = file;
		}

		#endregion

		#region FileInfoScope implements

		public FileInfo File
		{
			get
			{
				return _file;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Disposing the scope deletes the wrapped file.
			_file.Delete();
		}

		#endregion
	}
}
