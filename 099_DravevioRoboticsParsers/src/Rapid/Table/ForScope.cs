/*
 * A scoped symbol named "ForScope" whose member table, which ignores case, is created empty.
 * ScopedSymbol defines and resolves names against that table before falling back to the enclosing
 * scope.
 */
using System;
using System.Collections.Generic;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class ForScope : ScopedSymbol
    {
        Dictionary<string, Symbol> _components = new Dictionary<string, Symbol>(
            StringComparer.OrdinalIgnoreCase);

        public ForScope(IScope enclosingScope) 
            : base("ForScope", enclosingScope)
        {

        }

        public override Dictionary<string, Symbol> GetMembers()
        {
            return _components;
        }
    }
}
