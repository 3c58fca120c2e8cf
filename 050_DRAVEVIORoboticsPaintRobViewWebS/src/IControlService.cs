using System.ServiceModel;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    /// <summary>
    /// The remote-control contract that CmdControlService serves and RvControlCmd calls.
    /// </summary>
    [ServiceContract]
    public interface IControlService
    {
        [OperationContract]
        CmdControlServiceResult SendOperation(RobViewData data);

        [OperationContract]
        bool ReadyForCommand();
    }
}
