/*
 * Objects tied to a controller get initialization, plus logon, logoff and connection-change
 * callbacks.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal interface IControllerBoundObject
    {
        void Init();
        void HandleLogoff(bool completed);
        void HandleLogon(bool completed);
        void HandleConnectionChanged(bool connected);

        Controller Controller { get; set; }
    }
}
