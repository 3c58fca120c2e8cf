namespace DRAVEVIO.Robotics.RobApi2.Paint.InfoStream
{
    /// <summary>
    /// Field names mix camel and Pascal case. Serializers that bind by name depend on them as
    /// written.
    /// </summary>
    public struct ChannelInfo
    {
        public int channelId;

        public string SignalName;

        public ChannelType channelType;
    }

    public enum ChannelType
    {
        //
        // Summary:
        //     MOC Channel:The channel is of type MOC - Mechanisms & Operation Control. Acknowledges
        //     controller's mechanism states.
        MOC = 0,
        //
        // Summary:
        //     EIO Channel: The channel is of type EIO- Electrical Input Output. Acknowledges
        //     controller's I/O states
        EIO = 1
    }
}
