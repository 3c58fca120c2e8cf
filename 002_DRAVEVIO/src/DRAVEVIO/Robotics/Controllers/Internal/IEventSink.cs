/*
 * Defines a receiver that processes raw controller event data.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal interface IEventSink
    {
        void Process(RawEventData data);
    }
}
