using Adapters;
using DRAVEVIO.Robotics.Controllers.Properties;
using System;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
  /// <summary>
  /// Represents a configuration instance in the system configuration.
  /// </summary>
  public class Instance : SDKControllerBoundBase
  {
    #region Constructors

    /// <summary>
    /// The id is the key every adapter call uses; the name only goes to the base object. Limit
    /// checking starts on, so a new instance always checks values before they are written.
    /// </summary>
    internal Instance(Domain domain, Type type, string name, ulong id)
      : base(domain.Controller, name)
    {
      _id = id;
      _type = type;

      _checkLimits = true;
    }

    internal Instance(Domain domain, Type type, CfgInstance instance)
      : this(domain, type, instance.Name, instance.Id)
    {
    }

    /// <summary>
    /// Resolving the id asks the controller, so building an instance by name costs a round trip
    /// even when no attribute is read later.
    /// </summary>
    internal Instance(Domain domain, Type type, string name)
      : this(domain, type, name, type.InternalController.Config.GetInstanceId(domain.Name, type.Name, name))
    {
    }
    #endregion Constructors

    /// <summary>
    /// Indexed property for getting and setting attribute value.
    /// </summary>
    public object this[Attribute attribute]
    {
      get
      {
        // Only attributes of this instance's own type are accepted, matched by type URL rather
        // than by reference, so an attribute taken from another Type object for the same URL still
        // works.
        if (attribute.Type.TypeUrl == Type.TypeUrl)
          return GetAttribute(attribute.Name);
        throw new ArgumentException(Resources.AttributeNotAvailable, "attribute");
      }
      set
      {
        if (attribute.Type.TypeUrl == Type.TypeUrl)
          SetAttribute(attribute.Name, value);
        else
          throw new ArgumentException(Resources.AttributeNotAvailable, "attribute");
      }
    }

    /// <summary>
    /// Indexed property for getting and setting attribute value.
    /// </summary>
    public object this[string name]
    {
      get { return GetAttribute(name); }
      set { SetAttribute(name, value); }
    }

    #region Public methods
    /// <summary>
    /// Indicates whether local value checking is enabled.
    /// </summary>
    public bool EnableLocalCheck
    {
      get
      {
        return _checkLimits;
      }
      set
      {
        _checkLimits = value;
      }
    }

    /// <summary>
    /// Indicates whether the instance is write-protected.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        // The read-only flag is fetched once and then cached for the life of this object, so a
        // change on the controller after the first read is not seen here.
        if (_ro == ReadOnly.Unknown)
        {
          if (_type.Adapter.InstanceIsReadOnly(_id))
            _ro = ReadOnly.True;
          else
            _ro = ReadOnly.False;
        }
        return _ro == ReadOnly.True;
      }
    }

    /// <summary>
    /// Returns the type of this configuration instance.
    /// </summary>
    public Type Type
    {
      get
      {
        return _type;
      }
    }

    /// <summary>
    /// Deletes this configuration instance from the system configuration.
    /// </summary>
    public void Delete()
    {
      using (CurrentContext)
      {
        _type.InternalController.Config.Delete(this);
      }
    }

    /// <summary>
    /// Retrieves the value of the specified attribute.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <returns></returns>
    public object GetAttribute(string name)
    {
      // Attribute indexes start at 1, so the single-value overloads read and write index 1.
      return GetAttribute(name, 1);
    }

    /// <summary>
    /// Retrieves the value of the specified attribute at the specified index.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="index">the attribute index.</param>
    /// <returns></returns>
    public object GetAttribute(string name, int index)
    {
      using (CurrentContext)
      {
        return _type.Adapter.GetAttributeValue(_id, name, index);
      }
    }

    /// <summary>
    /// Sets the value of the specified attribute.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="value">The new value.</param>
    public void SetAttribute(string name, object value)
    {
      SetAttribute(name, value, 1);
    }

    /// <summary>
    /// Sets the value of the specified attribute at the specified index.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="value">The new value.</param>
    /// <param name="index"></param>
    public void SetAttribute(string name, object value, int index)
    {
      using (CurrentContext)
      {
        // With checking off, the value goes straight to the adapter with no read-only or range
        // test, and rejection is left to the controller.
        if (_checkLimits)
          CheckSet(name, value, index);
        _type.Adapter.SetAttributeValue(_id, name, index, value);
      }
    }

    #endregion Public methods

    #region internal methods
    internal ulong Id
    {
      get { return _id; }
    }

    private void CheckSet(string name, object value, int index)
    {

      // A write-protected instance fails here before any range test or controller call is made.
      if (IsReadOnly)
      {
        throw new InvalidOperationException(Resources.InstanceWriteProtected);
      }

      // Range test: 150 against a max of 100 gives a positive comparison and throws; types the
      // comparer does not handle compare as 0 and pass.
      Attribute attribute = Type.Attributes[name];
      if (_comparer.CompareObjects(attribute, value, attribute.MaxValue) > 0 ||
        _comparer.CompareObjects(attribute, value, attribute.MinValue) < 0)
      {
        throw new OverflowException(string.Format("Value '{0}' cannot be set to the attribute. Value was either too large or too small.", value));
      }
    }

    #endregion internal methods
    private ValueComparer _comparer = new ValueComparer();
    private ulong _id;
    private bool _checkLimits;
    private ReadOnly _ro;
    private Type _type;

    /// <summary>
    /// Unknown is the default value, so a new instance has not yet asked the controller whether it
    /// is read-only.
    /// </summary>
    private enum ReadOnly
    {
      Unknown = 0,
      True = 1,
      False = 2
    };
  }
}
