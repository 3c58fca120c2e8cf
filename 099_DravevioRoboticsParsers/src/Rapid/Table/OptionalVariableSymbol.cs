/*
 * A routine parameter that can be left out of a call: Optional is always true and AccessMode is
 * always Switch. ProcedureArgumentIndex records its position, which RoutineCallChecker compares
 * against the number of arguments already matched.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public class OptionalVariableSymbol : Symbol, IProcedureArgument
    {
        public OptionalVariableSymbol(string name, IRapidType type, int procArgIndex)
            : base(name, type)
        {
            this.ProcedureArgumentIndex = procArgIndex;
        }
        public AccessMode AccessMode
        {
            get
            {
                return AccessMode.Switch;
            }
        }

        public int ProcedureArgumentIndex { get; private set; }

        public bool Optional
        {
            get
            {
                return true;
            }
        }
    }
}
