/*
 * Holds the text, tooltip and image declared by a PluginIcon attribute for one plugin type, all
 * read once in the constructor and changeable later through the setters.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginManagement
{
    internal class PluginIconInfo
    {
        public PluginIconInfo(PluginIcon pluginIconAtt, Type appType)
        {
            m_iconText = pluginIconAtt.IconText;
            m_toolTipText = pluginIconAtt.ToolTipText;

            // The image is loaded by IconName from resources embedded with appType through the
            // main RobView GUI, so MainForm.theRobView must already be set when this runs.
            m_iconImage = MainForm.theRobView.GUI.LoadEmbeddedImage(pluginIconAtt.IconName, appType);
        }
        string m_toolTipText;
        string m_iconText;
        Image m_iconImage;
        public Image IconImage
        {
            get { return m_iconImage; }
            set { m_iconImage = value; }
        }

        public string IconText
        {
            get { return m_iconText; }
            set { m_iconText = value; }
        }

        public string ToolTipText
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; }
        }

    }
}
