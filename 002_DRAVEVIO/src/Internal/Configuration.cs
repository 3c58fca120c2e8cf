/*
 * Gives access to controller configuration under the controller URL plus "/CONFIG": creating and
 * deleting instances through a type's adapter, listing domains, types, instances and attributes,
 * loading, saving and resetting domains, and mapping device or property names to ids. Lookups of
 * domains, types, attributes and attribute info are cached in fields guarded by _sync, and
 * HandleConnectionChanged empties them on disconnect so they are fetched again afterwards.
 * Per-call adapters live in using blocks and are disposed at once. Device ids come either from a
 * name pattern on newer controllers or from a devices XML file taken from the file cache or
 * downloaded.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using DRAVEVIO.Robotics;

namespace Internal
{
	internal class Configuration : ControllerBoundObject
	{
		public Configuration(ControllerInternal ctrl) : base(ctrl)
		{
			this._url = Url.Append(ctrl.Url, "/CONFIG", false);
		}

		public Url Url
		{
			get
			{
				return this._url;
			}
		}

		public DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Instance Create(DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Type type)
		{
			return this.Create(type, null);
		}

		public DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Instance Create(DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Type type, string name)
		{
			// The adapter creates the instance on the controller and returns its id; the Instance
			// object only wraps domain, type, name and that id.
			int id = type.Adapter.Create(name);
			return new DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Instance(type.Domain, type, name, id);
		}

		public void Delete(DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Instance obj)
		{
			obj.Type.Adapter.Delete(obj.Id);
		}

		public string[] GetAttributes(DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Type type)
		{
			Url typeUrl = type.TypeUrl;
			string[] result = null;
			lock (this._sync)
			{
				// Cached by the type's URL: the first call asks the adapter, later calls return
				// the same array object, so a caller that changes it changes what every later
				// caller sees.
				bool flag2 = !this._attributes.ContainsKey(typeUrl);
				if (flag2)
				{
					result = type.Adapter.GetAttributes().ToArray();
					this._attributes.Add(typeUrl, result);
				}
				else
				{
					result = (string[])this._attributes[typeUrl];
				}
			}
			return result;
		}

		public CfgAttributeInfo GetAttributeInfo(DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Attribute attribute)
		{
			Url typeUrl = attribute.Type.TypeUrl;
			// The key is the type URL with the attribute name appended, so equal attribute names
			// under different types stay separate entries.
			Url key = Url.Append(typeUrl, attribute.Name, true);
			CfgAttributeInfo result;
			lock (this._sync)
			{
				bool flag2 = !this._attribInfo.ContainsKey(key);
				if (flag2)
				{
					result = attribute.Type.Adapter.GetAttributeInfo(attribute.Name);
					this._attribInfo.Add(key, result);
				}
				else
				{
					result = (CfgAttributeInfo)this._attribInfo[key];
				}
			}
			return result;
		}

		public BrowserNode[] GetDomains()
		{
			// The unlocked read skips the lock once domains are loaded; the second test inside the
			// lock stops two threads from both loading.
			bool flag = this._domains == null;
			if (flag)
			{
				lock (this._sync)
				{
					bool flag2 = this._domains == null;
					if (flag2)
					{
						this.LoadDomains();
					}
				}
			}
			return this._domains;
		}

		public int GetInstanceId(string domain, string type, string name)
		{
			Url url = Url.Append(Url.Append(this._url, domain, true), type, true);
			int result;
			// A throwaway adapter per call, disposed by the using block; GetInstances does the
			// same through CreateAdapter.
			using (Adapters.ConfigType configType = new Adapters.ConfigType(url))
			{
				result = configType.GetInstance(name);
			}
			return result;
		}

		public CfgInstance[] GetInstances(string domain, string type)
		{
			Adapters.ConfigType configType = this.CreateAdapter(domain, type);
			CfgInstance[] result;
			using (configType)
			{
				result = configType.GetInstances().ToArray();
			}
			return result;
		}

		/// <summary>
		/// The caller owns the returned adapter and must dispose it.
		/// </summary>
		public Adapters.ConfigType CreateAdapter(string domain, string type)
		{
			Url url = Url.Append(Url.Append(this._url, domain, true), type, true);
			return new Adapters.ConfigType(url);
		}

		public string GetDeviceId(string name, bool property)
		{
			// Controllers at 5.10 or later skip the XML and build the id from the name: its first
			// three characters, then name[4] after "ROB" or name[7] otherwise, so "ROB_1" gives
			// "ROB1"; a name too short for the index throws.
			if (Controller.Info.Version.Major == 5 && Controller.Info.Version.Minor >= 10 || Controller.Info.Version.Major > 5)
			{
				string text = name.Substring(0, 3);
				if (text == "ROB")
				{
					text += name[4].ToString();
				}
				else
				{
					text += name[7].ToString();
				}
				return text;
			}
            string result;
            // Older controllers scan the devices file, with property choosing Properties/Property
            // elements over Devices/Device; a name not found ends in InvalidOperationException.
            using (FileInfoScope fileInfoScope = new FileInfoScope(GetDevicesXml()))
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(fileInfoScope.File.OpenRead()))
                {
                    xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
                    // With no resolver set, external references in the file are not fetched.
                    xmlTextReader.XmlResolver = null;
                    string text2 = property ? Configuration.TryFindPropertyId(name, xmlTextReader) : Configuration.TryFindDeviceId(name, xmlTextReader);
                    if (text2 == null)
                    {
                        throw new InvalidOperationException();
                    }
                    result = text2;
                }
            }
            return result;
		}

		public BrowserNode[] GetTypes(string domain)
		{
			BrowserNode[] array = null;
			BrowserNode[] result;
			lock (this._sync)
			{
				bool flag2 = !this._types.ContainsKey(domain);
				if (flag2)
				{
					array = base.Controller.Browser.Config[domain].GetChildNodes();
					this._types.Add(domain, array);
				}
				else
				{
					array = (this._types[domain] as BrowserNode[]);
				}
				result = array;
			}
			return result;
		}

		public override void HandleConnectionChanged(bool connected)
		{
			base.HandleConnectionChanged(connected);
			// Only a disconnect clears the caches, so the first lookup after reconnecting reads
			// everything from the controller again.
			bool flag = !connected;
			if (flag)
			{
				lock (this._sync)
				{
					this._domains = null;
					this._types.Clear();
					this._attribInfo.Clear();
					this._attributes.Clear();
				}
			}
		}

		public void Load(string path, DRAVEVIO.Robotics.Controllers.ConfigurationDomain.LoadMode mode)
		{
			// Expanded first, so the "ctrl:" test in LoadToTemp sees the expanded path.
			path = base.Controller.Environment.ExpandEnvironmentVariables(path);
			using (Adapters.Configuration configuration = new Adapters.Configuration(this._url))
			{
				FileInfo fileInfo = null;
				try
				{
					fileInfo = this.LoadToTemp(path);
					bool flag = fileInfo != null;
					if (flag)
					{
						path = fileInfo.FullName;
					}
					// The path is now either the local temp copy or the original; the temp file is
					// deleted in finally even when loading throws.
					configuration.Load(path, (int)mode);
				}
				finally
				{
					bool flag2 = fileInfo != null;
					if (flag2)
					{
						File.Delete(fileInfo.FullName);
					}
				}
			}
		}

		private FileInfo LoadToTemp(string path)
		{
			// Only paths starting with "ctrl:", in any case, are downloaded; for others, null
			// tells Load to pass the path through unchanged.
			bool flag = path.ToLower().StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase);
			FileInfo result;
			if (flag)
			{
				result = base.Controller.FileSystem.DownloadToTemp(path);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void ResetDomain(string name)
		{
			Url url = Url.Append(this._url, name, true);
			using (Adapters.ConfigDomain configDomain = new Adapters.ConfigDomain(url))
			{
				configDomain.Reset();
			}
		}

		public void Save(string name, string destfile)
		{
			Url url = Url.Append(this._url, name, true);
			using (Adapters.ConfigDomain configDomain = new Adapters.ConfigDomain(url))
			{
				configDomain.Save(destfile);
			}
		}

		private static void DemandFirstXmlElement(string name, XmlTextReader reader)
		{
			bool flag = false;
			// Reads forward until an element with exactly this name and leaves the reader on it;
			// reaching the end of the document throws SystemDirectoryCorruptException.
			while (!flag && reader.Read())
			{
				bool flag2 = reader.NodeType == XmlNodeType.Element;
                flag = flag2 && reader.Name == name;
			}
			bool flag3 = !flag;
			if (flag3)
			{
                throw new DRAVEVIO.Robotics.Controllers.SystemDirectoryCorruptException();
			}
		}

		private FileInfo GetDevicesXml()
		{
			FileCache cache = base.Controller.Cache;
			string path;
			// Versions 5.0 to 5.9 use devices.xml; every other version, majors below 5 included,
			// uses SYS_devices_text.xml.
			if (Controller.Info.Version.Major == 5 && Controller.Info.Version.Minor < 10)
			{
				path = base.Controller.Environment.Release + "/language/en/Controller/devices/devices.xml";
			}
			else
			{
				path = base.Controller.Environment.Release + "/language/en/Controller/devices/SYS_devices_text.xml";
			}
			path = DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemPath.GetFullPath(path);
			// A cached temp copy is used when present; otherwise the file is downloaded and added
			// to the cache for later calls.
			FileInfo fileInfo = cache.GetToTemp(path);
			bool flag = fileInfo == null;
			if (flag)
			{
				fileInfo = base.Controller.FileSystem.DownloadToTemp(path);
				cache.Add(path, fileInfo);
			}
			return fileInfo;
		}

		private void LoadDomains()
		{
			this._domains = base.Controller.Browser.Config.GetChildNodes();
		}

		private static string TryFindDeviceId(string name, XmlTextReader reader)
		{
			return Configuration.TryFindIdInDevices(name, "Device", "Devices", reader);
		}

		private static string TryFindPropertyId(string name, XmlTextReader reader)
		{
			return Configuration.TryFindIdInDevices(name, "Property", "Properties", reader);
		}

		/// <summary>
		/// After the opening Devices or Properties element, each Device/Property element stores its
		/// number attribute, and the following DeviceName/PropertyName text is compared
		/// case-sensitively with name. For &lt;Device
		/// number="3"&gt;&lt;DeviceName&gt;X&lt;/DeviceName&gt;&lt;/Device&gt; and name "X" the
		/// result is "3". A name element with no number before it throws
		/// SystemDirectoryCorruptException, and reaching the closing Devices/Properties tag returns
		/// null.
		/// </summary>
		private static string TryFindIdInDevices(string name, string element, string demand, XmlTextReader reader)
		{
			string text = null;
			string text2 = element + "Name";
			Configuration.DemandFirstXmlElement(demand, reader);
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType != XmlNodeType.Element)
				{
					if (nodeType == XmlNodeType.EndElement)
					{
						bool flag = reader.Name == demand;
						if (flag)
						{
							return null;
						}
					}
				}
				else
				{
					string name2 = reader.Name;
					bool flag2 = name2 == element;
					if (flag2)
					{
						reader.MoveToAttribute("number");
						text = reader.Value;
					}
					else
					{
                        bool flag3 = name2 == text2;
						if (flag3)
						{
							bool flag4 = text == null;
							if (flag4)
							{
								throw new DRAVEVIO.Robotics.Controllers.SystemDirectoryCorruptException();
							}
							bool flag5 = reader.ReadString() == name;
							if (flag5)
							{
								return text;
							}
							// Cleared so that the next name element must follow its own
							// Device/Property element.
							text = null;
						}
					}
				}
			}
			// Reached only if the document ends before the closing Devices/Properties element.
			return text;
		}

		private Url _url;

		private object _sync = new object();

		private BrowserNode[] _domains;

		private Hashtable _types = new Hashtable();

		private Hashtable _attributes = new Hashtable();

        private Hashtable _attribInfo = new Hashtable();
	}
}
