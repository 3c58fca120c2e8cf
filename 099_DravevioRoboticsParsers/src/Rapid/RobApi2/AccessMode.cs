namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    /// <summary>
    /// Represent the rapid access modes.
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
}
