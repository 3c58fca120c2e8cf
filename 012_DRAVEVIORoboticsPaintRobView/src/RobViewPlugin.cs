using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;

using DRAVEVIO.Robotics.Paint.RobView.PluginManagement;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// RobViewPlugin
    /// </summary>
    public class RobViewPlugin : RobViewPluginBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RobViewPlugin" /> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <exception cref="System.Exception">RobViewPlugin constructor failed to get plugin attributes</exception>
        public RobViewPlugin(Type type)
            : base()
        {
            this._type = type;
            // The module path of the plugin type, which Version reads the file version from.
            this._path = type.Module.FullyQualifiedName;

            object[] attributes = type.GetCustomAttributes(typeof(PluginInfo), true);

            if (attributes == null)
                throw new Exception("RobViewPlugin constructor failed to get plugin attributes");

            // Only the first PluginInfo attribute is used, and captions start out equal to the
            // names.
            _appCaption = _pluginName = ((PluginInfo)attributes[0]).AppName;
            _groupCaption = _groupName = ((PluginInfo)attributes[0]).GroupName;
            _vendor = ((PluginInfo)attributes[0]).Vendor;

            // True only when both AppName and GroupName are set.
            this._hasApp = _appCaption != null && _groupCaption != null;

            _createOnLoad = ((PluginInfo)attributes[0]).CreateOnLoad;
            
            _creationData = ((PluginInfo)attributes[0]).CreationData;

            string image = ((PluginInfo)attributes[0]).PluginImage;
            // Images are embedded resources of the plugin's own assembly, looked up through
            // AppType.
            this._image = MainForm.theRobView.GUI.LoadEmbeddedImage(image, this.AppType);

            string groupImage = ((PluginInfo)attributes[0]).GroupImage;
            if (groupImage != null)
            {
                this._groupImage = MainForm.theRobView.GUI.LoadEmbeddedImage(groupImage, this.AppType);
            }
            else
            {
                this._groupImage = null;
            }

            // load plugin icons
            object[] PluginIconAttributes = type.GetCustomAttributes(typeof(PluginIcon), true);

            // Icons are attached only when exactly one attribute of that kind is present.
            if (PluginIconAttributes != null && PluginIconAttributes.Length == 1)
            {
                PluginIcon PluginIconAttribute = PluginIconAttributes[0] as PluginIcon;

                if (PluginIconAttribute != null)
                {
                    this.SetPluginIcon(new PluginIconInfo(PluginIconAttribute, this.AppType));
                }
            }

            object[] PluginStatusIconAttributes = type.GetCustomAttributes(typeof(PluginStatusIcon), true);

            if (PluginStatusIconAttributes != null && PluginStatusIconAttributes.Length == 1)
            {
                PluginStatusIcon PluginStatusIconAttribute = PluginStatusIconAttributes[0] as PluginStatusIcon;

                if (PluginStatusIconAttribute != null)
                {
                    this.SetPluginStatusIcon(new PluginStatusIconInfo(PluginStatusIconAttribute, this.AppType));
                }
            }

            Logger.Internal.LogDebugMessage("RobviewPlugin", "Constructor finished on " + this.Name);

            // Repeated here because the base constructor ran before the name was known.
            UpdateExcludedInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobViewPlugin" /> class.
        /// </summary>
        /// <param name="internalPlugin">The internal plugin.</param>
        public RobViewPlugin(PluginBase internalPlugin)
            : this(internalPlugin.GetType())
        {
            // The instance is preset, so Create skips Activator.CreateInstance and reuses it.
            this.PluginBase = internalPlugin;
            this._isInternal = true;
        }
    }

    /// <summary>
    /// RobViewUserPlugin
    /// </summary>
    public class RobViewUserPlugin : RobViewPluginBase, IUserPlugin
    {
        /// <summary>
        /// The file
        /// </summary>
        private string _file;
        /// <summary>
        /// The uas product
        /// </summary>
        private UAS.Product _uasProduct;

        /// <summary>
        /// Initializes a new instance of the <see cref="RobViewUserPlugin" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="pluginImage">The plugin image.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupImage">The group image.</param>
        /// <param name="file">The file.</param>
        public RobViewUserPlugin(string name, Image pluginImage, string groupName, Image groupImage, string file)
            : base()
        {
            this._pluginName = name;
            this._image = pluginImage;
            this._groupImage = groupImage;
            this._groupName = groupName;
            this._file = file;
            // Every user plugin runs the same form type. Which screen it shows comes from _file,
            // which is passed on in AfterInit.
            this._type = typeof(Plugin.UserScreens.UserScreenRunForm);
            SetNames();
        }

        /// <summary>
        /// Gets the uas product.
        /// </summary>
        /// <value>
        /// The uas product.
        /// </value>
        public UAS.Product UasProduct 
        { 
            get 
            {
                return this._uasProduct; 
            }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName 
        {
            get 
            {
                return this._file; 
            }
            set
            {
                this._file = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName
        {
            get
            {
                return this._groupName;
            }
            set
            {
                this._groupName = value;
            }
        }

        /// <summary>
        /// Sets the names.
        /// </summary>
        private void SetNames()
        {
            // Captions follow the names. The fields are written directly rather than through the
            // AppCaption setter, so an open tab page keeps its current text.
            _appCaption = _pluginName;
            _groupCaption = _groupName;
        }
        /// <summary>
        /// Gets the run form.
        /// </summary>
        /// <value>
        /// The run form.
        /// </value>
        private Plugin.UserScreens.UserScreenRunForm RunForm
        {
            get
            {
                return this.PluginBase as Plugin.UserScreens.UserScreenRunForm;
            }
        }

        /// <summary>
        /// Afters the initialize.
        /// </summary>
        protected override void AfterInit()
        {
            // Runs after every Create, so the form gets the file again even when the instance is
            // reused.
            this.RunForm.SetFile(this._file);
        }

        /// <summary>
        /// Updates the specified plugin name.
        /// </summary>
        /// <param name="pluginName">Name of the plugin.</param>
        /// <param name="pluginImage">The plugin image.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupImage">The group image.</param>
        internal void Update(string pluginName, Image pluginImage, string groupName, Image groupImage)
        {
            // The file name is left unchanged; Add matches on it to find this plugin.
            this._pluginName = pluginName;
            this._image = pluginImage;
            this._groupName = groupName;
            this._groupImage = groupImage;

            this.SetNames();
        }

        /// <summary>
        /// Sets the uas product.
        /// </summary>
        /// <param name="uasProduct">The uas product.</param>
        internal void SetUasProduct(UAS.Product uasProduct)
        {
            this._uasProduct = uasProduct;
        }

        /// <summary>
        /// Removes the uas product.
        /// </summary>
        internal void ClearUasProduct()
        {
            this._uasProduct = null;
        }
    }

    /// <summary>
    /// UserPlugins
    /// </summary>
    public class UserPlugins : IUserPlugins
    {
        /// <summary>
        /// The file name
        /// </summary>
        private const string FILE_NAME = "UserPlugins.xml";
        /// <summary>
        /// The main form
        /// </summary>
        private MainForm _mainForm;
        /// <summary>
        /// The user plugins
        /// </summary>
        private List<RobViewUserPlugin> _userPlugins = new List<RobViewUserPlugin>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPlugins" /> class.
        /// </summary>
        /// <param name="mainForm">The main form.</param>
        public UserPlugins(MainForm mainForm)
        {
            this._mainForm = mainForm;
            // Loads the saved plugins at construction. AddInternal registers each one but does not
            // add it to the main form, as Add does.
            this.FindUserPlugins();
        }

        /// <summary>
        /// Finds the user plugins.
        /// </summary>
        private void FindUserPlugins()
        {
            string fileName = GetFullFileName();
            // No file means no user plugins.
            if(System.IO.File.Exists(fileName))
            {
                System.Xml.Linq.XDocument xdoc;
                // The stream is closed before the entries are processed.
                using (System.IO.FileStream stream = System.IO.File.OpenRead(fileName))
                {
                    xdoc = System.Xml.Linq.XDocument.Load(stream);
                }
                // Each entry loads in its own try block. A missing PluginName, GroupName or File
                // attribute throws on .Value, is logged, and only that entry is skipped. Errors
                // while loading the document itself are not caught here.
                foreach(System.Xml.Linq.XElement xplugin in xdoc.Descendants("Plugin"))
                {
                    try
                    {
                        Image pluginImage = null;
                        Image groupImage = null;

                        string pluginName = xplugin.Attribute("PluginName").Value;
                        string groupName = xplugin.Attribute("GroupName").Value;
                        string file = xplugin.Attribute("File").Value;

                        System.Xml.Linq.XElement ximage = xplugin.Descendants("Image").FirstOrDefault();
                        System.Xml.Linq.XElement xgroupImage = xplugin.Descendants("GroupImage").FirstOrDefault();

                        // Images are optional. An empty element, which GetImageData writes for a
                        // null image, gives a null image.
                        if (ximage != null && !string.IsNullOrWhiteSpace(ximage.Value))
                        {
                            pluginImage = ImageFromData(ximage.Value);
                        }

                        if (xgroupImage != null && !string.IsNullOrWhiteSpace(xgroupImage.Value))
                        {
                            groupImage = ImageFromData(xgroupImage.Value);
                        }

                        this.AddInternal(file, pluginName, pluginImage, groupName, groupImage);
                    }
                    catch(Exception e)
                    {
                        Logger.Internal.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Images from data.
        /// </summary>
        /// <param name="base64Image">The base64_image.</param>
        /// <returns></returns>
        private Image ImageFromData(string base64Image)
        {
            // Invalid base64 throws FormatException; FindUserPlugins catches it and skips that
            // entry.
            byte[] bytes = Convert.FromBase64String(base64Image);
            using (var ms = new System.IO.MemoryStream(bytes))
            {
                using (var img = Image.FromStream(ms))
                {
                    // Image.FromStream needs its stream for the image's whole lifetime. Copying
                    // into a new Bitmap lets both the stream and the source image be disposed
                    // here.
                    return new Bitmap(img);
                }
            }
        }

        /// <summary>
        /// Gets the full name of the file.
        /// </summary>
        /// <returns></returns>
        private static string GetFullFileName()
        {
            // The file lives next to the executable, both for reading and for writing.
            string path = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            string fileName = System.IO.Path.Combine(path, UserPlugins.FILE_NAME);
            return fileName;
        }

        /// <summary>
        /// Add a user plugin. The filename of the user plugin should be set to plugin image and plugin name.
        /// A group image can also be added to be illustrated underneath the application image in the application view.
        /// </summary>
        /// <param name="fileName">The filename of the user plugin</param>
        /// <param name="pluginName">The name of the plugin that will be shown to the user</param>
        /// <param name="pluginImage">The image of the plugin that will be shown to the user</param>
        /// <param name="groupName">The group name to the plugin</param>
        /// <param name="groupImage">The image of the group that will be shown to the user</param>
        /// <returns></returns>
        public IUserPlugin Add(string fileName, string pluginName, Image pluginImage, string groupName, Image groupImage)
        {
            try
            {
                // File names match case-insensitively, so "A.xml" and "a.xml" update the same
                // entry.
                RobViewUserPlugin foundPlugin = this._userPlugins.Where(x => x.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if(foundPlugin != null)
                {
                    // The old access-control product is removed before Update so that the new one
                    // is registered under the updated name.
                    if(foundPlugin.UasProduct != null)
                    {
                        MainForm.theRobView.UASBase.RemoveProduct(foundPlugin.UasProduct);
                        foundPlugin.ClearUasProduct();
                    }

                    foundPlugin.Update(pluginName, pluginImage, groupName, groupImage);

                    // The existing plugin is not added to the main form again; only its names,
                    // images and access-control product change.
                    UAS.Product uasProduct = MainForm.theRobView.UASBase.AddProduct(foundPlugin.Name, "");
                    if (uasProduct != null)
                        uasProduct.AddFunction("ShowPlugin", "The plugin will be available for the user", PluginAPI.UAS.FunctionType.Show);

                    foundPlugin.SetUasProduct(uasProduct);
                }
                else
                {
                    RobViewUserPlugin plugin = AddInternal(fileName, pluginName, pluginImage, groupName, groupImage);

                    // AddInternal returns null without a premium license. Such a plugin is not
                    // added to the main form and Add returns null, but it is still written to the
                    // file below.
                    if(plugin != null)
                    {
                        this._mainForm.AddPlugin(plugin);
                    }

                    foundPlugin = plugin;
                }

                // Both branches save the whole list and rebuild the start menu. Any exception is
                // logged and null is returned.
                this.SaveToFile();
                this.UpdateStartMenu();

                return foundPlugin;
            }
            catch(Exception e)
            {
                Logger.Internal.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the by filename.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public IUserPlugin GetByFilename(string fileName)
        {
            // Case-insensitive and returns the first match, or null when there is none.
            return this._userPlugins.Where(x => x.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Remove a user plugin based on the filename
        /// </summary>
        /// <param name="fileName">The filename of the user plugin to remove</param>
        public void Remove(string fileName)
        {
            
            IUserPlugin plugin = this.GetByFilename(fileName);

            RobViewUserPlugin foundPlugin = plugin as RobViewUserPlugin;

            if(foundPlugin != null)
            {
                // Removed from the list before saving so the file no longer holds the entry.
                // Unknown file names are ignored.
                lock(this._userPlugins)
                {
                    this._userPlugins.Remove(foundPlugin);
                }
                this.SaveToFile();
                MainForm.theRobView.Plugins.Remove(foundPlugin);
                this._mainForm.RemovePlugin(foundPlugin);

                this.UpdateStartMenu();
            }
        }

        /// <summary>
        /// Updates the start menu.
        /// </summary>
        private void UpdateStartMenu()
        {
            // Called after every change so the start menu reflects added, renamed or removed
            // plugins.
            this._mainForm._startMenu.OrganizeMenuItems();
        }

        /// <summary>
        /// Adds the internal.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="pluginName">Name of the plugin.</param>
        /// <param name="pluginImage">The plugin image.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupImage">The group image.</param>
        /// <returns></returns>
        private RobViewUserPlugin AddInternal(string fileName, string pluginName, Image pluginImage, string groupName, Image groupImage)
        {
            RobViewUserPlugin plugin = new RobViewUserPlugin(pluginName, pluginImage, groupName, groupImage, fileName);
            lock(this._userPlugins)
            {
                this._userPlugins.Add(plugin);
            }

            // The plugin is already in the list at this point, so SaveToFile keeps it. Without a
            // premium license it gets no registration in the plugin list or access control, and
            // null is returned.
            if (!PluginAPI.RobView.API.License.CheckForPremiumLicense(false))
            {
                // not allowed to add use self made plugins in basic license
                return null;
            }

            MainForm.theRobView.Plugins.Add(plugin);
            UAS.Product uasProduct = MainForm.theRobView.UASBase.AddProduct(plugin.Name, "");
            if (uasProduct != null)
                uasProduct.AddFunction("ShowPlugin", "The plugin will be available for the user", PluginAPI.UAS.FunctionType.Show);

            plugin.SetUasProduct(uasProduct);

            return plugin;
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        private void SaveToFile()
        {
            // Rewrites the whole file from the in-memory list on every call, so only entries in
            // the list remain in the file.
            System.Xml.Linq.XDocument xdoc = new System.Xml.Linq.XDocument();

            System.Xml.Linq.XElement xplugins = new System.Xml.Linq.XElement("Plugins");

            // Held while serializing, so additions and removals under the same lock wait until the
            // loop finishes.
            lock (this._userPlugins)
            {
                foreach(RobViewUserPlugin userPlugin in this._userPlugins)
                {

                    string image = GetImageData(userPlugin.Image);
                    string groupImage = GetImageData(userPlugin.GroupImage);

                    System.Xml.Linq.XElement xplugin = new System.Xml.Linq.XElement("Plugin", new object[] {
                        new System.Xml.Linq.XAttribute("PluginName", userPlugin.Name),
                        new System.Xml.Linq.XAttribute("GroupName", userPlugin.GroupName),
                        new System.Xml.Linq.XAttribute("File", userPlugin.FileName),
                        new System.Xml.Linq.XElement("Image", image),
                        new System.Xml.Linq.XElement("GroupImage", groupImage)
                    });

                    xplugins.Add(xplugin);
                }
            }

            xdoc.Add(xplugins);
            xdoc.Save(GetFullFileName(), System.Xml.Linq.SaveOptions.None);
        }

        /// <summary>
        /// Gets the image data.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        private string GetImageData(Image image)
        {
            // A null image is written as an empty element, which FindUserPlugins reads back as no
            // image.
            if(image == null)
            {
                return "";
            }

            using (var ms = new System.IO.MemoryStream())
            {
                // Stored as base64 PNG, whatever the original format.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }

    }

}
