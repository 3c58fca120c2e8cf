/*
 * Lets event argument objects complete their data from an internal controller.
 */
namespace DRAVEVIO.Robotics.Controllers
{
    using IController = Internal.Controller;

    internal interface IEventArgsSupportUnpack
    {
        void Unpack(IController controller);
    }
}
