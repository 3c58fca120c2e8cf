namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
  /// <summary>
  /// <para>
  /// Specifies the different search properties used when searching through a module, record or block to return all sub-symbols of a particular <see cref="SymbolTypes"/>,
  /// optionally matching a regular expression.
  /// </para>
  /// </summary>
  public class RapidSymbolSearchProperties
  {
    #region constructors
    /// <summary>
    /// <para>Initializes a new instance of the <see cref="RapidSymbolSearchProperties"/> class,
    /// containing the specified search method, symbol type, recursion flag and scopes.</para>
    /// </summary>
    /// <param name="method">Specifies whether a block, a record or a module should be searched for sub-symbols.</param>
    /// <param name="types">Specifies which sub-symbol types to look for.</param>
    /// <param name="recursive">Specifies whether to search recursively through all modules whenever a module is to be searched, or only search the module itself.
    /// The flag has no effect when searching through a block or a record.</param>
    /// <param name="local">Specifies whether to search local symbols or not.</param>
    /// <param name="global">Specifies whether to search global symbols or not.</param>
    /// <param name="inUse">Specifies whether to search only in use symbols.</param>
    public RapidSymbolSearchProperties(SymbolSearchMethod method, SymbolTypes types, bool recursive, bool local, bool global, bool inUse)
    {
      // Local, global and inUse are separate flags; with both local and global false, no scope is
      // selected.
      _searchMethod = method;
      _types = types;
      _recursive = recursive;
      _local = local;
      _global = global;
      _inUse = inUse;
    }

    /// <summary>
    /// <para>Initializes a new instance of the <see cref="RapidSymbolSearchProperties"/> class,
    /// containing the specified search method and symbol type.</para>
    /// </summary>
    /// <param name="method">Specifies whether to look in a block, a record or a module.</param>
    /// <param name="types">Specifies which sub-symbol types to look for.</param>
    public RapidSymbolSearchProperties(SymbolSearchMethod method, SymbolTypes types)
      : this(method, types, false, false, false, false)
    {
    }

    /// <summary>
    /// <para>Initializes a new instance of the <see cref="RapidSymbolSearchProperties"/> class,
    /// containing the specified search method.
    /// </para>
    /// </summary>
    /// <param name="method">Specifies whether to look in a block, a record or a module.</param>
    /// <remarks>
    /// The default symbol types is set to <see cref="SymbolTypes.None"/> and all the scopes flag is set to false.
    /// </remarks>
    public RapidSymbolSearchProperties(SymbolSearchMethod method)
      : this(method, SymbolTypes.None)
    {
    }

    /// <summary>
    /// <para>Initializes a new instance of the <see cref="RapidSymbolSearchProperties"/> class,
    /// containing the default search method , the symbol types and the scopes.
    /// </para>
    /// </summary>
    /// <remarks>
    /// The default symbol types is set to <see cref="SymbolTypes.None"/> and the search method type is <see cref="SymbolSearchMethod.Block"/> and all the scopes flag is set to false.
    /// </remarks>
    public RapidSymbolSearchProperties()
      : this(SymbolSearchMethod.Block, SymbolTypes.None)
    {
    }
    #endregion constructors

    #region properties
    /// <summary>
    /// <para>Specifies whether to search global symbols or not.</para>
    /// </summary>
    public bool GlobalSymbols
    {
      get { return _global; }
      set { _global = value; }
    }

    /// <summary>
    /// <para>Specifies whether to search only in-use symbols.</para>
    /// </summary>
    public bool InUse
    {
      get { return _inUse; }
      set { _inUse = value; }
    }

    /// <summary>
    /// <para>Specifies whether to search local symbols or not.</para>
    /// </summary>
    /// <value></value>
    public bool LocalSymbols
    {
      get { return _local; }
      set { _local = value; }
    }

    /// <summary>
    /// <para>Specifies whether to search recursively through all modules or only the module itself 
    /// (This flag has no meaning when searching through a block or a record).</para>
    /// </summary>
    public bool Recursive
    {
      get { return _recursive; }
      set { _recursive = value; }
    }

    /// <summary>
    /// <para>Specifies whether to search in a block , a record or a module (in general).
    /// </para>
    /// </summary>
    public SymbolSearchMethod SearchMethod
    {
      get { return _searchMethod; }
      set { _searchMethod = value; }
    }

    /// <summary>
    /// <para>Specifies the type of symbols that are to be serarched for.</para>
    /// </summary>
    public SymbolTypes Types
    {
      get { return _types; }
      set { _types = value; }
    }
    #endregion properties

    #region public methods
    /// <summary>
    /// <para>Creates an instance of <see cref="RapidSymbolSearchProperties"/> where search restrictions are kept to a minimum and both local and global symbols are included in the search.</para>
    /// </summary>
    /// <returns></returns>
    public static RapidSymbolSearchProperties CreateDefault()
    {
      // Object initializer sets both scope flags after the parameterless constructor has cleared
      // them.
      return new RapidSymbolSearchProperties { LocalSymbols = true, GlobalSymbols = true };
    }

    /// <summary>
    /// <para>Creates an instance of <see cref="RapidSymbolSearchProperties"/> that is preloaded with the necessary properties for safely searching for data symbols in the current module only.</para>
    /// <para>Both local and global symbols are included in the search.</para>
    /// </summary>
    /// <returns>
    /// </returns>
    public static RapidSymbolSearchProperties CreateDefaultForData()
    {
      return CreateDefaultForData(false);
    }

    /// <summary>
    /// <para>Creates an instance of <see cref="RapidSymbolSearchProperties"/> that is preloaded with the necessary properties for safely searching for data symbols.</para>
    /// <para>Both local and global symbols are included in the search.</para>
    /// </summary>
    /// <param name="recursive">If true , then the search is done recursively thorugh all modules else only the current module is searched.</param>
    /// <returns>
    /// </returns>
    public static RapidSymbolSearchProperties CreateDefaultForData(bool recursive)
    {
      // Starts from CreateDefault, so both scopes are on before the types and recursion are set.
      RapidSymbolSearchProperties properties = CreateDefault();
      properties.Recursive = recursive;
      properties.Types = SymbolTypes.Data;
      return properties;
    }

    /// <summary>
    /// <para>Creates an instance of <see cref="RapidSymbolSearchProperties"/> that is preloaded with the necessary properties for safely searching for routine symbols.</para>
    /// <para>Both local and global symbols are included in the search.</para>
    /// </summary>
    /// <returns></returns>
    public static RapidSymbolSearchProperties CreateDefaultForRoutine()
    {
      return CreateDefaultForRoutine(false);
    }

    /// <summary>
    /// <para>Creates an instance of <see cref="RapidSymbolSearchProperties"/> that is preloaded with the necessary properties for safely searching for routine symbols.</para>
    /// <para>Both local and global symbols are included in the search.</para>
    /// </summary>
    /// <param name="recursive">If true , then the search is done recursively thorugh all modules else only the current module is searched.</param>
    /// <returns></returns>
    public static RapidSymbolSearchProperties CreateDefaultForRoutine(bool recursive)
    {
      // Same as the data variant but selects routine symbols.
      RapidSymbolSearchProperties properties = CreateDefault();
      properties.Recursive = recursive;
      properties.Types = SymbolTypes.Routine;
      return properties;
    }
    #endregion public methods

    #region private members
    /// <summary>
    /// All flags start false, and the method and types start at their enum defaults until a
    /// constructor sets them.
    /// </summary>
    private bool _global;
    private bool _inUse;
    private bool _local;
    private bool _recursive;
    private SymbolSearchMethod _searchMethod;
    private SymbolTypes _types;
    #endregion private members//
  }
}
