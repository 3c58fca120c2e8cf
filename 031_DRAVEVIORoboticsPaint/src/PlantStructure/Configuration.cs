using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	/// <summary>
	/// Wraps one element's Element.xml. The document is null for a new element until CreateXML
	/// runs.
	/// </summary>
	public class Configuration
	{
		internal const string CONFIGFILE = "Element.xml";

		private ElementInfo m_ElementInfo;
		internal XML.XmlDocument m_XmlDoc = null;

		private string m_strConfigurationFilePath = null;

		private UserConfig m_UserConfig = null;

		/// <summary>
		/// Represents a class that encapsulates all the Configuration information
		/// of a given plant structure element.
		/// </summary>
		internal Configuration(ElementInfo elementInfo, XML.XmlDocument xmlDoc)
		{
			m_ElementInfo = elementInfo;
			m_XmlDoc = xmlDoc;
			m_UserConfig = new UserConfig(this);
		}


		/// <summary>
		/// Cached on first read, so later changes to the element's Path do not move the file.
		/// </summary>
		private string ConfigurationFilePath
		{
			get
			{
				if (m_strConfigurationFilePath == null)
				{
					m_strConfigurationFilePath = m_ElementInfo.Path + "\\" + CONFIGFILE;
				}
				return m_strConfigurationFilePath;
			}
			set
			{
				m_strConfigurationFilePath = value;
			}
		}

		// creates the XML configuration file
		internal void CreateXML()
		{
			string Path = this.m_ElementInfo.Path;

			//if directory doesn't exist, create it
			if (!Directory.Exists(Path))
			{
				Directory.CreateDirectory(Path);
			}

			//if file doesn't exist
			if (!File.Exists(this.ConfigurationFilePath))
			{
				try
				{
					//the file is the base node + attributes
					this.m_XmlDoc = new XML.XmlDocument();
					XmlNode root = this.m_XmlDoc.SetNode("/Element", "");
					this.m_XmlDoc.SetAttribute(root, "Type", this.m_ElementInfo.TypeName);
					this.m_XmlDoc.SetAttribute(root, "Name", this.m_ElementInfo.Name);
					this.m_XmlDoc.SetAttribute(root, "Id", this.m_ElementInfo.ID);
					Save();
				}
				catch (Exception ex)
				{
					RobView.PluginAPI.Logger.Internal.LogException(ex);
				}
			}

			else
			{
				try
				{
					this.m_XmlDoc = new XML.XmlDocument();
					// Nothing external is fetched while the file loads.
					this.m_XmlDoc.XmlResolver = null;
					this.m_XmlDoc.Load(ConfigurationFilePath);
				}
				catch (Exception ex)
				{
					// On failure m_XmlDoc stays an empty document, and "/Element" lookups then
					// return null.
					RobView.PluginAPI.Logger.Internal.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Requires /Element with Name and Id attributes; a missing one throws. Adds the element to
		/// the given parent and returns it.
		/// </summary>
		internal ElementInfo ProcessXML(ElementInfo parent)
		{
			XmlNode node = this.m_XmlDoc.SelectSingleNode("/Element");
			string name = node.Attributes["Name"].Value;
			string id = node.Attributes["Id"].Value;

			this.m_ElementInfo.SetNameAtLoad(name);
			this.m_ElementInfo.ID = id;

			// add this element to parent
			parent.AddElement(this.m_ElementInfo);

			// return element
			return this.m_ElementInfo;

		}


		/// <summary>
		/// saves the configuration file
		/// </summary>
		public void Save()
		{
			// Unescapes the path before writing, e.g. "C:\My%20Plant\Element.xml" becomes "C:\My
			// Plant\Element.xml".
			this.m_XmlDoc.Save(Uri.UnescapeDataString(ConfigurationFilePath));
		}

		public UserConfig UserConfig
		{
			get
			{
				return this.m_UserConfig;
			}
		}

		/// <summary>
		/// sets a particular value on the element node
		/// </summary>
		/// <param name="strAttribute">the attribute to set</param>
		/// <param name="strValue">the corresponding value</param>
		public void SetAttribute(string strAttribute, string strValue)
		{
			// With no document loaded this does nothing and reports nothing.
			if (this.m_XmlDoc != null)
			{
				XmlNode node = this.m_XmlDoc.SelectSingleNode("/Element");
				this.SetAttribute(node, strAttribute, strValue);
			}
		}

		public void SetAttribute(XmlNode node, string strAttribute, string strValue)
		{
			m_XmlDoc.SetAttribute(node, strAttribute, strValue);
		}

		public XmlNode SetNode(string strPath, string strValue)
		{
			return m_XmlDoc.SetNode(strPath, strValue);
		}
	}
}
