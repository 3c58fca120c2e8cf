/*
 * Contract for objects tied to a controller, with an init call and handlers for logon, logoff and
 * connection changes.
 */
namespace Internal
{
    internal interface IControllerBoundObject
    {
        void Init();

        void HandleLogoff(bool completed);

        void HandleLogon(bool completed);

        void HandleConnectionChanged(bool connected);

        ControllerInternal Controller { get; set; }
    }
}
