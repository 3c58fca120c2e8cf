/*
 * The base entry of the symbol table: a name and an optional RapidType, both fixed at
 * construction, plus the scope that defines it. Symbols print as their name.
 */
using Antlr4.Runtime;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public  class Symbol 
    {
        public Symbol(string name)
        {
            this.Name = name;
        }

        public Symbol(string name, IRapidType type)
            : this(name)
        {
            RapidType = type;
        }

        public string Name { get; private set; }
        public IRapidType RapidType { get; private set; }
        /// <summary>
        /// Null until a scope defines the symbol: BaseScope assigns this property and ScopedSymbol
        /// uses SetScope.
        /// </summary>
        public IScope Scope { get; internal set; }
        internal void SetScope(IScope scopedSymbol)
        {
            Scope = scopedSymbol;
        }

        public override string ToString()
        {
            return Name;
        }
    }

}
