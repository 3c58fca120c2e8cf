namespace Dravevio.Robotics.Parsers.Rapid.Table {
    /// <summary>
    /// Represents a Variable Symbol
    /// </summary>
    public class VariableSymbol : Symbol, IProcedureArgument {

        /// <summary>
        /// Constructor for variables in the Global or Module Scope.
        /// </summary>
        /// <param name="name">Variable name</param>
        /// <param name="type">Variable type</param>
        internal VariableSymbol(string name, IRapidType type) : base(name, type) {
            // -1 marks a symbol that is not a routine argument; the argument constructor sets a
            // real index instead.
            ProcedureArgumentIndex = -1;
        }

        /// <summary>
        /// Constructor for Variables, Persistents or Constants in the Global or Local Scope
        /// </summary>
        /// <param name="name">Variable name</param>
        /// <param name="type">Variable type</param>
        /// <param name="constant">Constant declaraton type</param>
        internal VariableSymbol(string name, IRapidType type, DataDeclarationType constant) : this(name, type) {
            VariableType = constant;
        }

        /// <summary>
        /// Constructor for Variables, Persistents, or Constants
        /// </summary>
        /// <param name="name">Variable name</param>
        /// <param name="type">Variable type</param>
        /// <param name="accessMode">Variable's access mode. This value can be either In or Inout.</param>
        internal VariableSymbol(string name, IRapidType type, DataDeclarationType constant, AccessMode accessMode) : this(name, type) {
            this.AccessMode = accessMode;
            VariableType = constant;
        }

        /// <summary>
        /// Constructor for procedure or function arguments
        /// </summary>
        /// <param name="name">Argument name</param>
        /// <param name="type">Argument type</param>
        /// <param name="procArgIndex">The index of the argument as declared in the procedure or function call</param>
        /// <param name="accessMode">Argument's access mode. This value can be either In or Inout.</param>
        internal VariableSymbol(string name, IRapidType type, int procArgIndex, DataDeclarationType constant, AccessMode accessMode) : base(name, type) {
            this.AccessMode = accessMode;
            VariableType = constant;
            ProcedureArgumentIndex = procArgIndex;
        }

        /// <summary>
        /// Variable access mode. This property is used for procedures or functions to
        /// declare the access that is requested for the arguement.
        /// </summary>
        public AccessMode AccessMode { get; private set; }

        /// <summary>
        /// Gets the index of the argument in the procedure or function call
        /// </summary>
        public int ProcedureArgumentIndex { get; private set; }

        /// <summary>
        /// Gets the declaration type of the variable
        /// </summary>
        public DataDeclarationType VariableType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the current variable symbol is optional.
        /// </summary>
        public bool Optional => false;
    }
}
