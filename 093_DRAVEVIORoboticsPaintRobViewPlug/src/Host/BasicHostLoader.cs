/*
 * Loads a user screen from an XML document into a Windows Forms designer and writes it back.
 * PerformLoad creates a ScreenRootControl, and ReadXMLDocument finds the matching Screen node and
 * reads the root's properties. It then creates each Object by its Type attribute, inserts the
 * objects in ZOrder order, and resolves queued Reference entries once every object exists.
 * PerformFlush clears the document and rewrites the root and every other container component as
 * Property, Binary or Reference elements, restoring the old XML on failure. Designer change events
 * set SaveNeeded, which is reported through a callback. The static read path also runs without a
 * loader, using the root's ComponentsContainer instead of the designer's site container.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows.Forms;
    using System.Xml;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using Logger = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
    using xmldoc = XML.XmlDocument;
    using xmlnode = System.Xml.XmlNode;
    using View = DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.View;

    /// <summary>
    /// A property whose value names another component. It is queued while objects are still being
    /// created, then resolved by name and assigned once all of them exist.
    /// </summary>
    class ReferenceDescriptor
    {
        public object Instance;
        public PropertyDescriptor Property;
        /// <summary>
        /// The target component's name, exactly as written in the Reference element's attribute.
        /// </summary>
        public string Value;

        public ReferenceDescriptor(object instance, PropertyDescriptor prop, string val)
        {
            Instance = instance;
            Property = prop;
            Value = val;
        }
    }

    public class BasicHostLoader : BasicDesignerLoader
    {
        xmldoc _xmlDoc = null;
        bool _saveNeeded = false;
        SaveNeededCallback _saveNeededCallback;
        AccessCategory _viewAccessCategory;
        IComponent _rootComponent = null;
        string _fileName;
        string _viewName;
        /// <summary>
        /// Shared by every loader and cleared at the start of each ReadXMLDocument call, so it is
        /// filled and consumed within a single read.
        /// </summary>
        static List<ReferenceDescriptor> _references = new List<ReferenceDescriptor>();
        /// <summary>
        /// While true, ReadValueFromXML skips Name properties, so pasted copies do not take the
        /// names of the originals.
        /// </summary>
        static bool _copyPasteInProgress = false;
        static Dictionary<string, Image> _images = new Dictionary<string, Image>();
        HostControl m_HostControl = null;
        /// <summary>
        /// Keyed by property type only: the first PropertyDescriptor seen for a type supplies the
        /// converter used for every later property of that type.
        /// </summary>
        static Dictionary<Type, TypeConverter> _converters = new Dictionary<Type, TypeConverter>();
        /// <summary>
        /// On write, each attribute in this filter produces its own property query for ControlBase
        /// and ComponentBase objects.
        /// </summary>
        readonly System.Attribute[] m_lstPropertyAttributesFilter;
        View _view = null;

        /// <summary>
        /// Refuses every type lookup, so only plain strings can be deserialized.
        /// </summary>
        sealed class StringOnlyBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Throwing here makes Deserialize fail; ReadBinaryFromXML's handler then logs the
            /// error and leaves the property unset.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
            }
        }

        /// <summary>
        /// Only copies the view's document, name and filter; the root component is not created
        /// until the designer calls PerformLoad.
        /// </summary>
        internal BasicHostLoader(View view, string fileName, System.Attribute[] attributeFilter, SaveNeededCallback saveNeededCallback)
        {
            _fileName = fileName;
            _view = view;
            _xmlDoc = view.XmlDoc;
            _viewName = view.ViewName;
            m_lstPropertyAttributesFilter = attributeFilter;
            _saveNeededCallback = saveNeededCallback;
        }

        internal View View { get { return _view; } }

        internal static bool CopyPasteInProgress { get { return _copyPasteInProgress; } set { _copyPasteInProgress = value; } }

        /// <summary>
        /// The setter invokes the callback on every assignment, even when the value is unchanged;
        /// for example, each ComponentChanged event reports true again.
        /// </summary>
        internal bool SaveNeeded
        {
            get
            {
                return _saveNeeded;
            }
            set
            {
                _saveNeeded = value;
                if (_saveNeededCallback != null)
                {
                    _saveNeededCallback(_saveNeeded);
                }
            }
        }

        internal IComponent RootComponent
        {
            get
            {
                return _rootComponent;
            }
        }

        internal string ViewFileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        internal string ViewName
        {
            get
            {
                return _viewName;
            }
            set
            {
                _viewName = value;
            }
        }

        internal HostControl HostControl
        {
            get
            {
                return m_HostControl;
            }
            set
            {
                m_HostControl = value;
            }
        }

        /// <summary>
        /// Before load this returns the stored value; once a root exists it reads from the root,
        /// and a value set earlier is ignored. The cast relies on Load creating a
        /// ScreenRootControl.
        /// </summary>
        public AccessCategory ViewAccessCategory
        {
            get
            {
                if (_rootComponent == null)
                    return (_viewAccessCategory);
                else
                    return ((ScreenRootControl)_rootComponent).ViewAccessCategory;
            }
            set
            {
                _viewAccessCategory = value;
            }
        }

        protected override void PerformLoad(IDesignerSerializationManager serializationManager)
        {
            Load();
            // Resetting after Load also reports false through the callback, so a freshly loaded
            // view is shown as unmodified.
            SaveNeeded = false;
            ArrayList errors = new ArrayList();
            // Completes the designer load with success and an empty error list.
            LoaderHost.EndLoad("baseClassName", true, errors);
        }

        protected override void PerformFlush(IDesignerSerializationManager serializationManager)
        {
            // Put back if the rebuild below fails, so the document is left as it was, not half built.
            string oldXml = _xmlDoc.OuterXml;
            try
            {
                // Re-read from the designer host so the flush writes whatever root the designer
                // currently holds.
                _rootComponent = LoaderHost.RootComponent;
                xmlnode node = null;

                // The whole document is cleared, so after a flush it holds exactly one Screen, for
                // this view.
                _xmlDoc.RemoveAll();
                xmlnode parentNode = _xmlDoc.SetNode("/UserScreens", "");
                node = _xmlDoc.CreateElement("Screen");
                parentNode = parentNode.AppendChild(node);

                // Root properties go directly under Screen, the same place ReadXMLDocument reads
                // them from with ReadPropertiesFromXML(root, node).
                WriteObjectPropertiesToXML(_rootComponent, _xmlDoc, parentNode);

                // Updating the user plugin registration is a side effect of every flush, done
                // before the objects are written.
                WriteUserPluginToFile();

                node = _xmlDoc.CreateElement("Objects");
                xmlnode objects = parentNode.AppendChild(node);

                // Each container component except the root becomes an Object under Objects, in
                // container order; the visual order is carried separately by the ZOrder attribute.
                foreach (IComponent component in _rootComponent.Site.Container.Components)
                {
                    if (component != _rootComponent)
                    {
                        WriteObjectToXML(component, _xmlDoc, objects);
                    }
                }
            }
            catch (Exception ex)
            {
                _xmlDoc.RemoveAll();
                // An empty previous document is left empty, because LoadXml rejects an empty
                // string.
                if (oldXml.Length > 0)
                    _xmlDoc.LoadXml(oldXml);
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "PerformFlush - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Registers a standalone screen under the view's file name, or removes its registration
        /// otherwise. Blank names fall back in turn: with PluginName "", Name "Paint1" and
        /// GroupName " ", both the plugin and group names become "Paint1".
        /// </summary>
        private void WriteUserPluginToFile()
        {
            if (_rootComponent is ScreenRootControl screen)
            {
                if (screen.StandAloneScreen)
                {
                    var name = string.IsNullOrWhiteSpace(screen.PluginName) ? screen.Name : screen.PluginName;
                    var groupName = string.IsNullOrWhiteSpace(screen.GroupName) ? name : screen.GroupName;
                    RobView.PluginAPI.RobView.API.UserPlugins.Add(_fileName, name, screen.PluginImage, groupName, screen.GroupImage);
                }
                else
                {
                    RobView.PluginAPI.RobView.API.UserPlugins.Remove(_fileName);
                }
            }
        }

        internal void DeleteView()
        {
            // Before load _rootComponent is null, so nothing is removed.
            if (_rootComponent is ScreenRootControl screen)
            {
                RobView.PluginAPI.RobView.API.UserPlugins.Remove(_fileName);
            }
        }

        private void Load()
        {
            // The root is created with the view name as its component name, which FindScreenNode
            // later matches against.
            _rootComponent = LoaderHost.CreateComponent(typeof(ScreenRootControl), _viewName);
            BasicHostLoader.ReadXMLDocument(_rootComponent, _view, m_lstPropertyAttributesFilter, this);
            // Handlers attach only after the read, so creating and filling components during load
            // does not mark the view as changed.
            IComponentChangeService cs = (IComponentChangeService)LoaderHost.GetService(typeof(IComponentChangeService));
            if (cs != null)
            {
                cs.ComponentChanged += new ComponentChangedEventHandler(cs_ComponentChanged);
                cs.ComponentAdded += new ComponentEventHandler(cs_ComponentAdded);
                cs.ComponentRemoved += new ComponentEventHandler(cs_ComponentRemoved);
                cs.ComponentRename += new ComponentRenameEventHandler(cs_ComponentRename);
            }
        }

        /// <summary>
        /// attempts to locate the ui screen data for the specified name.
        /// </summary>
        /// <param name="xmldoc">the xml document which holds the data</param>
        /// <param name="name">the view name to lookup</param>
        /// <returns>the node or null</returns>
        static xmlnode FindScreenNode(DRAVEVIO.Robotics.Paint.XML.XmlDocument xmldoc, string name)
        {
            try
            {
                // A Screen matches if any of its direct children has a Name attribute equal to the
                // name, ignoring case; for example, a root Property element with Name="MainScreen"
                // matches "mainscreen". The first matching Screen wins.
                var nl = xmldoc.SelectNodes("/UserScreens/Screen");
                foreach (xmlnode node in nl)
                {
                    foreach (xmlnode childNode in node.ChildNodes)
                    {
                        xmlnode nameAtt = childNode.Attributes["Name"];
                        if (nameAtt != null)
                        {
                            string viewName = nameAtt.Value;
                            if (viewName.ToLower() == name.ToLower())
                                return (node);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "FindScreenNode({0}) - ", name, ex.Message);
            }
            return (null);
        }

        /// <summary>
        /// Dispatches to ControlBase or ComponentBase and ignores other types; a failure is logged
        /// so one object cannot stop initialization of the rest.
        /// </summary>
        static void InitPlugin(object instance)
        {
            try
            {
                if (instance is ControlBase cb)
                    cb.InitPlugin();
                else if (instance is ComponentBase compBase)
                    compBase.InitPlugin();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "SetRobViewHost({0}) - ", instance.ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Read the simulator user screen data from the XML document
        /// </summary>
        /// <param name="rootComponent">the user screen</param>
        /// <param name="view">the user screen data</param>
        /// <param name="attributeFilter">the simulator PropertyAttributes</param>
        /// <param name="hostLoader">the instance performing the read or null</param>
        /// <returns>the collection of loaded screens, used by the simulator designer loader</returns>
        internal static ICollection ReadXMLDocument(IComponent rootComponent, View view, Attribute[] attributeFilter, BasicHostLoader hostLoader)
        {
            // Once the XML is read, the user plugin registry overrides the root's standalone and
            // plugin properties, so the registry, not the XML, decides them.
            ICollection collection = BasicHostLoader.ReadXMLDocument(rootComponent,
                                                                     view.ViewName,
                                                                     view.XmlDoc,
                                                                     attributeFilter,
                                                                     hostLoader);

            // update root screen with user plugin info
            UpdateRootWithUserPluginInfo(view, rootComponent);

            return collection;
        }

        /// <summary>
        /// Read the simulator user screen data from the XML document
        /// </summary>
        /// <param name="rootComponent">the user screen</param>
        /// <param name="viewName">the name of the screen</param>
        /// <param name="xmlDoc">the XML document containing the screen data</param>
        /// <param name="hostLoader">the instance performing the read or null</param>
        /// <param name="attributeFilter">the simulator PropertyAttributes</param>
        /// <returns>the collection of loaded screens, used by the simulator designer loader</returns>
        internal static ICollection ReadXMLDocument(IComponent rootComponent, string viewName, xmldoc xmlDoc, Attribute[] attributeFilter, BasicHostLoader hostLoader)
        {
            // Every created instance that gets inserted is collected here and returned to the
            // caller.
            ArrayList components = new ArrayList();
            _references.Clear();
            xmlnode node = null;

            try
            {
                node = BasicHostLoader.FindScreenNode(xmlDoc, viewName);
                if (node != null)
                {
                    // The root's properties are read before any child exists; any Reference
                    // entries on the root are queued like the children's and resolved later.
                    BasicHostLoader.ReadPropertiesFromXML(rootComponent, node, attributeFilter);

                    XmlNodeList nl = node.SelectNodes("Objects/Object");
                    // One slot per Object element; an element's ZOrder attribute picks its slot,
                    // so inserting slots in order rebuilds the Controls indexes that GetZOrder
                    // recorded.
                    var zorderedList = new object[nl.Count];
                    var additionalItems = new List<object>();
                    foreach (xmlnode childNode in nl)
                    {
                        object child = BasicHostLoader.ReadObjectFromXML(childNode, attributeFilter, hostLoader);
                        var zorderAttr = childNode.Attributes["ZOrder"];
                        if (zorderAttr != null && zorderAttr.Value != null)
                        {
                            // Example: three Objects with ZOrder 2, 0 and 5 give slots [second,
                            // empty, first], and ZOrder 5 is out of range so that object goes to
                            // additionalItems. A duplicate ZOrder overwrites the earlier object in
                            // its slot. A non-numeric value throws and ends the whole read through
                            // the outer catch.
                            var zorder = int.Parse(zorderAttr.Value);
                            if (zorder >= 0 && zorder < zorderedList.Length)
                                zorderedList[zorder] = child;
                            else
                                additionalItems.Add(child);
                        }
                        else
                            additionalItems.Add(child);
                    }

                    // Layout is suspended while the controls are added, so it runs once at
                    // ResumeLayout.
                    if (rootComponent is Control rootControl)
                        rootControl.SuspendLayout();

                    // Empty slots and failed creations are null and are skipped by
                    // InsertComponent; the objects that had no valid ZOrder follow after.
                    foreach (object child in zorderedList)
                        InsertComponent(rootComponent, hostLoader, components, child);

                    foreach (object child in additionalItems)
                        InsertComponent(rootComponent, hostLoader, components, child);

                    // References are resolved only now, after every object is inserted, so a
                    // target can appear anywhere in the file. The lookup searches the root's
                    // direct controls first, then its components.
                    foreach (ReferenceDescriptor refDesc in _references)
                    {
                        try
                        {
                            object objRef = BasicHostLoader.FindObject((ControlBase)rootComponent, refDesc.Value, hostLoader != null);
                            if (objRef != null)
                            {
                                refDesc.Property.SetValue(refDesc.Instance, objRef);
                            }
                            else
                            {
                                Logger.Internal.LogMessage(Severity.Error, "UserScreens",
                                    "Unable to set property named '{0}' for control named '{1}'. Unable to locate instance named '{2}'",
                                    refDesc.Property.Name, ((Control)refDesc.Instance).Name, refDesc.Value);
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    }

                    // Each direct child control is initialized and then told the load has
                    // finished, after its references have been set.
                    foreach (Control control in ((Control)rootComponent).Controls)
                    {
                        InitPlugin(control);
                        ControlBase controlBase = control as ControlBase;
                        controlBase?.UserScreenLoadFinished();
                    }

                    // The designer's site container is used when a loader exists and the root's
                    // ComponentsContainer otherwise, the same split used by InsertComponent and
                    // FindObject.
                    ComponentCollection components1 = (hostLoader != null) ?
                        ((ControlBase)rootComponent).Site.Container.Components :
                        ((ControlBase)rootComponent).ComponentsContainer.Components;
                    foreach (Component component in components1)
                    {
                        if (component is ComponentBase)
                        {
                            InitPlugin(component);
                        }
                    }

                    if (rootComponent is Control rootControl1)
                        rootControl1.ResumeLayout();

                    // The root itself is initialized only outside the designer.
                    if (hostLoader == null)
                        InitPlugin(rootComponent);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the read; components created up to that point are still
                // returned.
                Logger.Internal.LogException(e);
            }

            return (components);
        }

        static void UpdateRootWithUserPluginInfo(View view, IComponent rootComponent)
        {
            // Registrations are looked up by the view's FileName; without one, the values read
            // from the XML stay as they are.
            if (!(rootComponent is ScreenRootControl rootScreen))
                return;

            var plugin = RobView.PluginAPI.RobView.API.UserPlugins.GetByFilename(view.FileName);
            if (plugin != null)
            {
                rootScreen.StandAloneScreen = true;
                rootScreen.PluginName = plugin.Name;
                rootScreen.PluginImage = plugin.Image;
                rootScreen.GroupName = plugin.GroupName;
                rootScreen.GroupImage = plugin.GroupImage;
            }
        }

        /// <summary>
        /// Controls join the root's Controls collection, where their index becomes their z-order;
        /// other components go to the designer container or the root's ComponentsContainer.
        /// </summary>
        static void InsertComponent(IComponent rootComponent, BasicHostLoader hostLoader, ArrayList components, object instance)
        {
            if (instance != null)
            {
                components.Add(instance);
                if (instance is Control)
                {
                    ((Control)rootComponent).Controls.Add((Control)instance);
                }
                else
                {
                    if (hostLoader != null)
                        rootComponent.Site.Container.Add((IComponent)instance);
                    else
                        ((ControlBase)rootComponent).ComponentsContainer.Add((IComponent)instance);
                }
            }
        }

        /// <summary>
        /// create an object from XML and read its property values
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attributeFilter"></param>
        /// <param name="hostLoader"></param>
        static object ReadObjectFromXML(xmlnode node, Attribute[] attributeFilter, BasicHostLoader hostLoader)
        {
            object instance = null;
            try
            {
                // Type.GetType is tried first, then FindType's search by full name; a resolved
                // type that is not an IComponent is logged and rejected.
                xmlnode nType = node.Attributes["Type"];
                if (nType != null)
                {
                    Type T = Type.GetType(nType.Value);
                    if (T == null)
                        T = FindType(nType.Value);
                    if (T != null && !typeof(System.ComponentModel.IComponent).IsAssignableFrom(T))
                    {
                        Logger.Internal.LogMessage(Severity.Error, "UserScreens", "ReadObjectFromXML - Type '{0}' is not a component", T.FullName);
                        T = null;
                    }
                    if (T != null)
                    {
                        try
                        {
                            // With a loader, the designer creates and sites the component; without
                            // one, it is a plain instance.
                            if (hostLoader != null && typeof(System.ComponentModel.IComponent).IsAssignableFrom(T))
                                instance = hostLoader.LoaderHost.CreateComponent(T);
                            else
                                instance = Activator.CreateInstance(T);
                        }
                        catch (System.Exception e1)
                        {
                            Logger.Internal.LogMessage(Severity.Error, "UserScreens", "ReadObjectFromXML - Failed to create instance of type '{0}' - ex: {1}", T.FullName, e1.Message);
                        }
                        BasicHostLoader.ReadPropertiesFromXML(instance, node, attributeFilter);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            return (instance);
        }

        /// <summary>
        /// Cuts the assembly part at the first comma, for example "Ns.Gauge, Widgets, Version=…"
        /// becomes "Ns.Gauge". That name is matched against the public types of every loaded
        /// assembly, and the first match in GetAssemblies order wins.
        /// </summary>
        static Type FindType(string fullAssemblyName)
        {
            string search = fullAssemblyName.Substring(0, fullAssemblyName.IndexOf(","));
            var domain = AppDomain.CurrentDomain;
            foreach (var assembly in domain.GetAssemblies())
            {
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (type.FullName == search)
                        return Type.GetType(type.AssemblyQualifiedName);
                }
            }
            return null;
        }

        /// <summary>
        /// Elements are applied in this order: Property, then Reference (queued), then Binary. A
        /// Binary value for the same property therefore overrides the plain value.
        /// </summary>
        static void ReadPropertiesFromXML(object instance, xmlnode parentNode, Attribute[] attributeFilter)
        {
            try
            {
                PropertyDescriptorCollection propCollection = TypeDescriptor.GetProperties(instance);
                XmlNodeList properties = parentNode.SelectNodes("Property");
                foreach (xmlnode node in properties)
                {
                    ReadValueFromXML(instance, node, attributeFilter, propCollection);
                }

                properties = parentNode.SelectNodes("Reference");
                foreach (xmlnode node in properties)
                {
                    ReadReferenceFromXML(instance, node, attributeFilter, propCollection);
                }

                properties = parentNode.SelectNodes("Binary");
                foreach (xmlnode node in properties)
                {
                    ReadBinaryFromXML(instance, node, attributeFilter, propCollection);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "ReadPropertiesFromXML - Failed to read properties for instance '{0}' - ex: {1}", instance.ToString(), ex.Message);
            }
        }

        static TypeConverter GetConverter(PropertyDescriptor prop)
        {
            // A null converter is cached like any other.
            if (_converters.ContainsKey(prop.PropertyType))
                return (_converters[prop.PropertyType]);

            var converter = prop.Converter;
            _converters.Add(prop.PropertyType, converter);
            return (converter);
        }

        static void ReadValueFromXML(object instance, xmlnode node, Attribute[] attributeFilter, PropertyDescriptorCollection properties)
        {
            try
            {
                if (properties != null)
                {
                    // Only the element's first attribute is read: its name is the property name
                    // and its value the stored text. For example, <Property Text="Start"/> sets
                    // Text from "Start", matching WriteValueToXML's one attribute per element.
                    xmlnode nName = node.Attributes[0];
                    if (nName != null)
                    {
                        if (nName.Name == "Name" && _copyPasteInProgress)
                        {
                            // ignore name property when copy/paste (need unique names)
                            return;
                        }

                        PropertyDescriptor prop = properties[nName.Name];
                        if (prop != null)
                        {
                            string value = nName.Value;
                            // This allows us to re-hash an ID (e.g. Name) BEFORE it's used/added to the new container...
                            if (((IComponent)instance).Site != null && nName.Name == "Name")
                                ((IComponent)instance).Site.Name = value;

                            TypeConverter converter = GetConverter(prop);
                            // Invariant culture matches the invariant ConvertTo used on write, so
                            // a value such as "1.5" reads back the same under any machine locale.
                            prop.SetValue(instance, converter.ConvertFromInvariantString(value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens.ReadValueFromXML", "{0} - Exception: {1}\nInnerException: {2}", GetPropertyValue(instance, "Name"), ex.Message, ex.InnerException);
            }
        }

        static void ReadReferenceFromXML(object instance, xmlnode node, Attribute[] attributeFilter, PropertyDescriptorCollection properties)
        {
            try
            {
                if (properties != null)
                {
                    xmlnode nName = node.Attributes[0];
                    if (nName != null)
                    {
                        PropertyDescriptor prop = properties[nName.Name];
                        if (prop != null)
                        {
                            string value = nName.Value;
                            // Only recorded here; ReadXMLDocument assigns it after every object
                            // exists.
                            _references.Add(new ReferenceDescriptor(instance, prop, value)); // delayed resolution
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "ReadReferenceFromXML - Failed to read reference for instance '{0}' - ex: {1}", instance.ToString(), ex.Message);
            }
        }

        private static void ReadBinaryFromXML(object instance, xmlnode node, Attribute[] attributeFilter, PropertyDescriptorCollection properties)
        {
            try
            {
                if (properties != null)
                {
                    xmlnode nName = node.Attributes[0];
                    if (nName != null)
                    {
                        PropertyDescriptor prop = properties[nName.Name];
                        if (prop != null)
                        {
                            object value;
                            // The decoded bytes go to the converter when it handles byte[] in both
                            // directions; otherwise they are deserialized through a string-only
                            // binder and cast to string.
                            byte[] data = Convert.FromBase64String(nName.Value);
                            TypeConverter converter = GetConverter(prop);
                            if (IsConversionSupported(converter, typeof(byte[])))
                                value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, data);
                            else
                            {
                                BinaryFormatter bf = new BinaryFormatter();
                                bf.Binder = new StringOnlyBinder();
                                MemoryStream ms = new MemoryStream(data);
                                value = (string)bf.Deserialize(ms);
                            }
                            prop.SetValue(instance, value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "ReadBinaryFromXML - Failed to read binary for instance '{0}' - ex: {1}", instance.ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Matches the property name ignoring case; returns null when the property is missing or
        /// its value is not a string.
        /// </summary>
        static string GetPropertyValue(object component, string propertyName)
        {
            var properties = TypeDescriptor.GetProperties(component);
            var prop = properties.Find(propertyName, true);
            string value = null;
            if (prop != null)
                value = prop.GetValue(component) as string;

            return (value);
        }

        /// <summary>
        /// Searches only the direct children and components of parent, not nested controls. Design
        /// mode compares the Name as TypeDescriptor reports it; runtime compares Control.Name
        /// directly. Both comparisons ignore case.
        /// </summary>
        static object FindObject(ControlBase parent, string name, bool isDesignMode)
        {
            // don't use "control search" since it's done on load and will be wrong :-)
            foreach (Control control in parent.Controls)
            {
                if(isDesignMode)
                {
                    string currentName = GetPropertyValue(control, "Name");
                    if (currentName != null && currentName.Equals(name, StringComparison.OrdinalIgnoreCase)) 
                    {
                        return control;
                    }
                }
                else if(control.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return control;
                }
            }

            ComponentCollection components = isDesignMode ?
                parent.Site.Container.Components :
                parent.ComponentsContainer.Components;

            foreach (Component component in components)
            {
                string currentName = GetPropertyValue(component, "Name");
                if (currentName != null && currentName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return component;
                }
            }

            return (null);
        }

        /// <summary>
        /// The index in the root's Controls collection; non-controls, or any call before a root
        /// exists, give -1, which ReadXMLDocument places among the additional items.
        /// </summary>
        private int GetZOrder(object obj)
        {
            if (obj is Control control && _rootComponent != null)
                return ((Control)_rootComponent).Controls.IndexOf(control);
            return -1;
        }

        internal xmlnode WriteObjectToXML(object value, xmldoc xmldoc, xmlnode parentNode)
        {
            xmlnode node = null;

            try
            {
                if (value != null)
                {
                    node = xmldoc.CreateElement("Object");
                    parentNode.AppendChild(node);
                    // The assembly-qualified name is what Type.GetType, or FindType's fallback,
                    // reads back on load.
                    xmldoc.SetAttribute(node, "Type", value.GetType().AssemblyQualifiedName);
                    xmldoc.SetAttribute(node, "ZOrder", GetZOrder(value).ToString());
                    WriteObjectPropertiesToXML(value, xmldoc, node);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "WriteObjectToXML - Failed to write object to XML '{0}' - ex: {1}", value.ToString(), ex.Message);
                return null;
            }

            return (node);
        }

        /// <summary>
        /// For ControlBase and ComponentBase, only properties marked with one of the filter
        /// attributes are written; any other object writes all its properties.
        /// </summary>
        internal void WriteObjectPropertiesToXML(object value, xmldoc xmlDoc, xmlnode parentNode)
        {
            try
            {
                var propList = new List<PropertyDescriptorCollection>();

                if (value is ControlBase || value is ComponentBase)
                {
                    foreach (Attribute filteredAttribute in m_lstPropertyAttributesFilter)
                    {
                        propList.Add(TypeDescriptor.GetProperties(value, new Attribute[] { filteredAttribute }));
                    }
                }
                else
                    propList.Add(TypeDescriptor.GetProperties(value));

                foreach (var propCollection in propList)
                {
                    foreach (PropertyDescriptor prop in propCollection)
                    {
                        // Only writable properties whose value differs from the default are
                        // written, and null values are skipped, so on read these keep their
                        // defaults.
                        if (prop.ShouldSerializeValue(value) && (prop.IsReadOnly == false))
                        {
                            object propValue = prop.GetValue(value);
                            DesignerSerializationVisibilityAttribute serializeOption = (DesignerSerializationVisibilityAttribute)prop.Attributes[typeof(DesignerSerializationVisibilityAttribute)];

                            if (propValue != null)
                            {
                                // Visible writes one element; Content is only logged; Hidden falls
                                // to default and is not written.
                                switch (serializeOption.Visibility)
                                {
                                    case DesignerSerializationVisibility.Visible:
                                        WriteValueToXML(xmlDoc, parentNode, prop, propValue);
                                        break;
                                    case DesignerSerializationVisibility.Content:
                                        if (typeof(IList).IsAssignableFrom(prop.PropertyType))
                                            Logger.Internal.LogMessage(Severity.Error, "UserScreens",
                                                "Control named '{0}', property named: '{1}' - Collections not yet implemented for DesignerSerializationVisibility.Content",
                                                prop.ComponentType.Name, prop.Name);
                                        else
                                            Logger.Internal.LogMessage(Severity.Error, "UserScreens",
                                                "Control named '{0}', property named: '{1}' - DesignerSerializationVisibility.Content not yet implemented for XML",
                                                prop.ComponentType.Name, prop.Name);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "WriteObjectPropertiesToXML - Failed to read reference for instance '{0}' - ex: {1}", value.ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Tries forms in order: a string Property, a byte[] Binary, an InstanceDescriptor, a
        /// Reference to a component in this designer's container, a binary-serialized Binary, and
        /// finally a logged error. For example, a Color with ColorConverter becomes a Property such
        /// as Color="Red".
        /// </summary>
        private xmlnode WriteValueToXML(xmldoc xmlDoc, xmlnode parentNode, PropertyDescriptor prop, object data)
        {
            xmlnode node = null;

            try
            {
                TypeConverter converter = GetConverter(prop);
                if (converter == null)
                    converter = TypeDescriptor.GetConverter(data);
                // Both directions are required, so the read side can parse the same string back
                // with ConvertFromInvariantString.
                if (IsConversionSupported(converter, typeof(string)))
                {
                    string value = (string)converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, data, typeof(string));
                    node = xmlDoc.CreateElement("Property");
                    parentNode.AppendChild(node);
                    xmlDoc.SetAttribute(node, prop.Name, value);
                }
                else if (IsConversionSupported(converter, typeof(byte[])))
                {
                    byte[] value = (byte[])converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, data, typeof(byte[]));
                    node = xmlDoc.CreateElement("Binary");
                    parentNode.AppendChild(node);
                    string buffer = Convert.ToBase64String(value);
                    xmlDoc.SetAttribute(node, prop.Name, buffer);
                }
                else if (IsConversionSupported(converter, typeof(InstanceDescriptor)))
                {
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                    InstanceDescriptor instanceDescriptor = (InstanceDescriptor)converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, data, typeof(InstanceDescriptor));
                }
                else if (data is IComponent && ((IComponent)data).Site != null && ((IComponent)data).Site.Container == LoaderHost.Container)
                {
                    // save reference (instead of serializing)
                    node = xmlDoc.CreateElement("Reference");
                    // Stores the target's site name; on load FindObject looks it up by that name,
                    // ignoring case.
                    xmlDoc.SetAttribute(node, prop.Name, ((IComponent)data).Site.Name);
                    parentNode.AppendChild(node);
                }
                else if (data.GetType().IsSerializable)
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream();
                    bf.Serialize(ms, data);
                    byte[] value = ms.ToArray();
                    node = xmlDoc.CreateElement("Binary");
                    parentNode.AppendChild(node);
                    string buffer = Convert.ToBase64String(value);
                    xmlDoc.SetAttribute(node, prop.Name, buffer);
                }
                else
                {
                    Logger.Internal.LogMessage(Severity.Error, "UserScreens", "Control named '{0}' is missing a TypeConverter for the property named: '{1}'",
                        prop.ComponentType.Name, prop.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "WriteValueToXML - Prop={0}, Data={1} - {2}", prop.Name, data.ToString(), ex.Message);
                return (null);
            }

            return (node);
        }

        private static bool IsConversionSupported(TypeConverter converter, Type type)
        {
            // True only when the converter can both produce and parse the given type, which keeps
            // each written form readable on load.
            return converter.CanConvertFrom(type) && converter.CanConvertTo(type);
        }

        private void cs_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            SaveNeeded = true;
        }

        private void cs_ComponentAdded(object sender, ComponentEventArgs e)
        {
            SaveNeeded = true;
            // Components added in the designer are initialized immediately, as ReadXMLDocument
            // does for loaded ones.
            InitPlugin(e.Component);
        }

        private void cs_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            SaveNeeded = true;
        }

        private void cs_ComponentRename(object sender, ComponentRenameEventArgs e)
        {
            SaveNeeded = true;
            // Renaming the root also renames the hosting tab page when HostControl sits on a
            // UserScreenTabPage; other renames only mark the view as changed.
            if (e.Component == RootComponent)
            {
                try
                {
                    if (this.HostControl != null)
                    {
                        if (this.HostControl.Parent is UserScreenTabPage tabPageParent)
                            tabPageParent.Text = e.NewName;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogMessage(Severity.Error, "UserScreens", "cs_ComponentRename - ", ex.Message);
                }
            }
        }

        internal void Save()
        {
            // Flush rebuilds _xmlDoc through PerformFlush, and the document is then written to
            // _fileName. A write error is logged and passed on to the caller, as View.Save passes
            // it on to Project.Save; SaveNeeded is left unchanged here.
            Flush();

            try
            {
                _xmlDoc.Save(_fileName);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "Save() - '{0}'", ex.Message);
                throw;
            }
        }
    }
}
