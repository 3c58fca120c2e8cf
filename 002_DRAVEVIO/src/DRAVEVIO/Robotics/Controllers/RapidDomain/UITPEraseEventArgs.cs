/*
 * Event arguments for TPErase; they carry nothing beyond the base data and the instruction type
 * set here.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;

    public class UITPEraseEventArgs : UIInstructionEventArgs
    {
        internal UITPEraseEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.TPErase;
        }
    }
}
