namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// <para> a intermediary class holding a snapshot of all the requested properties of an constant symbol.</para>
  /// <para>Constant symbols are symbols that can not be contain write-able value but only readable.</para>
  /// </summary>
  public class ConstantProperties : SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ConstantProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="local">if set to <c>true</c> [local].</param>
    /// <param name="typurl">The typurl.</param>
    /// <param name="datatype">The datatype.</param>
    public ConstantProperties(SymbolTypes type, bool local, string typurl, string datatype)
        : base(type)
    {
      _local = local;
      _typUrl = typurl;
      _dataType = datatype;
    }
    #endregion constructors

    /// <summary>
    /// <para>Returns the local of the underlying symbol, <c>true</c> if the symbol is a local instance else <c>false</c> if it is a global instance.</para>
    /// </summary>
    public bool Local { get { return _local; } }

    /// <summary>
    /// <para>Returns the typeUrl of the underlying symbol.</para>
    /// </summary>
    public string TypeUrl { get { return _typUrl; } }

    /// <summary>
    /// <para>Returns the data type of the underlying symbol.</para>
    /// </summary>
    public string DataType { get { return _dataType; } }

    #region private members
    private bool _local;
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
