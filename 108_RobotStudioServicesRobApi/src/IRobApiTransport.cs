/*
 * Bundles the two providers a caller reaches through one transport object.
 */
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
    public interface IRobApiTransport
    {
        IRobApi1Provider RobApi1 { get; }
        IRwsProvider Rws { get; }
    }
}
