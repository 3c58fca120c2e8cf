/*
 * Declares creation of communication servers, a hook receiving new connections, netscan access and
 * stack trace text.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    public interface IRobApi1Provider
    {
        IRobCommServer CreateCommServer(string ipAddress, string systemId, RobCtrlType ctrlType, uint netscanId);
        void ConnectionCreated(RobControllerConnection conn);
        IRobNetscanProvider GetNetscan();
        string GetStackTrace();
    }
}
