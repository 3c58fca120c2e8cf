using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
  /// <summary>
  /// Represents a collection of configuration instances.
  /// </summary>
  public class InstanceCollection : EnumerableTCollectionBase<Instance>
  {
    /// <summary>
    /// a collection of configuration instances
    /// </summary>
    public InstanceCollection()
    {
    }

    /// <summary>
    /// Represents the entry at the specified index.
    /// </summary>
    public Instance this[int index]
    {
      get
      {
        return (Instance)List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    /// <summary>
    /// Adds the specified value to the collection.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public int Add(Instance value)
    {
      return List.Add(value);
    }

    /// <summary>
    /// Determines the index of a specified value in the collection.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public int IndexOf(Instance value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts the specified value at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The value.</param>
    public void Insert(int index, Instance value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified value from the collection.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Remove(Instance value)
    {
      // Removes only the first match.
      List.Remove(value);
    }

    /// <summary>
    /// Determines whether the collection contains the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public bool Contains(Instance value)
    {
      return List.Contains(value);
    }
  }
}
