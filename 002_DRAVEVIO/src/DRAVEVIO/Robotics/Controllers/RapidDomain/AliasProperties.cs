namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// <para>a intermediary class holding a snapshot of all the requested properties of an Alias symbol.</para>
  /// </summary>
  public class AliasProperties : SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AliasProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="local">if set to <c>true</c> [local].</param>
    /// <param name="typurl">The typurl.</param>
    /// <param name="datatype">The datatype.</param>
    public AliasProperties(SymbolTypes type, bool local, string typurl, string datatype)
        : base(type)
    {
      _local = local;
      _typUrl = typurl;
      _dataType = datatype;
    }
    #endregion constructors

    /// <summary>
    /// Returns the local of the underlying symbol, <c>true</c> if the symbol is a local instance else <c>false</c> if it is a global instance.
    /// </summary>
    public bool Local { get { return _local; } }

    /// <summary>
    /// Returns the data type of the underlying symbol.
    /// </summary>
    public string DataType { get { return _dataType; } }

    /// <summary>
    /// Returns the typeUrl of the underlying symbol.
    /// </summary>
    public string TypeUrl { get { return _typUrl; } }

    #region private members
    private bool _local;
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
