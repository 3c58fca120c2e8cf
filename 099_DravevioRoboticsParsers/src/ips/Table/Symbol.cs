/*
 * Holds a symbol's fixed name and the scope that owns it, which BaseScope.Define sets when it
 * registers the symbol.
 */
namespace Dravevio.Robotics.Parsers.ips.Table
{
    public class Symbol
    {
        public Symbol(string name)
        {
            Name = name;
        }
        #region Public Properties
        public string Name { get; private set; }

        public IScope Scope { get; internal set; }

        #endregion Public Properties

        #region Internal Methods
        /// <summary>
        /// Has the same effect as assigning Scope directly.
        /// </summary>
        internal void SetScope(IScope scopedSymbol)
        {
            Scope = scopedSymbol;

        }
        #endregion Internal Methods
    }
}
