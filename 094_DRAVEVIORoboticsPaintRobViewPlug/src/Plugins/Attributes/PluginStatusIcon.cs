/*
 * Attribute, allowed once per class, that carries the text, tooltip text, icon name and index for
 * a plugin's status icon. Every value is set in the constructor and can be changed afterwards
 * through its property.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes
{
    /// <summary>
    /// AllowMultiple = false makes a second use on the same class a compile error.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginStatusIcon : Attribute
    {
        private string _toolTipText;
        private string _iconText;
        private string _iconName;
        private int _index;

        /// <summary>
        /// Argument order is text, tooltip, icon name, index, which differs from the order the
        /// fields are assigned in.
        /// </summary>
        public PluginStatusIcon(string iconText, string toolTipText, string iconName, int index)
        {
            _iconName = iconName;
            _iconText = iconText;
            _toolTipText = toolTipText;
            _index = index;
        }

        public string IconName
        {
            get
            {
                return _iconName;
            }
            set
            {
                _iconName = value;
            }
        }

        public string IconText
        {
            get
            {
                return _iconText;
            }
            set
            {
                _iconText = value;
            }
        }

        public string ToolTipText
        {
            get
            {
                return _toolTipText;
            }
            set
            {
                _toolTipText = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }
}
