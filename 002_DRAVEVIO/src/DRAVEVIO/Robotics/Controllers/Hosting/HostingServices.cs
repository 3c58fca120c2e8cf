/*
 * Holds the single process-wide host registration and routes host notifications to the matching
 * controller. A host registers once through RegisterHost, and any later registration throws.
 * OperationStarted looks up or creates a Controller for the operation's system id and caches it.
 * OperationCompleted needs that cached entry and dispatches on the operation's class name to
 * logon, logoff or mastership handlers, which act only when the operation succeeded. The instance
 * also serves as an IServiceProvider that returns itself for the interfaces it implements.
 */
using System;
using System.Collections.Generic;

using System.Threading;
using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// This class is used to access functionality that is defined and 
  /// provided by the host.
  /// </summary>
  public class HostingServices : IServiceProvider, INotify
  {
    private volatile Type[] _interfaces;
    private IHost _host;
    /// <summary>
    /// Controllers keyed by system id, added on the first OperationStarted for that id; every read
    /// and write happens under _lock.
    /// </summary>
    private volatile Dictionary<Guid, Controller> _hostReferences 
      = new Dictionary<Guid, Controller>();

    private object _lock = new object();
    /// <summary>
    /// The one instance; the constructor is private, so every access goes through the static
    /// members.
    /// </summary>
    private static HostingServices _services = new HostingServices();
    
    private HostingServices()
    {
    }

    /// <summary>
    /// Gets the registered service provider
    /// </summary>
    public static IServiceProvider ServiceProvider
    {
      get
      {
        return _services;
      }
    }

    /// <summary>
    /// Registers a host object.
    /// </summary>
    /// <param name="host">Host to register.</param>
    public static void RegisterHost(IHost host)
    {
      _services.RegisterHostInternal(host);
    }

    /// <summary>
    /// Throws once a host is stored; RegisterHostInternal calls this first, so a second
    /// registration fails before the new host is even validated.
    /// </summary>
    internal void DemandNoHost()
    {
      if (_host != null)
      {
        throw new System.InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.HostAlreadyRegistered);
      }
    }

    /// <summary>
    /// A null host throws ArgumentNullException; a null or empty Name, or else a null Version,
    /// throws ArgumentException naming "host".
    /// </summary>
    private void DemandValidHost(IHost host)
    {
      string message = null;

      if (host == null)
      {
        throw new ArgumentNullException("host");
      }
      else if (host.Name == null || host.Name.Length == 0)
      {
        message = DRAVEVIO.Robotics.Controllers.Properties.Resources.InvalidHostName;
      }
      else if (host.Version == null)
      {
        message = DRAVEVIO.Robotics.Controllers.Properties.Resources.HostVersionNull;
      }

      if (message != null)
      {
        throw new ArgumentException(message, "host");
      }
    }

    internal static IHost GetHost()
    {
      return _services._host;
    }

    internal static HostingServices GetInstance()
    {
      return _services;
    }

    /// <summary>
    /// Unlike ReferController this never creates an entry: a completion for a system id that never
    /// started throws InvalidOperationException.
    /// </summary>
    private Internal.ControllerInternal DemandReferedController(Guid id)
    {
      Controller controller = null;

      lock (_lock)
      {
        if (_hostReferences.ContainsKey(id))
        {
          controller = _hostReferences[id];
        }
      }

      if (controller == null)
      {
        throw new InvalidOperationException();
      }

      return controller.InternalController;
    }

    private void HandleOperationCompleted(NotifyOperation operation, bool success, Internal.ControllerInternal controller)
    {
      // OpName is the runtime class name, so a subclass of one of these operations falls through
      // to the default case and is only traced.
      switch (operation.OpName)
      {
        case "LogoffOperation":
          this.HandleLogoffOperationCompleted((LogoffOperation)operation, success, controller);
          break;
        case "LogonOperation":
          this.HandleLogonOperationCompleted((LogonOperation)operation, success, controller);
          break;
        case "MastershipRequestOperation":
          this.HandleMastershipRequestOperationCompleted((MastershipRequestOperation)operation, success, controller);
          break;
        case "MastershipReleaseOperation":
          this.HandleMastershipReleaseOperationCompleted((MastershipReleaseOperation)operation, success, controller);
          break;
        default:
          if (CapiConfig.TraceLevel >= System.Diagnostics.TraceLevel.Warning)
          {
            System.Diagnostics.Trace.WriteLine("Unknown OpName: " + operation.OpName, "[HostingServices.HandleOperationCompleted]");
          }
          break;
      }
    }

    /// <summary>
    /// Returns true, so this host blocks an operation only when referring the controller throws.
    /// </summary>
    private bool HandleOperationStarted(NotifyOperation operation, Internal.ControllerInternal controller)
    {
      return true;
    }

    private void HandleLogoffOperationCompleted(LogoffOperation operation, bool success, Internal.ControllerInternal controller)
    {
      // A failed logoff changes nothing; only a successful one reaches the controller's Uas.
      if (success)
      {
        controller.Uas.HostLogoff();
      }
    }

    private void HandleLogonOperationCompleted(LogonOperation operation, bool success, Internal.ControllerInternal controller)
    {
      if (success)
      {
        controller.Uas.HostLogon(operation.User, operation.UserId);
      }
    }

    private void HandleMastershipReleaseOperationCompleted(MastershipReleaseOperation op, bool success, Internal.ControllerInternal controller)
    {
      if (success)
      {
        // The success argument is always true here because of the guard above.
        controller.MastershipManager.HostRelease(op, success);
      }
    }

    private void HandleMastershipRequestOperationCompleted(MastershipRequestOperation op, bool success, Internal.ControllerInternal controller)
    {
      if (success)
      {
        controller.MastershipManager.HostRequest(op, success);
      }
    }

    private void RegisterHostInternal(IHost host)
    {
      this.DemandNoHost();
      this.DemandValidHost(host);

      // CompareExchange covers the gap between DemandNoHost and the store. If two threads pass the
      // check together, only the first stores its host and the other throws.
      if (Interlocked.CompareExchange(ref _host, host, null) != null)
          throw new System.InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.HostAlreadyRegistered);
      // Only hosts that also implement IHost2 supply RwsLicenseFunc; other hosts leave it as it
      // was.
      if ((_host as IHost2) != null)
      {
        RobControllerConnection.RwsLicenseFunc = (_host as IHost2).GetRwsLicenseHash;
      }
    }

    /// <summary>
    /// Lookup and insert share one lock, so concurrent starts for the same id end with a single
    /// Controller, constructed inside the lock.
    /// </summary>
    private Internal.ControllerInternal ReferController(Guid id)
    {
      Controller controller = null;
      lock (_lock)
      {
        if (_hostReferences.ContainsKey(id))
        {
          controller = _hostReferences[id];
        }
        else
        {
          controller = new Controller(id);
          _hostReferences.Add(id, controller);
        }
      }

      return controller.InternalController;
    }

    private bool ServiceIsSupported(Type service)
    {
      // The interface list is computed lazily and kept in a volatile field; two threads may both
      // compute it, which only repeats the same work.
      if (_interfaces == null)
      {
        Type type = this.GetType();
        _interfaces = type.GetInterfaces();
      }

      foreach (Type interf in _interfaces)
      {
        if (interf == service)
        {
          return true;
        }
      }

      return false;
    }

    #region IServiceProvider Members

    /// <summary>
    /// Returns this instance for any interface its runtime type implements, such as INotify,
    /// otherwise null.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType)
    {
      if (this.ServiceIsSupported(serviceType))
      {
        return this;
      }

      return null;
    }
    #endregion

    #region INotify Members

    /// <summary>
    /// Runs inside NotifyOperation's constructor, so the entry made here is what OperationCompleted
    /// later finds.
    /// </summary>
    bool INotify.OperationStarted(NotifyOperation operation)
    {
      Guid id = operation.SystemId;
      Internal.ControllerInternal controller = this.ReferController(id);
      return this.HandleOperationStarted(operation, controller);
    }

    /// <summary>
    /// Called from NotifyOperation.Dispose; success is whether Complete was called first.
    /// </summary>
    void INotify.OperationCompleted(NotifyOperation operation, bool success)
    {
      Guid id = operation.SystemId;
      Internal.ControllerInternal controller = this.DemandReferedController(id);
      this.HandleOperationCompleted(operation, success, controller);
    }

    #endregion
  }
}
