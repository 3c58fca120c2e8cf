using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Abstract class defining properties common to all <see cref="MechanicalUnit"/> specific Rapid Data objects.
  /// </summary>
  public abstract class MechanicalUnitRapidData : SDKControllerBoundBase
  {
    #region constructors and internal members
    /// <summary>
    /// Initializes a new instance of the <see cref="MechanicalUnitRapidData"/> class.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="name">The name.</param>
    protected MechanicalUnitRapidData(MechanicalUnit unit, string name)
        : base(unit.Controller, name)
    {
      _unit = unit;
    }
    #endregion constructors and internal members

    #region properties

    /// <summary>
    /// <para>Returns the <see cref="IRapidData"/> value of this <see cref="MechanicalUnit"/>RAPID object.</para>
    /// </summary>
    /// <value>The value.</value>
    public IRapidData Data
    {
      get
      {
        // Returns null when the task has no symbol of this name, so callers must handle null.
        if (Symbol == null)
        {
          // Underlying symbol was not present.
          return null;
        }
        if (_data == null)
        {
          // The RapidData wrapper is made once and kept; each read of Value still goes through it.
          _data = new RapidData(this.Controller, this.Symbol);
        }
        return _data.Value;
      }
    }

    /// <summary>
    /// <para>A reference to the underlying <see cref="RapidData"/> symbol.</para>
    /// </summary>
    /// <value>The symbol.</value>
    public RapidSymbol Symbol
    {
      get
      {
        // A failed lookup leaves the field null, so each read searches again until the symbol
        // appears; once found it is kept even if the name changes.
        if (_symbol == null)
        {
          RapidSymbolSearchProperties properties = RapidSymbolSearchProperties.CreateDefaultForData(true);
          // Searches all modules of the unit's task for a data symbol whose name matches exactly;
          // the first hit is taken.
          RapidSymbol[] symbols = _unit.Task.SearchRapidSymbol(properties, RegularExpression.MatchExact(Name).ToString());
          if (symbols.Length > 0)
          {
            _symbol = symbols[0];
          }
        }

        return _symbol;
      }
    }
    #endregion properties

    #region private members
    private RapidData _data;
    private RapidSymbol _symbol;
    private MechanicalUnit _unit;
    #endregion private members//
  }
}
