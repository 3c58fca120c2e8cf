/*
 * Gives access to the /Element/Configuration section of an element's Element.xml, reading and
 * writing through the owning Configuration's current document.
 */
using System;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class UserConfig
	{
		private Configuration m_Configuration;
		private XmlNode m_XmlNode = null;

		public XmlNode Node
		{
			get
			{
				// Looks the node up once and, if it is absent, asks SetNode to create it. The
				// result is then cached; with no document the getter returns null.
				if ((m_XmlNode == null) && (m_Configuration.m_XmlDoc != null))
				{
					m_XmlNode = m_Configuration.m_XmlDoc.SelectSingleNode("/Element/Configuration");
					if (m_XmlNode == null)
					{
						m_XmlNode = m_Configuration.m_XmlDoc.SetNode("/Element/Configuration", "");
					}
				}
				return m_XmlNode;
			}
			set
			{
				m_XmlNode = value;
			}
		}

		internal UserConfig(Configuration configuration)
		{
			m_Configuration = configuration;

		}

		public void SetAttribute(string strAttribute, string strValue)
		{
			if (m_Configuration.m_XmlDoc != null)
			{
				m_Configuration.m_XmlDoc.SetAttribute(this.Node, strAttribute, strValue);
			}
		}

		public XmlNode SetNode(string strPath, string strValue)
		{
			if (m_Configuration.m_XmlDoc != null)
			{
				// Relative paths are placed under the section, e.g. "/Colors" becomes
				// "/Element/Configuration/Colors".
				if (!strPath.StartsWith("/Element/Configuration"))
					strPath = "/Element/Configuration" + strPath;
				return m_Configuration.m_XmlDoc.SetNode(strPath, strValue);
			}
			else
				return null;

		}
	}
}
