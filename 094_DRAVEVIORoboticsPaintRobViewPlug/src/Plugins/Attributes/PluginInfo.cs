using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes
{
    /// <summary>
    /// Marks a class as a RobView plug-in: its name, menu group, the embedded images of its menu
    /// entry and group, its vendor and how the host creates it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginInfo : Attribute
    {
        private Vendors _vendor;

        public PluginInfo()
        {
            CreationData = CreationData.Default;
        }

        public PluginInfo(string name, string group, string menuIcon)
            : this(name, group, menuIcon, null)
        {
        }

        public PluginInfo(string name, string group, string menuIcon, string groupIcon)
            : this(name, group, menuIcon, groupIcon, Vendors.None)
        {
        }

        public PluginInfo(string name, string group, string menuIcon, string groupIcon, Vendors vendor)
            : this(name, group, menuIcon, groupIcon, vendor, CreationData.Default)
        {
        }

        public PluginInfo(string name, string group, string menuIcon, string groupIcon, Vendors vendor, CreationData creationData)
        {
            Name = name;
            Category = group;
            MenuIconResource = menuIcon;
            GroupIconResource = groupIcon;
            _vendor = vendor;
            CreationData = creationData;
        }

        /// <summary>The plug-in name (also settable as a named argument).</summary>
        public string Name { get; set; }

        /// <summary>The menu group of the plug-in.</summary>
        public string Category { get; set; }

        /// <summary>The embedded image of the menu entry.</summary>
        public string MenuIconResource { get; set; }

        /// <summary>The embedded image of the menu group.</summary>
        public string GroupIconResource { get; set; }

        public CreationData CreationData { get; set; }

        public string AppName
        {
            get { return Name; }
        }

        public string GroupName
        {
            get { return Category; }
        }

        public string PluginImage
        {
            get { return MenuIconResource; }
        }

        public string GroupImage
        {
            get { return GroupIconResource; }
        }

        public string Vendor
        {
            get { return _vendor.ToString(); }
        }

        public bool CreateOnLoad
        {
            get { return (CreationData & CreationData.CreateOnLoad) != 0; }
        }
    }

    /// <summary>
    /// The icon a plug-in shows in the host's icon bar.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginIcon : Attribute
    {
        public PluginIcon(string iconText, string toolTipText, string iconName)
        {
            IconText = iconText;
            ToolTipText = toolTipText;
            IconName = iconName;
        }

        public string IconText { get; set; }

        public string ToolTipText { get; set; }

        public string IconName { get; set; }
    }
}
