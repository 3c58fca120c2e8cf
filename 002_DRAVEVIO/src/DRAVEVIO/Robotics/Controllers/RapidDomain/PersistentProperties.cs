namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// a intermediary class holding a snapshot of all the requested properties of a persistent symbol.
  /// </summary>
  public class PersistentProperties : SymbolProperties
  {
    #region construtor

    /// <summary>
    /// Initializes a new instance of the <see cref="PersistentProperties"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="local">if set to <c>true</c> [local].</param>
    /// <param name="taskpers">if set to <c>true</c> [taskpers].</param>
    /// <param name="typUrl">The typ URL.</param>
    /// <param name="dataType">Type of the data.</param>
    public PersistentProperties(SymbolTypes type, bool local, bool taskpers, string typUrl, string dataType)
        : base(type)
    {
      _local = local;
      _taskpers = taskpers;
      _typUrl = typUrl;
      _dataType = dataType;
    }
    #endregion constructors

    /// <summary>
    /// <para>Returns the local of the underlying symbol, <c>true</c> if the symbol is a local instance else <c>false</c> if it is a global instance.</para>
    /// </summary>
    public bool Local { get { return _local; } }

    /// <summary>
    /// <para>Returns the taskpers of the underlying symbol, <c>true</c> if the symbol is task persistent instance else <c>false</c>
    /// if it is a module persistent instance.</para>
    /// </summary>
    public bool TaskPers { get { return _taskpers; } }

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
    private bool _taskpers;
    private string _typUrl;
    private string _dataType;
    #endregion private members/
  }
}
