/*
 * Event arguments raised for TPPrint instructions; they carry only the base data and the TPWrite
 * instruction type.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;

    public class UITPWriteEventArgs : UIInstructionEventArgs
    {
        internal UITPWriteEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.TPWrite;
        }
    }
}
