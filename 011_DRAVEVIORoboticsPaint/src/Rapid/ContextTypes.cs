/*
 * Kinds of Rapid context, from none through module and routine to data element.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public enum ContextTypes
    {
        Nothing,
        Module,
        Routine,
        Instruction,
        InstructionParameter,
        Data,
        DataElement
    }
}
