/*
 * Storage class of a Rapid data declaration, set by Variable.Parse.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public enum VariableType
    {
        Const,
        Var,
        Pers
    }
}
