/*
 * Describes a named data type, optionally as a record whose components are read from an XML
 * definition, written back to XML and printed as a text definition. Each component is an
 * ItemInstance holding its name, a type name and a DataType that is resolved on demand through the
 * owning Rapid object's DataTypes lookup and then cached on the instance. Derived classes can
 * replace Items, Name, Count and the indexers, and m_strDataType, when set, is written as a type
 * attribute and shown after the name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Collections;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public class DataType
    {
        public class ItemInstance
        {
            public string Name;
            public string TypeName;
            /// <summary>
            /// Null until first resolved by type name through the owning Rapid object; after that
            /// the stored object is reused.
            /// </summary>
            public DataType Type;

            public ItemInstance(string name, string typeName)
                : this(name, typeName, null)
            {
            }

            public ItemInstance(string name, string typeName, DataType type)
            {
                Name = name;
                TypeName = typeName;
                Type = type;
            }
        }

        private string m_strName;
        protected string m_strDataType;
        private Rapid m_Rapid;
        private ItemInstance[] m_Items;

        public virtual string Name
        {
            get
            {
                return m_strName;
            }
        }

        internal void SetName(string name)
        {
            m_strName = name;
        }

        protected virtual ItemInstance[] Items
        {
            get
            {
                return m_Items;
            }
        }

        /// <summary>
        /// A null node yields a type with no name and null items, so Count reports 0.
        /// </summary>
        public DataType(Rapid rapid, XmlNode xmlNode)
        {
            m_Rapid = rapid;
            m_Items = null;

            List<ItemInstance> itemList = new List<ItemInstance>();

            if (xmlNode == null)
                return;

            // Read outside the try, so a node without a name attribute makes the constructor
            // throw.
            m_strName = xmlNode.Attributes["name"].Value;

            try
            {
                // Each child element becomes a component in document order, with an empty type
                // name when it has no type attribute. Any exception stops the loop, but the
                // components read so far are kept, because the list is converted after the catch.
                foreach (XmlNode _xmlNode in xmlNode.ChildNodes)
                {
                    if (_xmlNode is XmlElement)
                    {
                        XmlElement xmlElement = (XmlElement)_xmlNode;
                        if (xmlElement.HasAttribute("type"))
                            itemList.Add(new ItemInstance(xmlElement.Attributes["name"].Value, 
                                                          xmlElement.Attributes["type"].Value));
                        else
                            itemList.Add(new ItemInstance(xmlElement.Attributes["name"].Value, ""));
                    }
                }
            }
            catch 
            {
            }

            m_Items = itemList.ToArray();
        }

        /// <summary>
        /// Used for types known only by name; the components stay null, so Count reports 0.
        /// </summary>
        internal DataType(Rapid rapid, string name)
        {
            m_Rapid = rapid;
            m_Items = null;
            m_strName = name;
        }

        /// <summary>
        /// Adds the name and the optional type attribute to the caller's element, then one
        /// RecordItem child per component. A failure on one component is logged and the remaining
        /// components are still written; true is returned whenever the loop completes.
        /// </summary>
        public virtual bool SetXmlDefinition(XmlDocument xmlDocument, ref XmlElement xmlElement)
        {
            XmlAttribute xmlName = xmlDocument.CreateAttribute("name");
            xmlName.Value = m_strName;
            xmlElement.Attributes.Append(xmlName);
            if (m_strDataType != null && m_strDataType != "")
            {
                xmlName = xmlDocument.CreateAttribute("type");
                xmlName.Value = m_strDataType;
                xmlElement.Attributes.Append(xmlName);
            }

            foreach (ItemInstance item in Items)
            {
                try
                {
                    XmlElement xmlElementItem = xmlDocument.CreateElement("RecordItem");
                    xmlName = xmlDocument.CreateAttribute("name");
                    xmlName.Value = item.Name;
                    xmlElementItem.Attributes.Append(xmlName);
                    if (item.TypeName != null && item.TypeName != "")
                    {
                        xmlName = xmlDocument.CreateAttribute("type");
                        xmlName.Value = item.TypeName;
                        xmlElementItem.Attributes.Append(xmlName);
                    }
                    xmlElement.AppendChild(xmlElementItem);
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                } 
            }
            return true;
        }

        /// <summary>
        /// Looks up a component by exact, case-sensitive name and returns its DataType, resolving
        /// and caching it on first access. An unknown name, null items or a failed lookup all give
        /// null.
        /// </summary>
        public virtual DataType this[string key]
        {
            get
            {
                try
                {
                    foreach (ItemInstance itemInstance in Items)
                    {
                        if (itemInstance.Name == key)
                        {
                            if (itemInstance.Type != null)
                                return (itemInstance.Type);
                            else
                            {
                                itemInstance.Type = m_Rapid.DataTypes[itemInstance.TypeName];
                                return (itemInstance.Type);
                            }
                        }
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the component's name, not its type, and unlike the string indexer an
        /// out-of-range index throws.
        /// </summary>
        public virtual string this[int index]
        {
            get
            {
                return Items[index].Name;
            }
        }

        public string GetTypeName(int index)
        {
            return Items[index].TypeName;
        }

        public virtual int Count
        {
            get
            {
                if (Items == null)
                    return 0;
                return Items.Length;
            }
        }

        /// <summary>
        /// Builds "name : datatype : [item:type, ...]". The non-recursive form shows the stored
        /// type names, while the recursive form resolves each component and nests its full
        /// definition, omitting the ":" part when a type cannot be resolved. For example, pos with
        /// items x and y of type num gives "pos : [x:num, y:num]".
        /// </summary>
        public string GetDefinition(bool recursive)
        {
            string def = m_strName;
            if (m_strDataType != null)
                def += " : " + m_strDataType;
            // Uses the field directly; a type built from a name only (null items) returns the name.
            if (m_Items == null || m_Items.Length == 0)
                return def;

            bool first = true;
            def += " : [";
            foreach (ItemInstance itemInstance in Items)
            {
                if (first)
                    first = false;
                else
                    def += ", ";
                def += itemInstance.Name;
                if (recursive)
                {
                    if (itemInstance.Type == null)
                    {
                        try
                        {
                            // A failed lookup is ignored, so the component is printed with its
                            // name alone.
                            itemInstance.Type = m_Rapid.DataTypes[itemInstance.TypeName];
                        }
                        catch
                        {
                        }
                    }
                    if (itemInstance.Type != null)
                        def += ":" + itemInstance.Type.GetDefinition(recursive);
                }
                else
                    def += ":" + itemInstance.TypeName;
            }
            def += "]";
            return def;
        }
    }
}
