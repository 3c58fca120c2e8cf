using System;
using System.Collections.Generic;

using ControllerAPI = DRAVEVIO.Robotics.Controllers;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
  /// <summary>
  /// Represents a collection of <see cref="Unit"/> objects.
  /// </summary>
  public class UnitCollection : ControllerAPIInternal.EnumerableTCollectionBase<Unit>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UnitCollection"/> class.
    /// </summary>
    public UnitCollection() : base()
    {
    }

    /// <summary>
    /// Gets a Unit object from a certain position in the collection.
    /// </summary>
    public Unit this[int index]
    {
      get
      {
        // The base list holds plain objects, so the cast assumes only Unit values were added
        // through Add or Insert.
        return (Unit)List[index];
      }
    }

    /// <summary>
    /// Adds an Unit object to the end of the collection.
    /// </summary>
    /// <param name="value">Unit to add.</param>
    /// <returns>
    /// The index where the Unit was added to the collection.
    /// </returns>
    public int Add(Unit value)
    {
      // Returns the index at which the base list placed the unit. No duplicate check is made, so
      // the same unit can appear twice.
      return List.Add(value);
    }

    /// <summary>
    /// Determines whether the collection has a specific value.
    /// </summary>
    /// <param name="value">Value to be located.</param>
    /// <returns>
    /// The index of value if it was found, otherwise -1.
    /// </returns>
    public int IndexOf(Unit value)
    {
      // Matching uses the base list's equality, so a unit that is equal but a different instance
      // is found only if Unit overrides Equals.
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts a Unit into the collection at a specific position.
    /// </summary>
    /// <param name="index">Index to insert unit into.</param>
    /// <param name="value">Value to be inserted.</param>
    public void Insert(int index, Unit value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Determines whether the collection includes a specified value.
    /// </summary>
    /// <param name="value">Offset to be searched for.</param>
    /// <returns>
    /// <code>true</code> if value is found in the collection, otherwise 
    /// <code>false</code>.
    /// </returns>
    public bool Contains(Unit value)
    {
      return List.Contains(value);
    }
  }
}
