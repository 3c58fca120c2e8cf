using Adapters;
using DRAVEVIO.Robotics.Controllers.Internal;
using System;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
  /// <summary>
  /// Represents a configuration type in the system configuration.
  /// </summary>
  public class Type : SDKControllerBoundBase
  {
    #region Constructors

    internal Type(Domain domain, string name)
      : base(domain.Controller, name)
    {
      _cfg = domain.InternalController.Config;
      _domain = domain;
      // The type URL is built from the domain URL plus the name; instances and attributes are
      // matched against it.
      _url = Url.Append(domain.DomainUrl, name, true);
    }
    #endregion Constructors

    /// <summary>
    /// Gets the instance with the specified name.
    /// </summary>
    /// <value></value>
    public Instance this[string name]
    {
      get
      {
        return GetInstance(name);
      }
    }


    /// <summary>
    /// Gets a collection of valid attributes of the type.
    /// </summary>
    /// <value></value>
    public AttributeCollection Attributes
    {
      get
      {
        // Attributes are loaded from the controller on first access and cached, so later changes
        // to the type's attribute set are not seen.
        if (_attributes == null)
        {
          using (CurrentContext)
          {
            LoadAttributes();
          }
        }
        return _attributes;
      }
    }


    /// <summary>
    /// Get the domain this type belongs to domain.
    /// </summary>
    /// <value></value>
    public Domain Domain
    {
      get
      {
        return _domain;
      }
    }

    /// <summary>
    /// Accept method
    /// </summary>
    /// <param name="visitor">The IMeta channel vistor.</param>
    public void Accept(IMetadataVisitor visitor)
    {
      visitor.OnType(this);
    }

    /// <summary>
    /// Creates a new configuration instance of this type with the specified name.
    /// </summary>
    /// <param name="name">The name of the new instance.</param>
    /// <returns></returns>
    public Instance Create(string name)
    {
      using (CurrentContext)
      {
        // Creation is handed to the configuration service, which builds the returned instance.
        return _cfg.Create(this, name);
      }
    }

    /// <summary>
    /// Gets all the instances of this type in the system configuration.
    /// </summary>
    /// <returns></returns>
    [Obsolete("Use GetInstances instead.")]
    public Instance[] GetObjects()
    {
      using (CurrentContext)
      {
        var instances = _cfg.GetInstances(_domain.Name, Name);
        return CreateObjects(instances);
      }
    }


    /// <summary>
    /// Retrieves the instance with the specified name.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [Obsolete("Use GetInstance instead.")]
    public Instance GetObject(string name)
    {
      using (CurrentContext)
      {
        return new Instance(_domain, this, name);
      }
    }

    /// <summary>
    /// Gets all the instances of this type in the system configuration.
    /// </summary>
    /// <returns>An array of <see cref="Instance"/> type.</returns>
    public Instance[] GetInstances()
    {
      using (CurrentContext)
      {
        var instances = _cfg.GetInstances(_domain.Name, Name);
        return CreateObjects(instances);
      }
    }


    /// <summary>
    /// Retrieves the instance with the specified name.
    /// </summary>
    /// <param name="name">The instance name.</param>
    /// <returns></returns>
    public Instance GetInstance(string name)
    {
      using (CurrentContext)
      {
        // Each call builds a new Instance and resolves its id on the controller; instances are not
        // cached.
        return new Instance(_domain, this, name);
      }
    }

    internal ConfigTypeAdapter Adapter
    {
      get
      {
        // The adapter is created lazily once per type object and shared by all of its instances.
        if (_adapter == null)
          _adapter = new ConfigTypeAdapter(this.Controller.InternalController, _url);
        return _adapter;
      }
    }


    internal Url TypeUrl
    {
      get
      {
        return _url;
      }
    }

    private Instance[] CreateObjects(CfgInstance[] instances)
    {
      // An empty controller result gives an empty array, not null.
      Instance[] objs = new Instance[instances.Length];
      for (int i = 0; i < objs.Length; i++)
      {
        objs[i] = new Instance(_domain, this, instances[i]);
      }
      return objs;
    }


    private void LoadAttributes()
    {
      string[] names = _cfg.GetAttributes(this);

      _attributes = new AttributeCollection();
      for (int i = 0; i < names.Length; i++)
      {
        _attributes.Add(new Attribute(this, names[i]));
      }
    }


    private ConfigTypeAdapter _adapter;
    private AttributeCollection _attributes;
    private ConfigurationInternal _cfg;
    private Domain _domain;
    private Url _url;
  }
}
