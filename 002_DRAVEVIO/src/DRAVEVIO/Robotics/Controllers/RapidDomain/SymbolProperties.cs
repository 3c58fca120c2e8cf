namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// Specifies the common properties for the intermediary classes that holds all the requested properties
  /// of each symbol type.
  /// </summary>
  public class SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    public SymbolProperties(SymbolTypes type)
    {
      this.Type = type;
    }
    #endregion constructors

    /// <summary>
    /// The type of symbol, a enumnretan of <see cref= "DRAVEVIO.Robotics.Controllers.RapidDomain.SymbolTypes"/>
    /// </summary>
    public SymbolTypes Type;
  }
}
