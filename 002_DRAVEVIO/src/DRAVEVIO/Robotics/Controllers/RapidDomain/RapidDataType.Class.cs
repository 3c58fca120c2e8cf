using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public class RapidDataType : RapidSymbol
    {
        private static RapidDataType[] _empty = Array.Empty<RapidDataType>();
        private RapidDataType[] _components;
        private RapidSymbol _symbol;

        public RapidDataType(RapidSymbol symbol)
            : base(symbol)
        {
            _symbol = symbol;
        }

        /// <summary>
        /// Indicates whether this data type is a record or not (could be alias or atomic).
        /// </summary>
        public bool IsRecord
        {
            // Tests the Record flag bit; other bits in the type may also be set.
            get { return ((_symbol.Type & SymbolTypes.Record) == SymbolTypes.Record); }
        }

        /// <summary>
        /// Indicates whether this data type is atomic or not (could be record or alias).
        /// </summary>
        public bool IsAtomic
        {
            get { return ((_symbol.Type & SymbolTypes.Atomic) == SymbolTypes.Atomic); }
        }

        /// <summary>
        /// Get all records that this type is defined by.
        /// If this type is not a record or alias an empty array is returned.
        /// </summary>
        /// <returns>Array of records that this type is defined by.</returns>
        public RapidSymbol[] GetComponents()
        {

            // A record's components are fetched from the controller on every call and never stored
            // in _components. Only the non-record empty result is kept.
            if (this._components == null)
            {
                if (this.IsRecord)
                {
                    var comps = _symbol.Rapid.RapidAdapter.GetRecordComponents(this.Url);
                    return this.Rapid.CreateSymbolArray(comps);
                }
                else
                {
                    _components = _empty;
                }
            }
            return _components;
        }

        /// <summary>
        /// Get the data type of a rapid symbol. 
        /// Ie if a rapid symbol is a declared recrod with no name the type of that symbol can be investigated.
        /// </summary>
        /// <param name="symbol">The symbol to investigate the type of.</param>
        /// <returns>A RapidDataType object for the symbol.</returns>
        public static RapidDataType GetDataType(RapidSymbol symbol)
        {
            return symbol.Rapid.GetDataType(symbol);
        }

    }

}
