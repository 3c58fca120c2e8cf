/*
 * Gives access to a controller's configuration database, rooted at the controller Url plus
 * "/CONFIG". Domains, per-domain types, attribute names and attribute info are fetched once,
 * through the controller browser or the type adapters, and cached under one lock until the
 * connection drops. Instance lookups, load, save and reset each open a short-lived adapter on a
 * Url built from domain and type names, then dispose it after one call. Device and property ids
 * come from the name itself on newer controllers, or from a devices XML file in the release folder
 * that is downloaded and cached.
 */
using System;
using System.Collections;
using System.Xml;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Internal;
using DRAVEVIO.Robotics.Controllers.Internal;
using System.IO;
using Type = DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Type;
using Attribute = DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Attribute;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
  internal class Configuration: ControllerBoundObject
  {
    /// <summary>
    /// Filled lazily by GetDomains and set back to null on disconnect.
    /// </summary>
    private BrowserNode[] _domains;
    private Url _url;
    private object _sync=new object();
    /// <summary>
    /// Caches keyed by domain name (_types) or by Url (_attributes, _attribInfo). All of them are
    /// read and written only under _sync and are cleared when the connection is lost.
    /// </summary>
    private Hashtable _types=new Hashtable();
    private Hashtable _attributes=new Hashtable();
    private Hashtable _attribInfo=new Hashtable();

    public Configuration(Controller ctrl): base(ctrl)
    {
      _url=Url.Append(ctrl.Url,"/CONFIG",false);
    }

    public Url Url
    {
      get { return _url; }
    }

    public Instance Create(Type type)
    {
      return Create(type,null);
    }

    public Instance Create(Type type, string name)
    {
      // The adapter returns the numeric id of the new instance; name is null when the one-argument
      // overload is used.
      int id=type.Adapter.Create(name);

      return new Instance(type.Domain,type,name,id);
    }

    public void Delete(Instance obj)
    {
      obj.Type.Adapter.Delete(obj.Id);
    }
        public String[] GetAttributes(Type type)
        {
            Url url = type.TypeUrl;
            String[] attribs=null;
            lock (_sync)
            {
                // The first caller for a type Url queries the adapter and stores the array. Later
                // callers get that same array instance, so modifying it changes what every caller
                // sees.
                if (!_attributes.ContainsKey(url))
                {
                    attribs = type.Adapter.GetAttributes().ToArray();
                    this._attributes.Add(url, attribs);
                }
                else
                    attribs = (String[])_attributes[url];
            }
            return attribs;
        }

    public CfgAttributeInfo GetAttributeInfo(Attribute attribute)
    {
            Url typeUrl = attribute.Type.TypeUrl;
            // The key joins the type Url with the attribute name, so the same attribute name under
            // different types is cached separately.
            Url url = Url.Append(typeUrl, attribute.Name);
            CfgAttributeInfo info;
            lock (_sync)
            {
                if (!_attribInfo.ContainsKey(url))
                {
                    info=attribute.Type.Adapter.GetAttributeInfo(attribute.Name);
                    this._attribInfo.Add(url, info);
                }
                else
                    info = (CfgAttributeInfo)_attribInfo[url];
            }
            return info;
        }

    public BrowserNode[] GetDomains()
    {
      // Double-checked: the unlocked test skips the lock once the domains are loaded, and the
      // second test under the lock stops two threads from both calling LoadDomains.
      if (_domains==null)
      {
        lock(_sync)
        {
          if (_domains==null)
          {
            LoadDomains();
          }
        }
      }
      return _domains;
    }

    public int GetInstanceId(string domain, string type, string name)
    {
      Url url=Url.Append(Url.Append(_url,domain),type);

      // A new adapter is opened for each call and disposed after the single lookup.
      using (Adapters.ConfigType c=new Adapters.ConfigType(url))
      {
        return c.GetInstance(name);
      }
    }

    public CfgInstance[] GetInstances(string domain, string type)
    {
      using (Adapters.ConfigType c=CreateAdapter(domain,type))
      {
        return c.GetInstances().ToArray();
      }
    }

    public Adapters.ConfigType CreateAdapter(string domain, string type)
    {
      Url url=Url.Append(Url.Append(_url,domain),type);
    
      return new Adapters.ConfigType(url);
    }

    public string GetDeviceId(string name, bool property)
    {
      // Controllers at 5.10 or later derive the id from the name alone. For example, "ROB_1" gives
      // "ROB" plus name[4], which is "ROB1", and "ABCDEFG9" gives "ABC" plus name[7], which is
      // "ABC9". The property flag is not used on this path.
      if ((Controller.Info.Version.Major==5 && Controller.Info.Version.Minor>=10) || Controller.Info.Version.Major>5)
      {
        string res = name.Substring(0, 3);
        if (res == "ROB")
          res += name[4];
        else
          res += name[7];
        return res;
      }
      else
      {
        using (FileInfoScope f=new FileInfoScope(GetDevicesXml()))
        {
          using (XmlTextReader reader=new XmlTextReader(f.File.OpenRead()))
          {
            reader.WhitespaceHandling=WhitespaceHandling.None;
            // With a null resolver, the reader does not fetch external resources that the file
            // references.
            reader.XmlResolver=null;

            string id=property ? TryFindPropertyId(name,reader) : TryFindDeviceId(name,reader);

            // A name that is not in the file is reported as InvalidOperationException.
            if (id==null)
            {
              throw new System.InvalidOperationException(); 
            }

            return id;
          }
        }
      }
    }

    public BrowserNode[] GetTypes(string domain)
    {
      BrowserNode[] types=null;
      lock(_sync)
      {
        // Each domain's type list is fetched from the browser once and reused until the next
        // disconnect.
        if (!_types.ContainsKey(domain))
        {
          types=Controller.Browser.Config[domain].GetChildNodes();
          _types.Add(domain,types);
        }
        else
          types=_types[domain] as BrowserNode[];
      }
      return types;
    }

    public override void HandleConnectionChanged(bool connected)
    {
      base.HandleConnectionChanged (connected);
      // Only a disconnect clears the caches, so data fetched during one connection is not reused
      // after reconnecting.
      if (!connected)
        lock(_sync)
        {
          _domains=null;
          _types.Clear();
          _attribInfo.Clear();
          _attributes.Clear();
        }
    }

    public void Load(string path, LoadMode mode)
    {
      // Variables are expanded first, so a variable can yield a "ctrl:" path that LoadToTemp then
      // recognises.
      path=Controller.Environment.ExpandEnvironmentVariables(path);

      using (Adapters.Configuration cfg=new Adapters.Configuration(_url))
      {
        FileInfo temp=null;

        try
        {
          temp=LoadToTemp(path);
          if (temp!=null) path=temp.FullName;

          cfg.Load(path,(int)mode);
        }
        finally
        {
          // The finally block deletes the downloaded temp copy whether or not cfg.Load succeeds.
          if (temp!=null)
            File.Delete(temp.FullName);
        }
      }
    }

    private FileInfo LoadToTemp(string path)
    {
      // The prefix test ignores case because the path is lowered first. Any other path is returned
      // as null and passed to the adapter unchanged.
      if (path.ToLower().StartsWith("ctrl:"))
      {
        return Controller.FileSystem.DownloadToTemp(path);
      }
      else
        return null;
    }

    public void ResetDomain(string name)
    {
      using (Adapters.ConfigDomain cfg=new Adapters.ConfigDomain(Url.Append(_url,name)))
      {
        cfg.Reset();
      }
    }

    public void Save(string name, string destfile)
    {
      using (Adapters.ConfigDomain c=new Adapters.ConfigDomain(Url.Append(_url,name)))
      {
        c.Save(destfile);
      }
    }

    private static void DemandFirstXmlElement(string name, XmlTextReader reader)
    {
      bool found=false;

      // Leaves the reader on the first element with the given name. If the input ends without one,
      // SystemDirectoryCorruptException is thrown.
      while (!found && reader.Read())
      {
        if (reader.NodeType==XmlNodeType.Element)
        {
          found=(reader.Name==name);
        }
      }

      if (!found)
        throw new SystemDirectoryCorruptException();
    }

    private FileInfo GetDevicesXml()
    {
      FileCache fcache=Controller.Cache;

      string path;
      
      // Only releases below 5.10 in the 5.x line use devices.xml; every other version uses
      // SYS_devices_text.xml.
      if ((Controller.Info.Version.Major==5 && Controller.Info.Version.Minor<10))
        path=Controller.Environment.Release+"/language/en/Controller/devices/devices.xml";
      else
        path=Controller.Environment.Release+"/language/en/Controller/devices/SYS_devices_text.xml";

      path=FileSystemPath.GetFullPath(path);


      // The cache is checked first. On a miss, the file is downloaded and added, so later lookups
      // skip the download.
      FileInfo file=fcache.GetToTemp(path);
      if (file==null)
      {
        file=Controller.FileSystem.DownloadToTemp(path);
        fcache.Add(path,file);
      }
      return file;
    }

    private void LoadDomains()
    {
      _domains=Controller.Browser.Config.GetChildNodes();
    }

    private static string TryFindDeviceId(string name, XmlTextReader reader)
    {
      return TryFindIdInDevices(name,"Device","Devices",reader);
    }

    private static string TryFindPropertyId(string name, XmlTextReader reader)
    {
      return TryFindIdInDevices(name,"Property","Properties",reader);
    }

    private static string TryFindIdInDevices(string name, string element, string demand, XmlTextReader reader)
    {
      string id=null;

      DemandFirstXmlElement(demand,reader);

      string clientName=element+"Name";

      // Each element is expected to be followed by its name element. The element's "number"
      // attribute is held in id, and the text of the next name element is compared with name.
      while (reader.Read())
      {
        if (reader.NodeType==XmlNodeType.Element)
        {
          string sElementName=reader.Name;

          if (sElementName==element)
          {
            reader.MoveToAttribute("number");
            id=reader.Value;
          }
          else if (sElementName==clientName)  //clientName="DeviceName" or "PropertyName"
          {
            // A name element with no pending id means the file layout is broken.
            if (id==null)
              throw new SystemDirectoryCorruptException();

            if (reader.ReadString()==name)
            {
              return id;
            }
            // On a mismatch, the pending id is cleared, so the next name element must be preceded
            // by a fresh element.
            id=null;
          }
        }
        else if (reader.NodeType==XmlNodeType.EndElement)
        {
          // Reaching the closing tag of the section ends the search without a match.
          if (reader.Name==demand)
          {
            return null;
          }
        }
      }

      return id;
    }
  }
}
