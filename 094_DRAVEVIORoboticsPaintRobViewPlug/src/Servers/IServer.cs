using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    /// <summary>
    /// A server of a machine in the plant structure (see <see cref="ServerBase"/>).
    /// </summary>
    public interface IServer : IDisposable
    {
        string Name { get; set; }
        IMachine ParentMachine { get; set; }
        string Protocol { get; }
        string IPAddress { get; }
        ServerTypes ServerType { get; set; }
        Image Image { get; }
        string PlantStructureLocation { get; }
    }

    /// <summary>
    /// A server giving tags through groups (see <see cref="DataServerBase"/>).
    /// </summary>
    public interface IDataServer : IServer
    {
        event AlarmMessageCallback OnAlarmMessage;
        event ServerStateChangedCallback OnServerStateChange;

        string DataProgId { get; }
        string AlarmProgId { get; }
        ServerState DataAccessStatus { get; }
        ServerState AlarmStatus { get; }

        void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete);
        IDataServerGroup AddServerGroup(string groupName);
        void RemoveServerGroup(IDataServerGroup group);
        int GetNumberOfTags(bool onlyActive);
        int GetNumberOfGroups(bool onlyActive);
    }

    /// <summary>
    /// A server giving files through its replica (see <see cref="FileServerBase"/>).
    /// </summary>
    public interface IFileServer : IServer
    {
        string Root { get; }
        IReplica Replica { get; set; }
    }

    /// <summary>
    /// A group of tags on a data server, refreshed together (see <see cref="DataServerGroupBase"/>).
    /// </summary>
    public interface IDataServerGroup : IDisposable
    {
        event GroupUpdateCallback OnGroupUpdate;

        string Name { get; }
        bool Active { get; set; }
        uint UpdateRate { get; set; }
        IDataServerTag[] TagList { get; }

        IDataServerTag AddTag(string TagName);
        bool RemoveTag(IDataServerTag Tag);
        bool RemoveAllTags();
    }

    /// <summary>
    /// One tag (signal) of a data server (see <see cref="ServerTagBase"/>).
    /// </summary>
    public interface IDataServerTag : IDisposable
    {
        event DataChangeCallback OnDataChanged;
        event DataChangeBulkCallback OnDataBulkChanged;

        string Name { get; }
        object Value { get; set; }
        string Unit { get; }
        TagQuality Quality { get; }
        DateTime? TimeStamp { get; }
        TimeSpan? Age { get; }
        TagType Type { get; }

        void SetValueNoChangeLogEntry(object value);
        bool CompareValue(object value);
        int CompareTo(object value);
        string ValueToString();
        string ValueToString(string format);
    }
}
