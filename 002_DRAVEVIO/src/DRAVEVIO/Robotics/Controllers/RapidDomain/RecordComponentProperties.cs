namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// <para>a intermediary class holding a snapshot of all the requested properties of an record componnet symbol.</para>
  /// </summary>
  public class RecordComponentProperties : SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RecordComponentProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="typurl">The typurl.</param>
    /// <param name="datatype">The datatype.</param>
    public RecordComponentProperties(SymbolTypes type, string typurl, string datatype)
        : base(type)
    {
      _typUrl = typurl;
      _dataType = datatype;
    }
    #endregion constructors

    /// <summary>
    /// Returns the typeUrl of the underlying symbol.
    /// </summary>
    public string TypeUrl { get { return _typUrl; } }

    /// <summary>
    /// Returns the data type of the underlying symbol.
    /// </summary>
    public string DataType { get { return _dataType; } }
    #region private members
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
