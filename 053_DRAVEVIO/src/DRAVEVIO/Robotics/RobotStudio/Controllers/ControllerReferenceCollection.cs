namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;

  using System.Threading.Tasks;
  /// <summary>
  /// This is a collection of controller references.
  /// </summary>
  public class ControllerReferenceCollection : IEnumerable<ControllerObjectReference>
  {
    /// <summary>
    /// The list is not copied, so it is the same list the creator passes in, and changes to it show
    /// here at once.
    /// </summary>
    private List<ControllerObjectReference> _controllers;

    internal ControllerReferenceCollection(List<ControllerObjectReference> controllers)
    {
      _controllers = controllers;
    }

    /// <summary>
    /// Returns all controller references as an array.
    /// </summary>
    /// <returns></returns>
    public ControllerObjectReference[] ToArray()
    {
      return _controllers.ToArray();
    }

    /// <summary>
    /// Gets the item at position index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ControllerObjectReference this[int index] { get { return _controllers[index]; } }

    /// <summary>
    /// Gets a controller with the specified system id.
    /// </summary>
    /// <param name="systemId">The system id in the form {12345678-1234-1234-1234-12336454AFDC}.</param>
    /// <returns>The controller reference or null if a controler with the specified system id was not found.</returns>
    public ControllerObjectReference this[Guid systemId]
    {
      // SingleOrDefault throws InvalidOperationException if two entries share a system id.
      get { return _controllers.SingleOrDefault(c => c.SystemId == systemId); }
    }

    /// <summary>
    /// Gets a controller with the specified system id.
    /// </summary>
    /// <param name="systemId">The system id in the form {12345678-1234-1234-1234-12336454AFDC}.</param>
    /// <returns>The controller reference or null if a controler with the specified system id was not found.</returns>
    public ControllerObjectReference this[string systemId]
    {
      get
      {
        Guid sysId;
        // Invalid text gives null here, unlike Add, which forwards the string unchanged.
        if (!Guid.TryParse(systemId, out sysId))
          return null;
        return this[sysId];
      }
    }

    /// <summary>
    /// Gets the number of controllers.
    /// </summary>
    public int Count { get { return _controllers.Count; } }

    /// <summary>
    /// Adds a selected controller to the list. 
    /// </summary>
    /// <param name="systemId"></param>
    /// <returns></returns>
    [SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses", Justification = "If we cannot login to the controller, we want an InvalidOperationException if we attempt to get/set a property value on the controller.")]
    public Task<ControllerObjectReference> Add(string systemId)
    {
        return ControllerManager.AddController(systemId, false, false);
    }

    /// <summary>
    /// Adds a selected controller to the list.
    /// </summary>
    /// <param name="systemId"></param>
    /// <returns></returns>
    public Task<ControllerObjectReference> Add(Guid systemId)
    {
      // The Guid is turned into the braced upper-case form before it is passed on.
      return ControllerManager.AddController(systemId.ToString("B").ToUpperInvariant(), false, false);
    }

    /// <summary>
    /// Removes the specified controller.
    /// </summary>
    /// <param name="controller">Specifies the controller. The controller cannot specify a station controller.</param>
    /// <exception cref="ArgumentException">Thrown if the controller specifies a station controller.</exception>
    public Task Remove(ControllerObjectReference controller)
    {
      // Station controllers are refused here; a null controller throws NullReferenceException at
      // this check.
      if (controller.IsStationController)
        throw new ArgumentException("Cannot remove station controller. Use Station.IRC5Controllers.Remove() instead");
        return ControllerManager.RemoveController(controller);
    }

    /// <summary>
    /// Gets an enumerator that can enumerate all controllers.
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEnumerator()
    {
      // The non-generic and generic enumerators both walk the same list, so changing the list
      // during enumeration makes the enumerator throw.
      return _controllers.GetEnumerator();
    }

    IEnumerator<ControllerObjectReference> IEnumerable<ControllerObjectReference>.GetEnumerator()
    {
      return _controllers.GetEnumerator();
    }
  }
}
