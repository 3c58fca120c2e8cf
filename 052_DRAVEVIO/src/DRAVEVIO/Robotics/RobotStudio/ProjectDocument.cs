using RobotStudio.API.Core;
using RobotStudio.API.Internal;
using RobotStudio.API.Persistence;
using System;
using System.IO;

namespace DRAVEVIO.Robotics.RobotStudio
{
  /// <summary>
  /// Represents a project document, a data file that is in some way related
  /// to the project.
  /// </summary>
  [Persistent("ProjectDocument")]
  public sealed class ProjectDocument : ProjectObject
  {
    [Persistent("Type")]
    [Undoable]
    private ProjectDocumentType _type;

    [Persistent("Flags")]
    [Undoable]
    private ProjectDocumentFlags _flags;

    [Undoable]
    [Persistent("Data")]
    private AssetData _data;

    [Persistent("LastChange")]
    [Undoable]
    private long _lastChange;

    [Persistent("Comment")]
    [Undoable]
    private string _comment;

    [Persistent("Url")]
    [Undoable]
    private string _url = string.Empty;

    [Undoable]
    [Persistent("RelativeUrl")]
    private string _relativeUrl = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectDocument"/> class.
    /// </summary>
    /// <param name="doc">The PIM document.</param>
    private ProjectDocument(PimDocument doc) : base(doc)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectDocument"/> class that refers a file or folder
    /// on the local file system
    /// </summary>
    /// <param name="url">The url of the file or folder.</param>
    /// <param name="type">Type of the reference.</param>
    public ProjectDocument(string url, ProjectDocumentType type) : this(url, type, ProjectDocumentFlags.None)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectDocument"/> class that refers a file or folder
    /// on the local file system
    /// </summary>
    /// <param name="url">The url.</param>
    /// <param name="type">Type of the reference.</param>
    /// <param name="flags">Flags.</param>
    public ProjectDocument(string url, ProjectDocumentType type, ProjectDocumentFlags flags)
    {
      // Embedded files are only built from a name and a byte buffer, so a url-based document may
      // never claim that type.
      if (type == ProjectDocumentType.EmbeddedFile)
      {
        throw new InvalidOperationException();
      }
      _url = url;
      _type = type;
      _flags = flags;
      try
      {
        // Path.GetFileName throws on paths with invalid characters; the document is then kept with
        // its default empty name rather than failing construction.
        Name = Path.GetFileName(url);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectDocument"/> class that represents an embedded file
    /// </summary>
    /// <param name="name">The name of the file.</param>
    /// <param name="data">The file data.</param>
    public ProjectDocument(string name, byte[] data)
    {
      _url = string.Empty;
      _type = ProjectDocumentType.EmbeddedFile;
      _data = new AssetData();
      _data.Data = data;
      // The change time is stored as a binary DateTime so it can be persisted as a long and read
      // back by LastChange with DateTime.FromBinary.
      _lastChange = DateTime.Now.ToBinary();
      Name = name;
    }

    protected internal override void BeforeSave(PimDocument doc)
    {
      base.BeforeSave(doc);
      // A "save copy" writes the project under another file name; the relative url is left alone
      // so it keeps pointing from the real project location.
      if (!doc.IsSavingCopy)
      {
        UpdateRelativeUrl(doc.FileName);
      }
    }

    protected internal override void AfterLoad(PimDocument doc)
    {
      base.AfterLoad(doc);
      // An unavailable reference is rebuilt from the relative url against the project file, so a
      // project folder moved together with its documents still resolves. Embedded files are always
      // available and skip this.
      if (!Available)
      {
        // Try to resolve relative path
        Uri baseUri = new Uri(Path.GetFullPath(doc.FileName));
        Uri fullUri = new Uri(baseUri, _relativeUrl);
        // LocalPath keeps percent escapes such as %20 for a space, so they are unescaped to get a
        // plain file system path.
        _url = Uri.UnescapeDataString(fullUri.LocalPath);
      }
    }

    /// <summary>
    /// Unusable handle to internal data.
    /// </summary>
    /// <exclude/>
    internal AssetData Data => _data;

    /// <summary>
    /// Gets the type of this document.
    /// </summary>
    public ProjectDocumentType Type => _type;

    /// <summary>
    /// Gets the local url to this document.
    /// </summary>
    public string Url
    {
      get => _url;
      set
      {
        // Embedded files have no location on disk, so their url must stay empty.
        if (_type == ProjectDocumentType.EmbeddedFile)
        {
          throw new InvalidOperationException();
        }
        if (value != _url)
        {
          // Backup must run before the field changes so the undo snapshot holds the old url.
          Backup();
          _url = value;
          // Keeps the relative url in step with the new absolute url, using the containing
          // project's file when there is one.
          UpdateRelativeUrl();
          NotifyChange();
        }
      }
    }

    /// <summary>
    /// Gets the flags set on this document.
    /// </summary>
    public ProjectDocumentFlags Flags
    {
      get => _flags;
      set
      {
        if (value != _flags)
        {
          Backup();
          _flags = value;
          NotifyChange();
        }
      }
    }

    /// <summary>
    /// Tells wether the document is available.
    /// </summary>
    public bool Available
    {
      get
      {
        switch (_type)
        {
          case ProjectDocumentType.FileReference:
            return System.IO.File.Exists(_url);
          case ProjectDocumentType.FolderReference:
            return System.IO.Directory.Exists(_url);
          case ProjectDocumentType.EmbeddedFile:
            return true;
          default:
            // Unknown document types are reported as unavailable, which also makes AfterLoad try
            // to resolve them through the relative url.
            return false;
        }
      }
    }

    /// <summary>
    /// returns the internal buffer that this file represents. Can only be done for embedded files. For performance reasons
    /// you should consider using the Data property directly instead  of calling this method repeatedly during the same command.
    /// </summary>
    /// <returns>data buffer (null if no data available).</returns>
    public byte[] GetData()
    {
      if (_type != ProjectDocumentType.EmbeddedFile)
      {
        throw new InvalidOperationException("Only supported for embedded files");
      }
      // The buffer may be null, in which case null is returned.
      return _data.Data;
    }

    /// <summary>
    /// sets the data buffer, which is the base for embedded file.
    /// </summary>
    /// <param name="data">new data buffer to set.</param>
    public void SetData(byte[] data)
    {
      if (_type != ProjectDocumentType.EmbeddedFile)
      {
        throw new InvalidOperationException("Only supported for embedded files");
      }
      Backup();
      // The buffer is stored as given and not copied, so later changes to the caller's array
      // change the document too.
      _data.Data = data;
      _lastChange = DateTime.Now.ToBinary();
      NotifyChange();
    }

    /// <summary>
    /// gets the size of the internal data buffer.
    /// </summary>
    public long Size
    {
      get
      {
        if (_type == ProjectDocumentType.EmbeddedFile)
        {
          // Throws if the embedded buffer is null.
          return _data.Data.Length;
        }
        if (_type == ProjectDocumentType.FileReference && File.Exists(_url))
        {
          return new FileInfo(_url).Length;
        }
        else
        {
          // -1 means no size is known: a folder reference, or a file reference whose file does not
          // exist.
          return -1;
        }
      }
    }

    /// <summary>
    /// the time of last modisifaction of the object. For embedded fiiles this info is
    /// stored whenever the file  is changed. For externally referenced files and folders
    /// the last write time on disk is returned.
    /// </summary>
    public DateTime? LastChange
    {
      get
      {
        if (_type == ProjectDocumentType.EmbeddedFile)
        {
          return DateTime.FromBinary(_lastChange);
        }
        if (_type == ProjectDocumentType.FileReference && File.Exists(_url))
        {
          return File.GetLastWriteTime(_url);
        }
        if (_type == ProjectDocumentType.FolderReference && Directory.Exists(_url))
        {
          return Directory.GetLastWriteTime(_url);
        }
        // Null when the referenced file or folder is missing.
        return null;
      }
    }

    /// <summary>
    /// Gets or sets a comment associated with this document.
    /// </summary>
    public string Comment
    {
      // A comment never set reads as an empty string, though the field itself may still be null.
      get => _comment ?? "";

      set
      {
        // Ordinal comparison with nulls allowed, so setting null over null makes no backup and
        // raises no notification.
        if (!string.Equals(_comment, value))
        {
          Backup();
          _comment = value;
          NotifyChange();
        }
      }
    }

    private void UpdateRelativeUrl()
    {
      // With no saved project file the empty string makes the relative url empty.
      UpdateRelativeUrl((ContainingProject != null && ContainingProject.FileInfo != null) ? ContainingProject.FileInfo.FullName : string.Empty);
    }

    private void UpdateRelativeUrl(string projectUrl)
    {
      // Both paths must be set: new Uri throws on an empty string, and a relative url means
      // nothing without a base.
      if (string.IsNullOrEmpty(_url) || string.IsNullOrEmpty(projectUrl))
      {
        _relativeUrl = string.Empty;
        return;
      }
      // create path relative to project
      Uri projUri = new Uri(Path.GetFullPath(projectUrl));
      Uri docUri = new Uri(Path.GetFullPath(_url));
      // MakeRelativeUri resolves against the project file's folder, so a document beside the
      // project gives just its file name, and one in a sibling folder gives "../Other/x.dat".
      Uri relUri = projUri.MakeRelativeUri(docUri);
      // Unescaped so the stored relative path holds plain characters, matching how AfterLoad
      // unescapes the resolved path.
      _relativeUrl = Uri.UnescapeDataString(relUri.ToString());
    }
  }
}
