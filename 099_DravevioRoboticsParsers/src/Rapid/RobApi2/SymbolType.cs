namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    /// <summary>
    /// Rapid Symbol type  
    /// </summary>
    public enum SymbolType
    {
        /// <summary>
        /// Rapid Record
        /// </summary>
        Record,

        /// <summary>
        /// Record component
        /// </summary>
        RecordComponent,

        /// <summary>
        /// Rapid module
        /// </summary>
        Module,

        /// <summary>
        /// Parameter declaration
        /// </summary>
        Parameter,
        
        /// <summary>
        /// Rapid function
        /// </summary>
        Function,

        /// <summary>
        /// Rapid Procedure
        /// </summary>
        Procedure,

        /// <summary>
        /// Rapid trap routine
        /// </summary>
        Trap,

        /// <summary>
        /// Rapid variable
        /// </summary>
        Variable,

        /// <summary>
        /// Rapid constant
        /// </summary>
        Constant,

        /// <summary>
        /// Rapid persistent variable
        /// </summary>
        Persistent,

        /// <summary>
        /// Alias declaration
        /// </summary>
        Alias,

        /// <summary>
        /// Rapid atomic type (predefined or alias)
        /// </summary>
        Atomic
    }
}
