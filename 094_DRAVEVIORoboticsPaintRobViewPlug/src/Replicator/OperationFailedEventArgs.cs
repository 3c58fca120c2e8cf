using System;
using System.IO;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
  /// <summary>
  /// This class represents the event arguments provided to OperationFailedEvent handlers when an operation fails
  /// for whatever reason.
  /// </summary>
  public class OperationFailedEventArgs : EventArgs
  {
    /// <summary>
    /// Stays true unless a constructor taking the online flag or the internal setter changes it.
    /// </summary>
    private bool m_online = true;
    private Stream m_stream;
    private string m_path;
    private IFileServiceInfo m_fileServiceInfo;
    private IReplica m_replica;
    private ReplicaOperation m_replicaOperation;
    private Exception m_exception;
    private string m_callingPlugin;

    public string CallingPlugin
    {
      get
      {
        return m_callingPlugin;
      }
      private set
      {
        m_callingPlugin = value;
      }
    }
    #region Constructors
    /// <summary>
    /// Constructor that takes an IReplica interface, ReplicaOperation enumerator, path, Boolean and System.IO.Stream as parameter.
    /// </summary>
    /// <param name="replica">An IReplica interface to the Replica object that caused the operation failure.</param>
    /// <param name="replicaOperation">An enumerator identifying the failed operation.</param>
    /// <param name="path">The paths that the failed operation tried to access.</param>
    /// <param name="online">A flag that indicates if the Replica is online.</param>
    /// <param name="stream">A System.IO.Stream instance to a MemoryStream that contains a copy of the data stream, if this
    /// was a write operation.</param>
    public OperationFailedEventArgs(IReplica replica, ReplicaOperation replicaOperation, string path, bool online, Stream stream) : this(replica, replicaOperation, path, online)
    {
      // The chained constructors run first, so replica, operation, path, online flag and plugin
      // name are set before the stream is copied.
      CopyMemoryStream(stream);
    }

    /// <summary>
    /// Constructor that takes an IReplica interface, ReplicaOperation enumerator, path and Boolean as parameter.
    /// </summary>
    /// <param name="replica">An IReplica interface to the Replica object that caused the operation failure.</param>
    /// <param name="replicaOperation">An enumerator identifying the failed operation.</param>
    /// <param name="path">The paths that the failed operation tried to access.</param>
    /// <param name="online">A flag that indicates if the Replica is online.</param>
    public OperationFailedEventArgs(IReplica replica, ReplicaOperation replicaOperation, string path, bool online) : this(replica, replicaOperation, path)
    {
      m_online = online;
      m_callingPlugin = GetPluginName();
    }

    /// <summary>
    /// Walks the current call stack and returns the name taken from the first assembly whose full
    /// name contains "plugin" but not "pluginapi", compared in lower case; returns null when no
    /// frame matches.
    /// </summary>
    private string GetPluginName()
    {
      {
        // Search in the plugin that caused the error
        StackTrace st = new StackTrace();
        for (int i = 0; i < st.FrameCount; i++)
        {
          var frame = st.GetFrame(i);

          // The "pluginapi" check skips this assembly's own frames, which would otherwise match
          // "plugin" first.
          if (frame.GetMethod().Module.Assembly.FullName.ToLower().Contains("plugin") &&
            !frame.GetMethod().Module.Assembly.FullName.ToLower().Contains("pluginapi"))
          {
            return ExtractName(frame);
          }
        }
        return null;
      }
    }

    private static string ExtractName(StackFrame frame)
    {
      var name = frame.GetMethod().Module.Assembly.FullName;
      // Skips the 6 characters of "plugin" plus one separator character, so for an assembly named
      // "Foo.Plugin.Bar, Version=..." the name starts at "Bar".
      int startIndex = name.ToLower().IndexOf("plugin") + 7;
      // The name ends at the next '.' or ','; if neither follows, IndexOfAny returns -1 and
      // Substring throws.
      int endIndex = name.IndexOfAny(new[] { '.', ',' }, startIndex);
      name = name.Substring(startIndex, endIndex - startIndex);
      return name;
    }

    /// <summary>
    /// Copies the given stream.
    /// </summary>
    /// <param name="stream">The stream to copy.</param>
    private void CopyMemoryStream(Stream stream)
    {
      // The event owns a separate MemoryStream, so handlers read the data from the start whatever
      // happens to the caller's stream.
      this.m_stream = new MemoryStream();
      // Requires a seekable stream whose length fits in an int; the source position is left at the
      // end after reading.
      stream.Seek(0, SeekOrigin.Begin);
      byte[] bytes = new byte[(int)stream.Length];
      // A single Read call is relied on to fill the whole buffer.
      stream.Read(bytes, 0, bytes.Length);
      m_stream.Write(bytes, 0, bytes.Length);
      // Rewound so handlers can read the copy from the beginning.
      m_stream.Seek(0, SeekOrigin.Begin);
    }


    /// <summary>
    /// Constructor that takes an IReplica interface, ReplicaOperation enumerator and path as parameter.
    /// </summary>
    /// <param name="replica">An IReplica interface to the Replica object that caused the operation failure.</param>
    /// <param name="replicaOperation">An enumerator identifying the failed operation.</param>
    /// <param name="path">The paths that the failed operation tried to access.</param>
    public OperationFailedEventArgs(IReplica replica, ReplicaOperation replicaOperation, string path)
    {
      // This constructor leaves CallingPlugin null and Online true.
      m_replica = replica;
      m_replicaOperation = replicaOperation;
      m_path = path;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Accesses a flag that indicates if the Replica has gone offline or not.
    /// </summary>
    public bool Online
    {
      get
      {
        return m_online;
      }
      internal set
      {
        m_online = value;
      }
    }

    /// <summary>
    /// Accesses the Exception, if any, related to the failed operation.
    /// </summary>
    public Exception Exception
    {
      get
      {
        return m_exception;
      }
      internal set
      {
        m_exception = value;
      }
    }

    /// <summary>
    /// An enumerator identifying the failed operation.
    /// </summary>
    public ReplicaOperation ReplicaOperation
    {
      get
      {
        return m_replicaOperation;
      }
      internal set
      {
        m_replicaOperation = value;
      }
    }

    /// <summary>
    /// Accesses the Replica object that caused the error event.
    /// </summary>
    public IReplica Replica
    {
      get
      {
        return m_replica;
      }
      internal set
      {
        m_replica = value;
      }
    }

    /// <summary>
    /// Accesses the FileServiceInfo object related to the error event.
    /// </summary>
    public IFileServiceInfo FileServiceInfo
    {
      get
      {
        return m_fileServiceInfo;
      }
      internal set
      {
        m_fileServiceInfo = value;
      }
    }

    /// <summary>
    /// Accesses the path that the failed operation tried to access. Could be null if the failed operation is a write.
    /// </summary>
    public string Path
    {
      get
      {
        return m_path;
      }
      internal set
      {
        m_path = value;
      }
    }

    /// <summary>
    /// Accesses the System.IO.Stream. If the failed operation is a write then this will represent the data of the stream
    /// that failed to be written.
    /// </summary>
    public Stream Stream
    {
      get
      {
        return m_stream;
      }
      internal set
      {
        m_stream = value;
      }
    }
    #endregion
  }
}
