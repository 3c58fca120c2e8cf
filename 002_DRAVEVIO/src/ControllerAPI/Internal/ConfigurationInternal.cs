/*
 * Gives access to a controller's configuration database under its /CONFIG URL. It creates and
 * deletes instances through type adapters, loads, saves and resets domains, and resolves device
 * and property ids. Domain, type, attribute-name and attribute-info lookups are cached, all
 * guarded by one lock. HandleConnectionChanged clears every cache when the connection drops, so
 * the next lookup asks the controller again.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using Adapters;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using Type = DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Type;
using Attribute = DRAVEVIO.Robotics.Controllers.ConfigurationDomain.Attribute;

namespace DRAVEVIO.Robotics.Controllers.Internal {
	internal class ConfigurationInternal : ControllerBoundObject {
		
		private BrowserNode[] _domains;
		/// <summary>
		/// Type child nodes are keyed by domain name here; below, attribute names are keyed by type
		/// URL, and attribute info by type URL plus attribute name.
		/// </summary>
		private Hashtable _types = new Hashtable();
		private object _sync = new object();
		private DRAVEVIO.Robotics.Url _url;
		private Hashtable _attributes = new Hashtable();
		private Hashtable _attribInfo = new Hashtable();
		
		internal ConfigurationInternal(ControllerInternal ctrl)
			: base(ctrl) {
			
			_url = DRAVEVIO.Robotics.Url.Append(ctrl.Url, "/CONFIG", false);
		}
		
		public DRAVEVIO.Robotics.Url Url {
			get { return _url; }
		}
		
		public Instance Create(Type type) {
			return Create(type, null);
		}
		
		public Instance Create(Type type, string name) {
			// The adapter creates the instance on the controller; the returned id and the given
			// name, possibly null, form the local Instance.
			var id = type.Adapter.Create(name);
			return new Instance(type.Domain, type, name, id);
		}
		
		public void Delete(Instance obj) {
			obj.Type.Adapter.Delete(obj.Id);
		}
		
		public string[] GetAttributes(Type type) {
			var url = type.TypeUrl;
			string[] attributes = null;
			
			lock (_sync) {
				// The first call per type URL asks the controller; later calls return the same
				// cached array, so callers share it.
				if (!_attributes.ContainsKey(url)) {
					attributes = type.Adapter.GetAttributes().ToArray();
					_attributes.Add(url, attributes);
				} else {
					attributes = (string[])_attributes[url];
				}
			}
			return attributes;
		}
		
		public CfgAttributeInfo GetAttributeInfo(Attribute attribute) {
			var url = DRAVEVIO.Robotics.Url.Append(attribute.Type.TypeUrl, attribute.Name, true);
			CfgAttributeInfo attributeInfo;
			
			lock (_sync) {
				if (!_attribInfo.ContainsKey(url)) {
					attributeInfo = attribute.Type.Adapter.GetAttributeInfo(attribute.Name);
					_attribInfo.Add(url, attributeInfo);
				} else {
					attributeInfo = (CfgAttributeInfo)_attribInfo[url];
				}
			}
			
			return attributeInfo;
		}
		
		internal BrowserNode[] GetDomains() {
			// Checked again inside the lock so only one thread loads the domains; the unlocked
			// read lets later calls skip locking.
			if (_domains == null) {
				lock (_sync) {
					if (_domains == null)
						LoadDomains();
				}
			}
			return _domains;
		}
		
		public ulong GetInstanceId(string domain, string type, string name) {
			var url = DRAVEVIO.Robotics.Url.Append(DRAVEVIO.Robotics.Url.Append(_url, domain, true), type, true);
			return new ConfigTypeAdapter(ControllerInternal, url).GetInstance(name);
		}
		
		internal CfgInstance[] GetInstances(string domain, string type) {
			return CreateAdapter(domain, type).GetInstances().ToArray();
		}
		
		internal ConfigTypeAdapter CreateAdapter(string domain, string type) {
			var url = DRAVEVIO.Robotics.Url.Append(DRAVEVIO.Robotics.Url.Append(_url, domain, true), type, true);
			return new ConfigTypeAdapter(ControllerInternal, url);
		}

		public string GetDeviceId(string name, bool property)
		{
			// Controllers at 5.10 or later derive the id from the name alone; earlier ones look it
			// up in a devices file.
			if (ControllerInternal.Info.Version.Major == 5 && ControllerInternal.Info.Version.Minor >= 10 ||
			    ControllerInternal.Info.Version.Major > 5)
			{
				// The id is the first three characters plus one more: for "ROB_1" that is "ROB" +
				// name[4] = "ROB1", and for "DEVICE_3" it is "DEV" + name[7] = "DEV3".
				var deviceTable = name.Substring(0, 3);
				if (deviceTable == "ROB")
					deviceTable += name[4];
				else
					deviceTable += name[7];

				return deviceTable;
			}
			else
			{
				using (var file = new TemporaryFile(GetDevicesXml()))
				{
					var settings = new XmlReaderSettings();
					settings.IgnoreWhitespace = true;
					using (var fs = file.File.OpenRead())
					using (var reader = XmlReader.Create(fs, settings))
					{
						// Not finding the name is an error, not a null result.
						var id = property ? TryFindPropertyId(name, reader) : TryFindDeviceId(name, reader);
						if (id == null)
							throw new InvalidOperationException();
						return id;
					}
				}
			}
		}
		
		internal BrowserNode[] GetTypes(string domain) {
			BrowserNode[] types = null;
			
			lock (_sync) {
				if (!_types.ContainsKey(domain)) {
					// Each domain's type list is fetched from the controller browser once, until
					// the connection drops.
					types = ControllerInternal.Browser.Config[domain].GetChildNodes();
					_types.Add(domain, types);
				} else {
					types = _types[domain] as BrowserNode[];
				}
			}
			
			return types;
		}

		public override void HandleConnectionChanged(bool connected) {
			base.HandleConnectionChanged(connected);
			// Only a disconnect clears the caches, so data fetched over one connection is not
			// reused after reconnecting.
			if (!connected) {
				lock (_sync) {
					_domains = null;
					_types.Clear();
					_attribInfo.Clear();
					_attributes.Clear();
				}
			}
		}
		
		public void Load(string path, LoadMode mode) {
			// Environment variables are expanded before the path is checked for the ctrl: prefix.
			path = ControllerInternal.Environment.ExpandEnvironmentVariables(path);
			var adapter = new ConfigurationAdapter(ControllerInternal, _url);
			FileInfo temp = null;
			try {
				temp = LoadToTemp(path);
				if (temp != null)
					path = temp.FullName;
				adapter.Load(path, (int)mode);
			}
			finally {
				// The temporary copy is deleted whether or not the load succeeds.
				if (temp != null)
					File.Delete(temp.FullName);
			}
		}

		private FileInfo LoadToTemp(string path) {
			// The prefix check ignores case; paths without ctrl: are passed to the adapter
			// unchanged.
			if(path.ToLowerInvariant().StartsWith("ctrl:")) {
				return ControllerInternal.FileSystem.DownloadToTemp(path);
			}
			return null;
		}
		
		internal void ResetDomain(string name) {
			var adapter = new ConfigDomain(ControllerInternal, DRAVEVIO.Robotics.Url.Append(_url, name, true));
			adapter.Reset();
		}
		
		public void Save(string name, string destfile) {
			ConfigDomain adapter = new Adapters.ConfigDomain(ControllerInternal, DRAVEVIO.Robotics.Url.Append(_url, name, true));
			adapter.Save(destfile);
		}

		private static void DemandFirstXmlElement(string name, XmlReader reader) {
			bool found = false;
			
			// Skips nodes until the first element with the given name; reaching the end first
			// means the file does not have the expected layout.
			while (!found && reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element)
					found = (reader.Name == name);
			}
			
			if (!found)
				throw new SystemDirectoryCorruptException();
		}
		
		private FileInfo GetDevicesXml() {
			var cache = ControllerInternal.DownloadCache;
			string remote;
			
			if (ControllerInternal.Info.Version.Major == 5 && ControllerInternal.Info.Version.Minor < 10) {
				remote = ControllerInternal.Environment.Release + "/language/en/Controller/devices/devices.xml";
			}
			else {
				//5.10 uses a different format
				remote = ControllerInternal.Environment.Release + "/language/en/Controller/devices/SYS_devices_text.xml";
			}
			
			remote = FileSystemPath.EnsureCtrlPathFormat(remote);
			
			// The download cache is tried first; on a miss the file is fetched into a temporary
			// copy and registered for later calls.
			FileInfo local = cache.GetToTemp(remote);
			
			if (local == null) {
				local = ControllerInternal.FileSystem.DownloadToTemp(remote);
				cache.Add(remote, local);
			}
			
			return local;
		}
		
		private void LoadDomains() {
			_domains = ControllerInternal.Browser.Config.GetChildNodes();
		}

		private static string TryFindDeviceId(string name, XmlReader reader) {
			return TryFindIdInDevices(name, "Device", "Devices", reader);
		}
		
		private static string TryFindPropertyId(string name, XmlReader reader) {
			return TryFindIdInDevices(name, "Property", "Properties", reader);
		}
		
		private static string TryFindIdInDevices(string name, string element, string demand, XmlReader reader) {
			string id = null;
			string nameTag = element + "Name";
			
			DemandFirstXmlElement(demand, reader);
			
			// Inside the Devices or Properties block, each Device or Property element records its
			// number attribute, and the text of the following name element decides whether that
			// number is returned or discarded.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element) {
					var s = reader.Name;
					if (s == element) {
						reader.MoveToAttribute("number");
						id = reader.Value;
					}
					else if (s == nameTag) {
						// A name element with no preceding numbered element means the file is
						// malformed.
						if (id == null)
							throw new SystemDirectoryCorruptException();
						else if (reader.ReadString() == name)
							return id;
						else
							id = null;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == demand) {
					// Reaching the end of the block without a match returns null.
					return null;
				}
			}
			
			return id;
		}
	}
}
