namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    using IToken = Antlr4.Runtime.IToken;

    /// <summary>
    /// Represents the Access Modes.
    /// Do not change the enum int assignment, these are used in database services for scoping accesses.
    /// </summary>
    public enum AccessMode
    {
        //Corresponds to 'RAPID VAR'
        In = 0,

        //Corresponds to 'RAPID VAR'
        Var = 1,

        //Corresponds to 'RAPID PERS'
        Pers = 2,

        //Corresponds to 'RAPID VAR' with optional parameters
        InOut = 3,

        //Corresponds to type CORE.Access
        Ref = 4,

        //Corresponds to type CORE.AccessSwitch
        Switch = 5
    }

    /// <summary>
    /// Identifies the different kinds of data declaration symbols
    /// </summary>
    public enum DataDeclarationType
    {
        /// <summary>
        /// Explicit values; keep them stable if these integers are stored or compared outside this
        /// enum.
        /// </summary>
        Variable = 0,

        Persistent = 1,

        Constant = 2,

        Parameter = 3
    }

    /// <summary>
    /// Rapid defines three value classes
    /// </summary>
    public enum DataTypeValueClass
    {
        /// <summary>
        /// Explicit values starting at zero, so a default-initialized field reads as ValueDataType.
        /// </summary>
        ValueDataType = 0,

        NonValueDataType = 1,

        SemiValueDataType = 2
    }

    /// <summary>
    /// Describes one argument of a procedure by its position, access mode and whether it may be
    /// omitted.
    /// </summary>
    public interface IProcedureArgument
    {
        /// <summary>
        /// Position of the argument within the procedure's argument list.
        /// </summary>
        int ProcedureArgumentIndex { get; }

        AccessMode AccessMode { get; }

        bool Optional { get; }

        IRapidType RapidType { get; }
    }

    /// <summary>
    /// Base interface for a rapid type
    /// </summary>
    public interface IRapidType
    {
        /// <summary>
        /// The name of the rapid type
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The index of the rapid type, if predefined type the value set at compile time is returned.
        /// If it is a user defined type, the value is only accessible through the database after the symbols has been inserted.
        /// </summary>
        int TypeIndex { get; }
    }

    /// <summary>
    /// Base interface for all rapid scopes, each scope contains subscopes and symbols.
    /// </summary>
    public interface IScope
    {
        string GetScopeName();

        IScope GetEnclosingScope();

        /// <summary>
        /// Adds the symbol to this scope only; Resolve is the one that also searches enclosing
        /// scopes.
        /// </summary>
        void Define(Symbol sym);

        /// <summary>
        /// Resolves the <paramref name="name"/> in the context of this scope, if not found try to resolve name in parent scope.
        /// </summary>
        Symbol Resolve(string name);

        /// <summary>
        /// Nested scopes are registered here so GetScope can later find them by name.
        /// </summary>
        void AddChildScope(IScope scope);

        IScope GetScope(string scopeName);

        /// <summary>
        /// Overload that also receives the start token of the declaration in the parse tree.
        /// </summary>
        void Define(Symbol sym, IToken start);
    }
}
