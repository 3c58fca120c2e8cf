/*
 * Describes a mapping document for XML serialization: a root object holding a version element, a
 * list of server entries and a list of tag mapping entries. Scalar properties marked XmlAttribute
 * become attributes, and the List-derived collection classes serialize as repeated child elements.
 * A freshly constructed root already carries version "1.0" and two empty lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
  public class GlobalMapping
  {
    internal const string VersionNumber = "1.0";

    /// <summary>
    /// Creating all three parts here means a new instance serializes without null sections.
    /// </summary>
    public GlobalMapping()
    {
      Version = new Version();
      ServerInfos = new ServerInfos();
      MappingTagInfos = new MappingTagInfos();
    }

    public Version Version { get; set; }
    public ServerInfos ServerInfos { get; set; }
    public MappingTagInfos MappingTagInfos { get; set; }
  }


  public class Version
  {
    /// <summary>
    /// Defaulting to VersionNumber means a deserialized document lacking the attribute still reads
    /// "1.0".
    /// </summary>
    public Version()
    {
      Number = GlobalMapping.VersionNumber;
    }
    [XmlAttribute()]
    public string Number { get; set; }
  }

  public class ServerInfos : List<ServerInfo>
  {
    public ServerInfos()
      : base()
    {
    }
  }

  public class MappingTagInfos : List<MappingTagInfo>
  {
    public MappingTagInfos()
      : base()
    {
    }
  }

  public class ServerInfo
  {
    /// <summary>
    /// XmlSerializer requires this parameterless constructor; it sets the attributes afterwards.
    /// </summary>
    public ServerInfo()
    {
    }

    public ServerInfo(string id, string name)
    {
      Id = id;
      Name = name;
    }

    [XmlAttribute()]
    public string Id { get; set; }

    [XmlAttribute()]
    public string Name { get; set; }

  }

  public class MappingTagInfo
  {
    /// <summary>
    /// Kept for XmlSerializer, like the parameterless constructor of ServerInfo.
    /// </summary>
    public MappingTagInfo()
    {
    }

    public MappingTagInfo(string name, string signal, string serverId, string updateGroup)
    {
      Name = name;
      Signal = signal;
      ServerId = serverId;
      UpdateGroup = updateGroup;
    }

    [XmlAttribute()]
    public string Name
    { get; set; }

    [XmlAttribute()]
    public string Signal
    { get; set; }

    [XmlAttribute()]
    public string ServerId
    { get; set; }

    [XmlAttribute()]
    public string UpdateGroup
    { get; set; }
  }
}
