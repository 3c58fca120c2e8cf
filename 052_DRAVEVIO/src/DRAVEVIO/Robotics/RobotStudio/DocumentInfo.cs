using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RobotStudio.API.Persistence;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Class representing the meta data associated with a RobotStudio document.
	/// <para>This type supports read-only access of associated meta data of files belonging to
	/// the system.  Most notably they hold the preview image and the document title.</para></summary>
	/// 
	/// <example>
	/// The following sample code creates a textual meta data summary for a file, derived from <see cref="RobotStudio.API.FileLocations.InstalledPacks"/>.
	/// The <see cref="RobotStudio.API.FileLocations.InstalledPacks"/> type is one of static definitions of well
	/// known file locations on the system.
	/// <code>
	/// string fromFile = RobotStudioAPI.InstalledPacks[0].FileName;
	/// DocumentInfo info = DocumentInfo.FromFile(fromFile);
	/// 
	/// string txt =
	/// "Title: " + info.Title + "\r\n" +
	/// "Author: " + info.Author + "\r\n" +
	/// "Revision: " + info.Revision + "\r\n" +
	/// "Comments: " + info.Comments + "\r\n" +
	/// "Type: " + info.Type + "\r\n" +
	/// "Version: " + info.SaveVersion + "\r\n" +
	/// "Preview: " + info.Preview.Width.ToString() + "x" + info.Preview.Height.ToString() + "\r\n";
	/// 
	/// MessageBox.Show( txt, "Meta Information");
	/// </code>
	/// </example>
	public class DocumentInfo
	{
		/// <summary>
		/// The preview is decoded lazily from _imageStream on first read.
		/// </summary>
		Image _preview;
		string _title;
		string _author;
		string _revision;
		string _comments;
		string _type;
		Project _project;
		MemoryStream _imageStream;
        Version _saveVersion;
		List<DocumentHistoryEntry> _history = new List<DocumentHistoryEntry>();

		internal DocumentInfo()
		{
		}

		/// <summary>Gets or sets the preview image of the document.  Can be null.</summary>
		public Image Preview
		{
			get
			{
				if (_imageStream!=null)
				{
					// The decoded Image needs its source stream kept open, so the stream is only
					// released from the field, not disposed.
					_preview = Image.FromStream(_imageStream);
					_imageStream = null;
				}
				return _preview;
			}
			set
			{
				if (ReadOnly)
					throw new Exception("Access Denied");
				_preview = value;
			}
		}

		/// <summary>
		/// Create a DocumentInfo object asynchronously from the meta data of a document.
		/// </summary>
		/// <param name="fileName">The name of the file.</param>
		/// <returns>The DocumentInfo object or null if fail.</returns>
		public static Task<DocumentInfo> FromFileAsync(string fileName)
		{
		    // On the main thread a project already known to Project.FromFileName supplies its info
		    // directly as a completed task; otherwise the file is read on a worker thread.
		    if (Thread.CurrentThread == RobotStudioAPI.MainThread)
            {
                Project prj = Project.FromFileName(fileName);
                if (prj != null)
                {
                    TaskCompletionSource<DocumentInfo> result = new TaskCompletionSource<DocumentInfo>();
                    result.SetResult(prj.DocumentInfo);
                    return result.Task;
                }
            }

            return Task.Factory.StartNew(() => FromFile(fileName));
		}

        /// <summary>
        /// Create a DocumentInfo object from the meta data of a document.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The DocumentInfo object or null if fail.</returns>
        public static DocumentInfo FromFile(string fileName)
        {
            if (Thread.CurrentThread == RobotStudioAPI.MainThread)
            {
                Project prj = Project.FromFileName(fileName);
                if (prj != null)
                {
                    return prj.DocumentInfo;
                }
            }

            // Every failure, including missing files and malformed metadata, ends in null.
            try
			{
				// ReadWrite sharing lets the metadata be read while another process has the file
				// open for writing.
				using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					var fileFormat = PimFileFormatChecker.GetFileFormat(fs);
					if (fileFormat == PimFileFormat.Zip)
					{
						using (var zip = new ZipArchive(fs))
						{
							var info = new DocumentInfo();
							// .rspak files carry a manifest rather than MetaData.xml, so they are
							// read differently.
							var ok = Path.GetExtension(fileName).Equals(".rspak", StringComparison.OrdinalIgnoreCase)
							    ? info.PopulateFromRsPak(zip)
							    : info.Populate(zip);
					        return ok ? info : null;
						}
					}

					if (fileFormat == PimFileFormat.StructuredStorage)
					{
						var comPropStg = ComPropertyStorage.FromFile(fileName);
						if (comPropStg == null)
							return null;

						var info = new DocumentInfo();
						// Structured storage has no save version or history, so those stay unset
						// and empty.
						info.Populate(comPropStg);
						return info;
					}

					return null;
				}
			}
			catch
			{
				return null;
			}
		}

	    private bool PopulateFromRsPak(ZipArchive zip)
	    {
	        try
	        {
	            // Only entries exactly one folder deep match; First throws when there is none,
	            // which the catch turns into false.
	            var manifestEntry = zip.Entries.First(e => 
	                string.Equals(e.Name, "manifest.xml", StringComparison.OrdinalIgnoreCase)
	                    && e.FullName.Count(c => c == '/' || c == '\\') == 1);
	            // The thumbnail is optional.
	            var thumbnailEntry = zip.Entries.FirstOrDefault(e =>
	                string.Equals(e.Name, "thumbnail.png", StringComparison.OrdinalIgnoreCase)
	                    && e.FullName.Count(c => c == '/' || c == '\\') == 1);

	            using (var manifestStream = manifestEntry.Open())
	            {
	                var xml = XDocument.Load(manifestStream);
	                _title = xml.Root.Element("Title").Value;
	                var displayVersionElement = xml.Root.Element("DisplayVersion");
	                if (displayVersionElement != null)
	                    _title = _title + " " + displayVersionElement.Value;

	                _comments = xml.Root.Element("Description")?.Value;
	                _type = "DistributionPackage";
	            }
	            if (thumbnailEntry != null)
	            {
	                using (var thumbnailStream = thumbnailEntry.Open())
	                    PopulatePreview(thumbnailStream);
	            }
	            return true;
	        }
	        catch
	        {
	            return false;
	        }
	    }

	    internal void Populate(ComPropertyStorage comPropStg)
		{
			_title = comPropStg.Title;
			_author = comPropStg.Author;
			_revision = comPropStg.Revision;
			_comments = comPropStg.Comments;
			_preview = comPropStg.Preview;
			_type = comPropStg.Type;
		}

		internal DocumentInfo(Project prj)
		{
			_project = prj;
		}

		[XmlIgnore]
		internal bool ReadOnly
		{
			// Always false, so every setter's access check currently passes.
			get { return false; }
		}

		/// <summary>Gets the document title.</summary>
		public string Title
		{
			get { return _title; }
			set
			{
				if (ReadOnly) throw new Exception("Access Denied");
				_title = value;
			}
		}

		/// <summary>Gets the document author.</summary>
		public string Author
		{
			get { return _author; }
			set
			{
				if (ReadOnly) throw new Exception("Access Denied");
				_author = value;
			}
		}

		/// <summary>Gets the document revision.</summary>
		public string Revision
		{
			get { return _revision; }
			set
			{
				if (ReadOnly) throw new Exception("Access Denied");
				_revision = value;
			}
		}

		/// <summary>Gets the document comments.</summary>
		public string Comments
		{
			get { return _comments; }
			set
			{
				if (ReadOnly) throw new Exception("Access Denied");
				_comments = value;
			}
		}

		/// <summary>Gets the type string for the document.</summary>
		public string Type
		{
			get { return _type; }
			set
			{
				if (ReadOnly) throw new Exception("Access Denied");
				_type = value;
			}
		}

		/// <summary>Gets the version used when document was saved to disk.</summary>
		public Version SaveVersion
		{
			get { return _saveVersion; }
        }

        /// <summary>
        /// Gets the history log of the document.
        /// </summary>
        [XmlIgnore]
		public List<DocumentHistoryEntry> History
		{
			get { return _history; }
		}

		internal bool Populate(ZipArchive zipFile)
		{
			var xmlEntry = zipFile.GetEntry("MetaData.xml");
			if (xmlEntry == null)
				return false;

			// PNG is preferred when both previews exist.
			Populate(xmlEntry, zipFile.GetEntry("Preview.png") ?? zipFile.GetEntry("Preview.bmp"));
			return true;
		}

		internal void Populate(ZipArchiveEntry xmlEntry, ZipArchiveEntry previewEntry)
		{
			if (xmlEntry != null)
            {
				using ( var s = xmlEntry.Open() )
					PopulateXml(s);
			}

			if (previewEntry != null)
			{
				using ( var s = previewEntry.Open() )
					PopulatePreview(s);
			}

		}

		internal void PopulateXml(Stream stream)
		{
			var xml = XDocument.Load(stream);

			// Each of these elements must exist, otherwise a NullReferenceException ends the read.
			_title = xml.Root.Element("Title").Value;
			_author = xml.Root.Element("Author").Value;
			_revision = xml.Root.Element("Revision").Value;
			_comments = xml.Root.Element("Comments").Value;
			_type = xml.Root.Element("Type").Value;

            var saveVersionElement = xml.Root.Element("SaveVersion");
            if (saveVersionElement != null)
                Version.TryParse(saveVersionElement.Value, out _saveVersion);

			foreach (var el in xml.Root.Elements("HistoryEntry"))
			{
				var he = new DocumentHistoryEntry
				{
					Time = DateTime.FromBinary(XmlConvert.ToInt64(el.Element("Time").Value)),
					User = el.Element("User").Value,
					Comments = el.Element("Comments").Value
				};
				_history.Add(he);
			}
		}

		internal void PopulatePreview(Stream stream)
		{
			// The entry stream is copied because it is closed right after this call, and
			// Image.FromStream runs later.
			_imageStream = new MemoryStream();
			stream.CopyTo(_imageStream);
			_imageStream.Position = 0;
		}
	}

    /// <summary>
    /// EventArgs used for the <see cref="RobotStudioAPI.AutoSaveAvailable"/> event.
    /// </summary>
    public class AutoSaveAvailableEventArgs : EventArgs
    {
        internal AutoSaveAvailableEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The filename of the project containing the autosave data.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Flag determining whether or not to load autosave data if available.
        /// Set this to <b>true</b> if you want to load the autosave data.
        /// </summary>
        public bool LoadAutoSaveData { get; set; }

        /// <summary>
        /// Set this to <b>true</b> to cancel the open operation.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
