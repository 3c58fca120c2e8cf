using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using RobotStudio.API.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
  /// <summary>
  /// represents the selection for the active project in RobotStudio. This selection collection contains
  /// multiple objects. Use selections statements or LINQ to query it contents.
  /// </summary>
  public class ProjectSelection : System.Collections.ICollection, IEnumerable<object>
  {
    private ListSet _selection = new ListSet();

    /// <summary>
    /// Creates a project selection object
    /// </summary>
    internal ProjectSelection()
    {
    }

    internal void Shutdown()
    {
      // Clears first so that no Removed events fire, then drops subscribers so they are not kept
      // alive.
      _selection.Clear();
      ObjectAdded = null;
      ObjectRemoved = null;
    }

    /// <summary>
    /// gets the count of selected objects
    /// </summary>
    public virtual int Count => _selection.Count;

    /// <summary>
    /// returns a reference to the single selected object for a single selection. you should determine whether only a single
    /// object is curenlty selected by checking the count property (returns <c>null</c> if there is no selection at all)
    /// </summary>
    public object SingleSelectedObject => Count == 1 ? _selection.GetFirst() : null;

    /// <summary>
    /// raised when an object is removed from the selection collection.
    /// </summary>
    public event SelectionEventHandler ObjectRemoved;

    /// <summary>
    /// raised when an object is added to the selection collection.
    /// </summary>
    public event SelectionEventHandler ObjectAdded;

    #region ICollection interface

    /// <summary>
    /// gets a value boolean indicating if the collection is synchronized. you must lock this collection for all operations (apart from
    /// iterating) for this to take effect.
    /// </summary>
    public virtual bool IsSynchronized => false;

    /// <summary>
    /// gets a root object that can used for locking this collection. This object is the collection itself.
    /// </summary>
    public virtual object SyncRoot => this;

    #endregion ICollection interface

    /// <summary>
    /// adds an object to the current selection.
    /// </summary>
    /// <param name="obj">the object to reference in the selection </param>
    /// <param name="reason">a reason for the selection.</param>
    public void Add(object obj, SelectionReason reason)
    {
      // Null and objects already selected are ignored, so no duplicate Added event is raised.
      if (obj == null || _selection.Contains(obj))
      {
        return;
      }
      _selection.Add(obj);

      if (ObjectAdded != null)
      {
        // A failing handler is logged and does not undo the selection or reach the caller.
        try
        {
          ObjectAdded(this, new SelectionEventArgs(obj, reason));
        }
        catch (Exception e)
        {
          ApplicationLogger.LogException(e);
        }
      }
    }

    /// <summary>
    /// add an object to the collection
    /// </summary>
    /// <param name="obj">the object to add to the collection</param>
    public void Add(object obj)
    {
      this.Add(obj, SelectionReason.None);
    }

    /// <summary>
    /// adds multiple objects to the selection for the same reason.
    /// </summary>
    /// <param name="selections">objects to add.</param>
    public void AddRange(IEnumerable<object> selections)
    {
      foreach (object obj in selections)
      {
        Add(obj);
      }
    }

    /// <summary>
    /// removes an object from the current selection
    /// </summary>
    /// <param name="obj"></param>
    public void Remove(object obj)
    {
      // Removing an unselected object does nothing and raises no event.
      if (obj == null || !_selection.Contains(obj))
      {
        return;
      }
      _selection.Remove(obj);

      if (ObjectRemoved != null)
      {
        try
        {
          ObjectRemoved(this, new SelectionEventArgs(obj, SelectionReason.None));
        }
        catch (Exception e)
        {
          ApplicationLogger.LogException(e);
        }
      }
    }

    /// <summary>
    /// removes all references from the selection. If there are any references in the collection, a <see cref="ObjectRemoved"/>
    /// event is raised for all references.
    /// </summary>
    public void Clear()
    {
      object obj = null;
      // Removes the first item one at a time so each removal raises its own event; a handler may
      // change the selection while this runs.
      while ((obj = _selection.GetFirst()) != null)
      {
        Remove(obj);
      }
    }

    /// <summary>
    /// Clears the selection and adds the specified objects as a single operation.
    /// </summary>
    /// <param name="obj">one or more objects to add as references into the selection.</param>
    public void Set(params object[] obj)
    {
      // Clear raises Removed for every object first, then Added for each new one; objects kept in
      // both sets get both events.
      Clear();
      AddRange(obj);
    }

    /// <summary>
    /// determines if the selection collection contains a reference to the specified object.
    /// </summary>
    /// <param name="obj">object to find</param>
    /// <returns><c>true</c> if the collection contains the object a reference for; <c>false</c>
    /// otherwise</returns>
    public bool Contains(object obj)
    {
      return _selection.Contains(obj);
    }

    /// <summary>
    /// gets the items in the selection as an array.
    /// </summary>
    /// <returns>the copied objects in the selection.</returns>
    public object[] ToArray()
    {
      return ((IEnumerable<object>)_selection).ToArray();
    }

    /// <summary>
    /// returns the type of the selected objects.
    /// </summary>
    /// <returns>an array of types</returns>
    public Type[] GetTypes()
    {
      // Each distinct runtime type appears once.
      return ((IEnumerable<object>)_selection).Select(obj => obj.GetType()).Distinct().ToArray();
    }

    /// <summary>
    /// returns the enumeration of selected objects.
    /// </summary>
    /// <returns>enumeration of selected objects.</returns>
    public virtual IEnumerator GetEnumerator()
    {
      return _selection.GetEnumerator();
    }

    /// <summary>
    /// copies the references from the collection to the specified array.
    /// </summary>
    /// <param name="targetArray">array to copy to</param>
    /// <param name="index">index in the array at which to start copying.</param>
    public void CopyTo(object[] targetArray, int index)
    {
      ((ICollection)this).CopyTo(targetArray, index);
    }

    /// <summary>
    /// copies the items from the collection to the target array.
    /// </summary>
    /// <param name="targetArray">the target array.</param>
    /// <param name="index">the target index of the target array.</param>
    public virtual void CopyTo(Array targetArray, int index)
    {
      ToArray().CopyTo(targetArray, index);
    }

    IEnumerator<object> IEnumerable<object>.GetEnumerator() => ((IEnumerable<object>)_selection).GetEnumerator();
  }
}
