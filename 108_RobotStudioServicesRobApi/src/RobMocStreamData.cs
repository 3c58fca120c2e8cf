/*
 * One sample from a signal stream, holding the RobInfoStreamMocSignal that identifies it, an
 * untyped value and an optional process time.
 */
namespace RobotStudio.Services.RobApi
{
    public class RobMocStreamData
    {
        public uint? ProcessTime { get; internal set; }
        public RobInfoStreamMocSignal Signal { get; internal set; }
        public object Value { get; internal set; }
    }
}
