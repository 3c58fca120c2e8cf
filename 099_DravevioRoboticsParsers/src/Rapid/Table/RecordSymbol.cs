/*
 * A record type: a scoped symbol whose components come from the list given when it is built. Field
 * names are therefore resolved in the record before its enclosing scope.
 */
using System;
using System.Collections.Generic;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class RecordSymbol : ScopedSymbol, IRapidType
    {
        Dictionary<string, Symbol> _components = new Dictionary<string, Symbol>(
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// typeIndex defaults to 0 when it is not given.
        /// </summary>
        public RecordSymbol(string name, IScope enclosingScope, List<Symbol> members, int typeIndex = 0)
            :base(name, enclosingScope)
        {
            this.TypeIndex = typeIndex;
            foreach (var item in members)
            {
                // Component names are compared ignoring case, so two members whose names differ
                // only in case make Add throw ArgumentException.
                _components.Add(item.Name, item);
            }
        }
        public int TypeIndex
        {
            get;
            private set;
        }

        public override Dictionary<string, Symbol> GetMembers()
        {
            return _components;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
