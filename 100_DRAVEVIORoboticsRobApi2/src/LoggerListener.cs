/*
 * Receives log messages as a numeric severity, source name and text.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    public interface LoggerListener
    {
        void LogMessage(int severity, string source, string message);
    }
}
