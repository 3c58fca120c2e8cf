/*
 * Holds the text, tooltip, image and Index declared by a PluginStatusIcon attribute for one plugin
 * type, copied once in the constructor. Unlike PluginIconInfo, the image here is a WPF BitmapImage
 * rather than a System.Drawing image.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using System.Windows.Media.Imaging;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginManagement
{
    internal class PluginStatusIconInfo
    {
        public PluginStatusIconInfo(PluginStatusIcon pluginStatusIconAttributes, Type appType)
        {
            _iconText = pluginStatusIconAttributes.IconText;
            _toolTipText = pluginStatusIconAttributes.ToolTipText;
            _index = pluginStatusIconAttributes.Index;

            // Loaded by IconName from resources embedded with appType through the main RobView
            // GUI.
            _iconImage = MainForm.theRobView.GUI.LoadEmbeddedBitmapImage(pluginStatusIconAttributes.IconName, appType);
        }

        string _toolTipText;
        string _iconText;
        BitmapImage _iconImage;
        /// <summary>
        /// Index is taken from the attribute as is; nothing here checks its range or whether it is
        /// unique.
        /// </summary>
        int _index;

        public BitmapImage IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; }
        }

        public string IconText
        {
            get { return _iconText; }
            set { _iconText = value; }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }


    }
}
