namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// a intermediary class holding a snapshot of all the requested properties of an parameter symbol.
  /// </summary>
  public class ParameterProperties : SymbolProperties
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="typUrl">The typ URL.</param>
    /// <param name="dataType">Type of the data.</param>
    public ParameterProperties(SymbolTypes type, string typUrl, string dataType)
        : base(type)
    {
      _typUrl = typUrl;
      _dataType = dataType;
    }
    #endregion constructors

    /// <summary>
    /// <para>Returns the typeUrl of the underlying symbol.</para>
    /// </summary>
    public string TypeUrl { get { return _typUrl; } }

    /// <summary>
    /// <para>Returns the data type of the underlying symbol.</para>
    /// </summary>
    public string DataType { get { return _dataType; } }

    #region private members
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
