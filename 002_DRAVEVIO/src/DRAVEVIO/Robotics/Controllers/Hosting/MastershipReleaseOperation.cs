using System;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// Describes a mastership release operation.
  /// </summary>
  public class MastershipReleaseOperation : NotifyOperation
  {
    /// <summary>
    /// Stored as given and never validated.
    /// </summary>
    private MastershipResources _resources;
    /// <summary>
    /// Initializes a new instance of the MastershipReleaseOperation class.
    /// </summary>
    /// <param name="resources">The mastership resources to release.</param>
    /// <param name="id">The system id associated with the operation.</param>
    /// <param name="destination">The host to notify</param>
    /// <exception cref="ArgumentException">If at least one parameter is invalid.</exception>
    /// <remarks>On creation, the INotify interface is invoked. If the operation 
    /// isn't blocked, the <see cref="Complete"/> method must be called before 
    /// the <see cref="System.IDisposable.Dispose"/> method is called. If the 
    /// <see cref="Complete"/> isn't called, the host is notified that the operation 
    /// was cancelled. In any case when the operation is cancelled, an exception 
    /// is thrown.
    /// </remarks>
    public MastershipReleaseOperation(MastershipResources resources, Guid id, INotify destination)
      : base(id, destination, op => ((MastershipReleaseOperation)op)._resources = resources)
    {
      // The resources are stored by the base constructor before it notifies the host, so
      // OperationStarted sees them.
    }

    /// <summary>
    /// Gets the mastership resources to release.
    /// </summary>
    public MastershipResources Resources
    {
      get
      {
        return _resources;
      }
    }
  }
}
