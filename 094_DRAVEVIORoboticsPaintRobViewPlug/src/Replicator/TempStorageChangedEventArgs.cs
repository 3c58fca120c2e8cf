using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
  /// <summary>
  /// Describes the event arguments for when the temporary storage has been modified.
  /// </summary>
  public class TempStorageChangedEventArgs : EventArgs
  {
    /// <summary>
    /// The setters are protected, so only derived event argument classes can change these values
    /// after construction.
    /// </summary>
    private IReplicaTempStorage m_tempStorage;
    private ReplicaOperation m_operation;
    private string m_path;

    /// <summary>
    /// Constructs a new event argument instance.
    /// </summary>
    /// <param name="tempStorage">A reference to the modified temp storage.</param>
    /// <param name="operation">A ReplicaOperation describing the operation performed on the temp storage.</param>
    /// <param name="path">The path of the virtual filesystem that was affected.</param>
    public TempStorageChangedEventArgs(IReplicaTempStorage tempStorage, ReplicaOperation operation, string path)
    {
      // Values are stored as given, without null checks.
      m_tempStorage = tempStorage;
      m_operation = operation;
      m_path = path;
    }

    /// <summary>
    /// The path of the virtual filesystem that was affected.
    /// </summary>
    public string Path
    {
      get
      {
        return m_path;
      }
      protected set
      {
        m_path = value;
      }
    }

    /// <summary>
    /// The ReplicaOperation that was performed on the temporary storage.
    /// </summary>
    public ReplicaOperation Operation
    {
      get
      {
        return m_operation;
      }
      protected set
      {
        m_operation = value;
      }
    }

    /// <summary>
    /// A reference to the IReplicaTempStorage.
    /// </summary>
    public IReplicaTempStorage TempStorage
    {
      get
      {
        return m_tempStorage;
      }
      protected set
      {
        m_tempStorage = value;
      }
    }
  }
}
