/*
 * Lets callers browse the controller's device tree as a lazy hierarchy of device and property
 * nodes. GetChildren asks the controller's object browser for the raw child names under a URL,
 * then looks each name up in an XML device description downloaded from the controller (through a
 * download cache) to get a display name, and for properties a unit. The RobotWare version picks
 * the schema: before 5.10 one localized devices.xml holds both names and units, while 5.10 and
 * later use a structure file plus a separate localized text file reached through resourceID
 * attributes. The structure document is loaded on the first lookup and the shared navigator
 * _docNav is reused by every later query.
 */
namespace DRAVEVIO.Robotics.Controllers
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;

    using DRAVEVIO.Robotics.Controllers.Internal;

    #endregion

    public class DeviceManager : IDeviceManager
    {
        #region Private fields

        private IController _controller;
        private XPathNavigator _docNav;
        private XPathNavigator _docText;
        private string _devicesPath;
        /// <summary>
        /// Shared by every expression compiled against the structure document; the constructor
        /// binds the "dev" prefix to the namespace that matches the RobotWare version.
        /// </summary>
        private XmlNamespaceManager _nsmgr = new XmlNamespaceManager(new NameTable());
        private Url _root;

        #endregion

        #region Constructors

        public DeviceManager(IController controller)
        {
            _controller = controller;
            CreateRootUrl();

            // Version 5.9 counts as old (major 5, minor below 10) and gets the old namespace; 5.10
            // or 6.0 gets the struct namespace.
            if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
            {
                _nsmgr.AddNamespace("dev", "urn:dravevio-robotics-devices");
            }
            else
            {
                _nsmgr.AddNamespace("dev", "urn:dravevio-robotics-devices-struct");
            }
        }

        #endregion

        #region Private properties

        private ControllerInternal ControllerInternal
        {
            // The controller passed to the constructor must be a Controller; for any other
            // IController the as cast yields null and this getter throws NullReferenceException.
            get { return (_controller as Controller).InternalController; }
        }

        #endregion

        #region Public methods

        public IEnumerable<IDeviceNode> GetChildren()
        {
            return GetChildren(_root);
        }

        #endregion

        #region Private methods

        private void CreateRootUrl()
        {
            // The "B" format wraps the GUID in braces, so the root becomes "/{guid}/DEVICES";
            // every child URL is appended to this.
            String rootPath = "/" + _controller.SystemId.ToString("B") + "/" + "DEVICES";
            _root = Url.Create(rootPath);
        }

        private void CreateDevicesDocument()
        {
            using (TemporaryFile deviceFile = new TemporaryFile(DownloadDevices()))
            {
                using (FileStream stream = deviceFile.File.OpenRead())
                {
                    // XPathDocument reads the whole stream into memory, so the navigator stays
                    // usable after the stream and the temporary-file wrapper are disposed.
                    XPathDocument doc = new XPathDocument(stream);
                    _docNav = doc.CreateNavigator();
                }
            }

            // This is the exact complement of the constructor's old-version test, so _docText is
            // only loaded, and GetResource only reached, on 5.10 and later.
            if ((_controller.RobotWareVersion.Major == 5 && _controller.RobotWareVersion.Minor >= 10) ||
                _controller.RobotWareVersion.Major > 5)
            {
                using (TemporaryFile deviceFile = new TemporaryFile(DownloadDevicesText()))
                {
                    using (FileStream stream = deviceFile.File.OpenRead())
                    {
                        XPathDocument doc = new XPathDocument(stream);
                        _docText = doc.CreateNavigator();
                    }
                }
            }
        }

        /// <summary>
        /// Binding the namespace manager is what lets "dev:" prefixes resolve; a query with an
        /// unbound prefix fails when evaluated.
        /// </summary>
        private XPathExpression CompileExpression(XPathNavigator nav, String path)
        {
            XPathExpression expr = nav.Compile(path);
            expr.SetContext(_nsmgr);
            return expr;
        }

        private FileInfo DownloadDevices()
        {
            FileSystemInternal fs = ControllerInternal.FileSystem;
            FileCacheInternal cache = ControllerInternal.DownloadCache;

            // First try to find it in the cache
            String path = GetDevicesPath();
            // The cache is keyed by the controller-side path; on a miss the file is downloaded and
            // added, so later loads for the same path skip the download.
            FileInfo file = cache.GetToTemp(path);
            if (file == null)
            {
                // It won't be in the cache, so fetch it and put it in the cache
                file = fs.DownloadToTemp(path);

                // And put it into the cache
                cache.Add(path, file);
            }

            return file;
        }

        private FileInfo DownloadDevicesText()
        {
            FileSystemInternal fs = ControllerInternal.FileSystem;
            FileCacheInternal cache = ControllerInternal.DownloadCache;

            // The path is rebuilt on every call from RELEASE and the UI culture name, e.g. culture
            // "en-US" gives "<release>/language/en-US/Controller/devices/SYS_devices_text.xml".
            String release = _controller.GetEnvironmentVariable("RELEASE");
            CultureInfo culture = _controller.UICulture;

            // First try to find it in the cache
            string devicesPath = String.Format(
                "{0}/language/{1}/Controller/devices/SYS_devices_text.xml",
                release,
                culture.Name);

            FileInfo file = cache.GetToTemp(devicesPath);
            if (file == null)
            {
                // It won't be in the cache, so fetch it and put it in the cache
                file = fs.DownloadToTemp(devicesPath);

                // And put it into the cache
                cache.Add(devicesPath, file);
            }

            return file;
        }

        private XPathNavigator GetDeviceNav(string id, ref bool device)
        {
            device = true;

            if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
            {
                return SelectNode("/dev:DeviceResources/dev:Devices/dev:Device[@number={0}]", id);
            }

            XPathNavigator nav = SelectNode("/dev:DevicesStructure/dev:Devices/dev:Device[@name=\"{0}\"]", id);

            if (nav == null)
            {
                nav = SelectNode("/dev:DevicesStructure/dev:Properties/dev:Property[@name=\"{0}\"]", id);
                device = false;
            }

            return nav;
        }

        private string GetDevicesPath()
        {
            // The path is worked out once and kept, so later changes to RELEASE or the UI culture
            // do not affect it.
            if (_devicesPath == null)
            {
                String release = _controller.GetEnvironmentVariable("RELEASE");
                CultureInfo culture = _controller.UICulture;

                if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
                {
                    _devicesPath = String.Format("{0}/language/{1}/Controller/devices/devices.xml", release, culture.Name);
                }
                else
                {
                    _devicesPath = String.Format("{0}/rules/devices/SYS_devices_struct.xml", release);
                }
            }

            return _devicesPath;
        }

        private XPathNavigator GetPropertyNav(string id)
        {
            if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
            {
                return SelectNode("/dev:DeviceResources/dev:Properties/dev:Property[@number={0}]", id);
            }

            return SelectNode("/dev:DevicesStructure/dev:Properties/dev:Property[@name=\"{0}\"]", id);
        }

        private XPathNavigator GetRootNav()
        {
            // First query triggers the download and parse; afterwards the cached navigator is
            // reused.
            if (_docNav == null)
            {
                CreateDevicesDocument();
            }

            // Every lookup starts from the document root of the single shared navigator.
            _docNav.MoveToRoot();
            return _docNav;
        }

        private XPathNavigator SelectNode(string format, string id)
        {
            return SelectNode(GetRootNav(), format, id);
        }

        /// <summary>
        /// Returns null for a null navigator and whenever the query does not match exactly one
        /// node, so missing and duplicate entries look the same. Called with no datas, the format
        /// has no placeholders and is used as is, e.g. the relative "dev:DeviceName".
        /// </summary>
        private XPathNavigator SelectNode(XPathNavigator nav, string format, params String[] datas)
        {
            if (nav == null)
            {
                return null;
            }

            String selectString = String.Format(format, datas);
            XPathExpression expr = CompileExpression(nav, selectString);

            XPathNodeIterator iter = nav.Select(expr);
            if (iter.Count != 1)
            {
                // Only one matching node must exist
                return null;
            }

            iter.MoveNext();
            return iter.Current;
        }

        /// <summary>
        /// An iterator method: the object browser is queried only when the result is enumerated,
        /// and again on every enumeration. Child URLs are built from the raw controller names, not
        /// the translated ones.
        /// </summary>
        internal IEnumerable<IDeviceNode> GetChildren(Url url)
        {
            IObjectBrowserAdapter adapter = ControllerInternal.GetObjectBrowser(url);

            foreach (string childName in adapter.GetChildren())
            {
                bool device = true;

                String translatedName = TranslateDevice(childName, ref device);
                Url childUrl = Url.Append(url, childName, true);
                if (device)
                {
                    // A device node browses its own children by calling back into this method with
                    // its URL.
                    yield return new DeviceNode(this, translatedName, childUrl);
                }
                else
                {
                    string unit = TranslatePropertyAndUnit(childName, ref translatedName);

                    yield return new PropertyNode(
                        this,
                        translatedName,
                        unit,
                        childUrl);
                }
            }
        }

        /// <summary>
        /// Uses its own "txt" namespace manager for the text document, finds the Text entry whose
        /// resourceID equals the node's resourceID attribute, and returns null unless exactly one
        /// entry matches.
        /// </summary>
        private String GetResource(XPathNavigator dev, string format)
        {
            string resourceID = dev.GetAttribute("resourceID", String.Empty);

            _docText.MoveToRoot();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("txt", "urn:dravevio-robotics-devices-text");

            string match = string.Format(format, resourceID);

            XPathExpression expr = _docText.Compile(match);
            expr.SetContext(nsmgr);

            XPathNodeIterator iter = _docText.Select(expr);
            if (iter.Count == 1)
            {
                iter.MoveNext();
                return iter.Current.Value;
            }

            return null;
        }

        private string TranslateDevice(string text, ref bool device)
        {
            String translated = text;
            XPathNavigator nav = GetDeviceNav(text, ref device);
            if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
            {
                // Old schema keeps the raw name unless the device entry has a single DeviceName
                // child; a null nav also falls through to the raw name.
                XPathNavigator pos = SelectNode(nav, "dev:DeviceName");
                if (pos != null)
                {
                    translated = pos.Value;
                }
            }
            else if (nav != null)
            {
                // GetResource returns null when the text document lacks exactly one match, and
                // that null is passed on as the name.
                translated = this.GetResource(nav, "/txt:Resources/txt:Text[@resourceID=\"{0}\"]");
            }

            return translated;
        }

        /// <summary>
        /// Returns the unit; translated is only overwritten on the old schema, while on the new
        /// schema it keeps the name TranslateDevice produced.
        /// </summary>
        private string TranslatePropertyAndUnit(string text, ref string translated)
        {
            string unit = text;

            if ((_controller.RobotWareVersion.Major == 5) && (_controller.RobotWareVersion.Minor < 10))
            {
                translated = text;
                XPathNavigator nav = GetPropertyNav(text);

                XPathNavigator pos = SelectNode(nav, "dev:PropertyName");
                if (pos != null)
                {
                    translated = pos.Value;
                }

                XPathNavigator data = SelectNode(nav, "dev:QuantityData");
                // Old schema: the unit is the value of the first attribute of QuantityData's first
                // child; without one the unit stays the raw property name.
                if (data != null && data.MoveToFirstChild() && data.MoveToFirstAttribute())
                {
                    unit = data.Value;
                }
            }
            else
            {
                XPathNavigator nav = GetPropertyNav(text);
                if(nav != null && nav.HasChildren)
                {
                    XPathNavigator node = SelectNode(nav, "dev:QuantityData");
                    if (node != null)
                    {
                        unit = this.GetResource(node, "/txt:Resources/txt:Text[@resourceID=\"{0}\"]");
                    }
                    else
                    {
                        // A single space, not an empty string, marks a property with no quantity
                        // data.
                        unit = " ";
                    }
                }
                else
                {
                    unit = " ";
                }
            }

            return unit;
        }

        #endregion

        #region Private types

        private class DeviceNode : IDeviceNode
        {
            private DeviceManager _manager;
            private String _name;
            private Url _url;

            public DeviceNode(DeviceManager manager, String name, Url url)
            {
                _manager = manager;
                _name = name;
                _url = url;
            }

            public IEnumerable<IDeviceNode> GetChildren()
            {
                return _manager.GetChildren(_url);
            }

            public override String ToString()
            {
                return _name;
            }
        }

        private class PropertyNode : IPropertyNode
        {
            /// <summary>
            /// One shared empty array serves as the child list for every property node.
            /// </summary>
            private static IDeviceNode[] _empty = new IDeviceNode[0];

            private DeviceManager _manager;
            private String _name;
            private string _unit;
            private Url _url;

            public PropertyNode(DeviceManager manager, String name, string unit, Url url)
            {
                _manager = manager;
                _name = name;
                _url = url;
                _unit = unit;
            }


            public string Unit
            {
                get { return _unit; }
            }

            public string Value
            {
                // Read from the controller on each access; nothing is cached.
                get { return _manager.GetValue(_url); }
            }

            public IEnumerable<IDeviceNode> GetChildren()
            {
                return _empty;
            }

            public override String ToString()
            {
                return _name;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only suppresses finalization; the loaded documents and namespace managers are left as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Internal methods

        internal string GetValue(Url url)
        {
            // Fetches the data object for the URL from the controller and returns its current
            // value as a string.
            return ControllerInternal.GetDataObject(url).Get();
        }

        #endregion
    }
}
