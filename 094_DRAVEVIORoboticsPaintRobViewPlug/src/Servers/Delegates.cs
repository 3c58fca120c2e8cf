using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public delegate void DataChangeCallback(IDataServerTag tag);

    public delegate void DataChangeBulkCallback(IDataServerTag tag, IList<DataChange> changes);

    public delegate void GroupUpdateCallback(IDataServerGroup group);

    public delegate void TagFound(IDataServer server, TagMetadata tag);

    public delegate void TagSearchComplete(IDataServer server, IEnumerable<TagMetadata> tags, SearchResult result);

    public delegate void ServerStateChangedCallback(object content, ServerState state);

    public delegate void AlarmMessageCallback(DateTime timeStamp, IDataServer server, string source, Severity severity, string message);
}
