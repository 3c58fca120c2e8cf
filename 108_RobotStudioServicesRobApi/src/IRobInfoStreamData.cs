namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// One sample of an info stream, whatever its value type (RobInfoStreamData&lt;T&gt;).
    /// </summary>
    public interface IRobInfoStreamData
    {
        RobInfoStreamProtocol Protocol { get; }

        uint TimeStamp { get; }

        uint Channel { get; }

        object ObjValue { get; }
    }
}
