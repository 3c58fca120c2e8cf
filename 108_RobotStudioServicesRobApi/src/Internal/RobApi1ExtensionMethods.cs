/*
 * Resolves a system id to netscan controller info in two provider lookups.
 */
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Internal
{
    internal static class RobApi1ExtensionMethods
    {
        public static IRobNetscanController GetControllerInfoFromSystemId(this IRobNetscanProvider netscanProvider, string systemId)
        {
            uint id = netscanProvider.GetNetscanIdFromSystemId(systemId);
            // An id of 0 ends the search and yields null instead of a second lookup.
            if (id == 0)
            {
                return null;
            }

            return netscanProvider.GetControllerInfoFromNetscanId(id);
        }
    }
}
