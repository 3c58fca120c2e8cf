using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
  /// <summary>
  /// Represents a collection of types.
  /// </summary>
  public class TypeCollection : EnumerableTCollectionBase<Type>
  {

    /// <summary>
    /// Gets a type item at the specified index.
    /// </summary>
    /// <value></value>
    public Type this[int index]
    {
      get
      {
        return (Type)List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    /// <summary>
    /// Adds a type value to the collection.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public int Add(Type value)
    {
      return List.Add(value);
    }

    /// <summary>
    /// Gets the index of the type.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public int IndexOf(Type value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Gets the index of a type with the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public int IndexOf(string name)
    {
      for (int i = 0; i < InnerList.Count; i++)
      {
        if (((Type)InnerList[i]).Name == name)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Inserts a type into the collection at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The type.</param>
    public void Insert(int index, Type value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes a type from the collection.
    /// </summary>
    /// <param name="value">The type to remove.</param>
    public void Remove(Type value)
    {
      List.Remove(value);
    }


    /// <summary>
    /// Determines whether the collection contains the specfied type.
    /// </summary>
    /// <param name="value">The type to check for.</param>
    /// <returns></returns>
    public bool Contains(Type value)
    {
      return List.Contains(value);
    }
  }
}
