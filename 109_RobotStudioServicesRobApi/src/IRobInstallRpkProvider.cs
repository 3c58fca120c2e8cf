/*
 * Declares one asynchronous lookup returning a path string for a RobMediaVersion.
 */
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    public interface IRobInstallRpkProvider
    {
        Task<string> FindUnpackedRobotWarePathAsync(RobMediaVersion version, bool exactVersion);
    }
}
