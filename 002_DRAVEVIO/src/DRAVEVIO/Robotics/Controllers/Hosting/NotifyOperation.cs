using System;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// Provides a base class for operations notifyable to the host.
  /// </summary>
  public abstract class NotifyOperation : IDisposable
  {
    private bool _complete;
    private Guid _systemId;
    private INotify _notify;
    private string _opName;

    /// <summary>
    /// Validates the id, lets setUp store the derived operation's own data and then asks the host
    /// whether it may start. A refusal or an exception from the host throws BlockedByHost.
    /// </summary>
    protected NotifyOperation(Guid id, INotify notify, Action<NotifyOperation> setUp = null)
    {
      this.DemandValidParameters(id);

      this._systemId = id;
      this._notify = notify;
      if (setUp != null)
      {
        setUp(this);
      }

      if (_notify != null)
      {
        bool ok = false;
        try
        {
          // When no notifier is given, the operation always proceeds without asking.
          ok = _notify.OperationStarted(this);
        }
        catch (Exception ex)
        {
          CapiDebug.TraceException(ex, "[NotifyOperation.Ctor]");
        }

        // An exception thrown by the host is treated as a refusal, because ok stays false.
        if (!ok)
        {
          throw new InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.BlockedByHost);
        }
      }
    }

    /// <summary>
    /// Gets the class name of the operation.
    /// </summary>
    public string OpName
    {
      get
      {
        if (_opName == null)
        {
          _opName = GetOpName();
        }

        return _opName;
      }
    }

    /// <summary>
    /// Gets a unique id associated with the controller system.
    /// </summary>
    public Guid SystemId
    {
      get
      {
        return this._systemId;
      }
    }

    /// <summary>
    /// Notifies the host that the operation was successful. If the Dispose 
    /// method have been called the host will immediately be notified.
    /// </summary>
    public virtual void Complete()
    {
      // Only sets a flag. The host learns of the result when Dispose is called.
      _complete = true;
    }

    #region IDisposable Members
    
    /// <summary>
    /// Reports completion exactly once on success. If OperationCompleted throws, _notify is kept,
    /// so a second Dispose reports again.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
      if (_notify != null)
      {
        try
        {
          // Reports _complete as the success value. Disposing without calling Complete reports
          // failure.
          _notify.OperationCompleted(this, _complete);
          _notify = null;
        }
        catch (Exception ex)
        {
          CapiDebug.TraceException(ex, "[NotifyOperation.Dispose()]");
        }
      }
    }

    #endregion

    private void DemandValidParameters(Guid id)
    {
      if (id == Guid.Empty)
      {
        // Guid.Empty is rejected, since the system id is used as a key by the receiver.
        throw new ArgumentException("id");
      }
    }

    private string GetOpName()
    {
      return this.GetType().Name;
    }
  }
}
