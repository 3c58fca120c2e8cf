/*
 * Defines five small types (Speed, Zone, Tool, Wobj, Bead) that each wrap a single Name, and a
 * UserMotionData container that holds one list of each. Because Name carries XmlAttribute,
 * XmlSerializer writes each list entry as an element whose name is stored in a Name attribute
 * rather than in a child element. Each wrapper has a parameterless constructor for deserialization
 * and a convenience constructor that sets Name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// A speeddata class which only has a name field.
    /// This kind of workaround is needed in order
    /// to serialize to xml with attributes instead of
    /// elements.
    /// </summary>
    public class Speed
    {
        /// <summary>
        /// Serialized as an attribute on the item's element, for example Name="vNew", instead of as
        /// a nested Name element.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public Speed() { }

        public Speed(string name)
        {
            this.Name = name;
        }
    }

    ///<inheritdoc cref="Speed"/>
    public class Zone
    {
        [XmlAttribute]
        public string Name { get; set; }

        public Zone() { }

        public Zone(string name)
        {
            this.Name = name;
        }
    }

    ///<inheritdoc cref="Speed"/>
    public class Tool
    {
        [XmlAttribute]
        public string Name { get; set; }

        public Tool() { }

        public Tool(string name)
        {
            this.Name = name;
        }
    }

    ///<inheritdoc cref="Speed"/>
    public class Wobj
    {
        [XmlAttribute]
        public string Name { get; set; }

        public Wobj() { }

        public Wobj(string name)
        {
            this.Name = name;
        }
    }

    ///<inheritdoc cref="Speed"/>
    public class Bead
    {
        [XmlAttribute]
        public string Name { get; set; }

        public Bead() { }

        public Bead(string name)
        {
            this.Name = name;
        }
    }

    public class UserMotionData
    {
        /// <summary>
        /// Every list starts out empty instead of null, so new instances can be added to or
        /// enumerated straight away.
        /// </summary>
        public List<Speed> SpeedData { get; set; } = new List<Speed>();
        public List<Zone> ZoneData { get; set; } = new List<Zone>();
        public List<Tool> ToolData { get; set; } = new List<Tool>();
        public List<Wobj> WobjData { get; set; } = new List<Wobj>();
        public List<Bead> BeadData { get; set; } = new List<Bead>();

        public UserMotionData()
        {

        }

        public UserMotionData(bool defaultDef)
        {

        }
    }
}
