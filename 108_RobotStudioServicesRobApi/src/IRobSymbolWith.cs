namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// A RAPID symbol that has a data type (data declarations, parameters, functions ...).
    /// </summary>
    public interface IRobSymbolWithDataType
    {
        string DataType { get; set; }
    }

    /// <summary>
    /// A RAPID symbol that can be declared LOCAL.
    /// </summary>
    public interface IRobSymbolWithLocal
    {
        bool Local { get; set; }
    }
}
