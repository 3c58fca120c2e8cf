using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents a list of Mechanical Units
  /// </summary>
  public sealed class MechanicalUnitCollection : EnumerableTCollectionBase<MechanicalUnit>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MechanicalUnitCollection"/> class.
    /// </summary>
    public MechanicalUnitCollection()
    {
    }

    /// <summary>
    /// Gets or sets the <see cref="MechanicalUnit"/> at the specified index.
    /// </summary>
    /// <value></value>
    public MechanicalUnit this[int index]
    {
      get
      {
        return (MechanicalUnit)List[index];
      }
      set
      {
        List[index] = value;
      }
    }
    /// <summary>
    /// Adds the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    internal int Add(MechanicalUnit value)
    {
      return List.Add(value);
    }

    /// <summary>
    /// Indexes the of.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public int IndexOf(MechanicalUnit value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The value.</param>
    public void Insert(int index, MechanicalUnit value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Remove(MechanicalUnit value)
    {
      // Removes only the first matching unit.
      List.Remove(value);
    }

    /// <summary>
    /// Contains the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public bool Contains(MechanicalUnit value)
    {
      return List.Contains(value);
    }
  }
}
