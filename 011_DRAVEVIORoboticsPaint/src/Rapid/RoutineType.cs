/*
 * The three kinds of Rapid routine: procedure, function or interrupt.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public enum RoutineType
    {
        Procedure,
        Function,
        Interrupt
    }
}
