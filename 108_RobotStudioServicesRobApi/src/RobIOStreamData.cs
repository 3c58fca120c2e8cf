/*
 * One sample from an I/O signal stream: signal name, untyped value and an optional process time,
 * set only within this assembly.
 */
namespace RobotStudio.Services.RobApi
{
    public class RobIOStreamData
    {
        public uint? ProcessTime { get; internal set; }
        public string Signal { get; internal set; }
        public object Value { get; internal set; }
    }
}
