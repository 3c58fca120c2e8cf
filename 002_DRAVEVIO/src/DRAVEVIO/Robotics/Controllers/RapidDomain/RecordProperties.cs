namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// <para>a intermediary class holding a snapshot of all the requested properties of an Record symbol.</para>
  /// </summary>
  public class RecordProperties : SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RecordProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="local">if set to <c>true</c> [local].</param>
    public RecordProperties(SymbolTypes type, bool local)
        : base(type)
    {
      _local = local;
    }
    #endregion constructors

    /// <summary>
    /// Returns the local of the underlying symbol, <c>true</c> if the symbol is a local instance else <c>false</c> if it is a global instance.
    /// </summary>
    public bool Local { get { return _local; } }


    #region private members
    private bool _local;
    #endregion private members/
  }
}
