/*
 * Declares an environment abstraction whose only member is a stack trace string.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    public interface IRobEnvironment
    {
        string StackTrace { get; }
    }
}
