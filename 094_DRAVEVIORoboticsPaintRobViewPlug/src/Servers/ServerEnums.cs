namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    /// <summary>
    /// The kind of a server in the plant structure.
    /// </summary>
    public enum ServerTypes
    {
        Unknown,
        DataServer,
        FileServer,
        AlarmServer,
        Ircv5Opc,
        IMC
    }

    /// <summary>
    /// The connection state of a data server.
    /// </summary>
    public enum ServerState
    {
        Unknown,
        Connected,
        Disconnected,
        NotSupported
    }

    /// <summary>
    /// The data type of a server tag.
    /// </summary>
    public enum TagType
    {
        Unknown,
        String,
        Boolean,
        Double,
        UInt,
        UDInt,
        Object,
        ByteArray,
        System
    }

    /// <summary>
    /// The quality of the value of a server tag.
    /// </summary>
    public enum TagQuality
    {
        Good,
        Bad,
        Uncertain,
        Invalid,
        Disconnected,
        NonExistent
    }

    /// <summary>
    /// The outcome of a tag search (BrowseTags).
    /// </summary>
    public enum SearchResult
    {
        Success,
        Incomplete,
        IncompleteDueResource,
        Failure,
        Cached,
        Duplicate,
        NOT_CONNECTED
    }
}
