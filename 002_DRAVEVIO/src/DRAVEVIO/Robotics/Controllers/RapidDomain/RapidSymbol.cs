/*
 * Wraps the data record of one RAPID symbol together with the Rapid domain object that produced
 * it. It exposes the symbol's type, URL, type URL and array dimensions, and derives the scope from
 * the URL. The copy constructor lets derived types, such as data type wrappers, start from an
 * existing symbol's record and Rapid domain. SearchRapidSymbol takes the first scope part as the
 * task name and searches the block built from that task's URL and this symbol's URL.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    #region RapidSymbol

    /// <summary>
    /// Represents a symbol in the RAPID program.
    /// </summary>
    [CLSCompliant(true)]
    public class RapidSymbol : NamedObject, IRapidSymbol, INamedObject
    {
        #region fields
        /// <summary>
        /// Bit mask that IsData tests against the numeric symbol type.
        /// </summary>
        private const int DataMask = 120;
        private RapidInternal _rapid;
        private RapidSymbolData _data;

        #endregion

        internal RapidSymbol(RapidSymbolData symbol, RapidInternal rapid)
            : base(symbol.Name)
        {
            _rapid = rapid;
            _data = symbol;
        }

        /// <summary>
        /// Copy constructor which is used for derived classes
        /// </summary>
#pragma warning disable ABBERP01 //RapidSymbol is public but constructor is internal
        protected internal RapidSymbol(RapidSymbol symbol)
            : this(symbol._data, symbol.Rapid)
        {

        }
#pragma warning restore ABBERP01

        /// <summary>
        /// Gets the symbol type
        /// </summary>
        public SymbolTypes Type
        {
            get { return _data.Type; }
        }

        /// <summary>
        /// Gets the scope for this symbol
        /// </summary>
        public string[] Scope
        {
            get
            {
                string[] result = null;
                try
                {
                    // Splits the URL on '/' and drops the first part, so 'a/b/c' gives ['b','c'].
                    // For a URL that starts with '/', the dropped first part is the empty one.
                    string[] splitted = _data.Url.ToString().Split(new char[] { '/' });
                    result = new string[splitted.Length - 1];
                    for (int i = 1; i < splitted.Length; i++)
                    {
                        result[i - 1] = splitted[i];
                    }
                }
                catch
                {
                    throw;
                }
                return result;
            }
        }
        public static bool IsData(RapidSymbol symbol)
        {
            // True when the type has any bit inside DataMask set.
            return (((int)symbol.Type & DataMask) != 0);
        }

        /// <summary>
        /// Gets and sets the rapid interface.
        /// </summary>
        internal RapidInternal Rapid
        {
            get { return _rapid; }
            set
            {
                _rapid = value;
            }
        }
        /// <summary>
        /// Gets the blockurl.
        /// </summary>
        internal BlockUrl TypeBlockUrl
        {
            get { return _data.TypeUrl; }
        }
        internal Url Url
        {
            get { return _data.Url; }
        }

        internal RapidSymbolData SymbolData
        {
            get { return _data; }
        }

        internal int[] GetArrayDimensions()
        {
            // Callers treat both null and an empty array as a non-array symbol.
            return _data.Dim;
        }

        internal void SetArrayDimensions(int[] dim)
        {
            _data.Dim = dim;
        }

        /// <summary>
        /// Searches the symbols declared in this symbol (e.g. the data of a routine).
        /// </summary>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, string dataType, string searchExpression)
        {
            Argument.CheckString(dataType, "dataType", ArgumentStringChecks.Null);
            Argument.CheckString(searchExpression, "searchExpression", ArgumentStringChecks.Null);
            // Scope[0] is used as the task name, so the URL needs at least two '/'-separated
            // parts; otherwise indexing the empty scope throws.
            RapidTaskInternal task = Rapid.GetTask(Scope[0]);
            var source = new RapidSymbolSource(task, DRAVEVIO.Robotics.BlockUrl.AppendBlock(task.Url, Url, 1));
            return Rapid.SearchSymbols(source, searchProperties, dataType, searchExpression);
        }
    }
    #endregion
}
