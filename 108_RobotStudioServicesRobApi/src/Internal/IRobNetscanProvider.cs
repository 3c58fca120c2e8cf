/*
 * Looks up controllers by netscan id: system ids, URLs and IP addresses resolve to uint ids, which
 * then fetch controller info or availability.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    public interface IRobNetscanProvider
    {
        uint GetNetscanIdFromSystemId(string systemId);
        uint GetNetscanIdFromUrl(string url);
        uint[] GetAllNetscanIds();
        uint AddRemoteController(string ipAddress);

        IRobNetscanController GetControllerInfoFromNetscanId(uint netscanId);
        IRobNetscanController[] GetAllControllerInfos();

        RobCtrlAvailability GetControllerAvailability(uint netscanId);
    }
}
