namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// a intermediary class holding a snapshot of all the requested properties of an atomic symbol.
  /// </summary>
  public class AtomicProperties : SymbolProperties
  {
    #region construtor

    /// <summary>
    /// Initializes a new instance of the <see cref="AtomicProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="typUrl">The typ URL.</param>
    /// <param name="dataType">Type of the data.</param>
    public AtomicProperties(SymbolTypes type, string typUrl, string dataType)
        : base(type)
    {
      _typUrl = typUrl;
      _dataType = dataType;
    }

    #endregion constructors

    /// <summary>
    /// <para>
    /// Returns the data type of the underlying symbol.</para>
    /// </summary>
    public string DataType { get { return _dataType; } }

    /// <summary>
    /// <para>
    /// Returns the typeUrl of the underlying symbol.</para>
    /// </summary>
    public string TypeUrl { get { return _typUrl; } }


    #region private members
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
