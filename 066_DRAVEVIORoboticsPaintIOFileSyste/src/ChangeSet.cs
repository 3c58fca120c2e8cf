using System.IO;
using System.Collections.Generic;
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
	/// <summary>
	/// A set of changes in the FileService
	/// </summary>
	public class ChangeSet
	{
		/// <summary>
		/// Represents files for the change set 
		/// </summary>
		private Dictionary<string, Stream> _files = new Dictionary<string, Stream>();


		/// <summary>
		/// The user comment
		/// </summary>
		public string UserComment { get; set; }
		
		
		/// <summary>
		/// The user name
		/// </summary>
		public string UserName { get; set; }

		
		
		/// <summary>
		/// Holds the list of files and their streams
		/// </summary>
		internal Dictionary<string, Stream> Files { get { return _files; } }
		
		
		/// <summary>
		/// Add a file
		/// </summary>
		/// <param name="path">Path for new file</param>
		/// <param name="stream">Stream holding the file</param>
		public void AddFile( string path, Stream stream )
		{
			// Dictionary.Add throws on a duplicate path, so each path can appear only once per
			// change set. The stream is stored as given and is neither copied nor disposed here.
			_files.Add( path, stream );
		}
	}
}
