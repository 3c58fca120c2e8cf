/*
 * Adds path-based helpers to the framework XML document. SetNode walks or builds an element path
 * such as "a/b[1]" from the document root and sets its text. GetNode reads a node's value by
 * XPath, and SetAttribute updates or adds an attribute on a node, for example one that SetNode
 * returned.
 */
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.XML
{
	/// <summary>
	/// Summary description for XmlDocument.
	/// </summary>
	public class XmlDocument : System.Xml.XmlDocument
	{

		public XmlDocument()
		{
		}

        public XmlNode SetNode(string strPath, string strValue)
        {
			int iIndex;
            int iStart;
            int iEnd;

            System.Xml.XmlNode xmlNode;
            System.Xml.XmlNode xmlNode2 = null;

            // Empty segments from leading, trailing or doubled slashes are skipped, so "/a//b"
            // walks a and then b, starting at the document itself.
            string[] aNode = strPath.Split(new char[] {'/'});
            xmlNode = this;

            foreach (string node in aNode)
            {
                if (node.Length > 0)
                {
                    iIndex = 0;
                    iStart = node.IndexOf('[');
                    iEnd = node.IndexOf(']');
                    string strNode;
                    // A segment "name[n]" selects the zero-based n-th sibling of that name; a
                    // non-numeric n makes Int32.Parse throw FormatException.
                    if (iStart != -1 && iEnd > iStart)
                    {
                        iIndex = node.IndexOf(']');
                        iIndex = System.Int32.Parse(node.Substring(iStart + 1, iEnd - iStart - 1));
                        strNode = node.Remove(iStart, node.Length - iStart);
                    }
                    else
                    {
                        strNode = node;
                    }

                    // Each same-named child decrements the index, and reaching -1 marks the wanted
                    // sibling.
                    foreach (System.Xml.XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.Name == strNode)
                        {
                            iIndex--;
                            if (iIndex == -1)
                            {
                                xmlNode2 = childNode;
                                break;
                            }
                        }
                    }

                    // Missing siblings are appended until the index is reached. For example,
                    // "a[2]" with one existing a leaves the index at 1, so two a elements are
                    // added and the last becomes the current node.
                    for (; iIndex != -1; iIndex--)
                    {
                        xmlNode2 = CreateElement(strNode,"");
                        xmlNode.AppendChild(xmlNode2);
                    }

                    xmlNode = xmlNode2;
                }
            }

            // Null only when the path had no non-empty segment.
            if (xmlNode2 == null)
                return null;

            // An empty value leaves existing text alone; otherwise the first text child is
            // overwritten, or a new one is appended.
            if (strValue.Length > 0)
            {
                foreach (System.Xml.XmlNode childNode in xmlNode2.ChildNodes)
                {
                    if (childNode.NodeType == System.Xml.XmlNodeType.Text)
                    {
                        childNode.Value = strValue;
                        return xmlNode2;
                    }
                }
                xmlNode2.AppendChild(CreateTextNode(strValue));
            }
            return xmlNode2;
        }

        public string GetNode(string strXPath)
        {
            // Returns the matched node's Value, so an XPath ending in text() or an attribute
            // yields its text; no match gives an empty string.
            System.Xml.XmlNode xmlNode = this.SelectSingleNode(strXPath);
            if (xmlNode != null)
                return xmlNode.Value;
            else
                return "";
        }

        public void SetAttribute(System.Xml.XmlNode xmlNode, string strAttribute, string strValue)
        {
            if (xmlNode == null)
                return;
            
            // Only the first attribute with this name is updated; otherwise a new one is appended.
            foreach (System.Xml.XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                if (xmlAttribute.Name == strAttribute)
                {
                    xmlAttribute.Value = strValue;
                    return;
                }
            }

            System.Xml.XmlAttribute xmlAttribute2 = CreateAttribute(strAttribute);
            xmlAttribute2.Value = strValue;
            xmlNode.Attributes.Append(xmlAttribute2);
        }
	}
}
