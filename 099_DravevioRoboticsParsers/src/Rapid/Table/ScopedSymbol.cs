/*
 * A symbol that is also a scope: subclasses provide the member dictionary through GetMembers, and
 * this class implements defining, resolving and child scopes on top of it. Resolve checks the
 * members first and then the enclosing scope chain, so members shadow outer names. Define with a
 * token warns with R501 when the name is already visible from the enclosing scope, then the plain
 * Define throws on a duplicate member. The symbol's Name doubles as its scope name.
 */
using Antlr4.Runtime;
using System;
using System.Collections.Generic;
using System.Text;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public abstract class ScopedSymbol : Symbol, IScope
    {
        /// <summary>
        /// This is the scope in which the symbol's members are resolved next, kept separate from
        /// Symbol.Scope, which is set by whichever scope defines this symbol.
        /// </summary>
        IScope _enclosingScope;

        public abstract Dictionary<string, Symbol> GetMembers();

        /// <summary>
        /// Child scopes are keyed by scope name, ignoring case, so adding a second child with the
        /// same name throws.
        /// </summary>
        protected Dictionary<string, IScope> _childScopes = new Dictionary<string, IScope>(StringComparer.OrdinalIgnoreCase);

        public ScopedSymbol(string name, IRapidType type, IScope enclosingScope)
            : base(name, type)
        {
            _enclosingScope = enclosingScope;
        }

        public ScopedSymbol(string name,  IScope enclosingScope)
            : base(name)
        {
            _enclosingScope = enclosingScope;
        }

        public virtual void Define(Symbol sym)
        {
            var members = GetMembers();
            if (members.ContainsKey(sym.Name))
            {
                throw new RapidParserException($"Symbol {sym.Name} already defined");
            }
            members.Add(sym.Name, sym);
            // Points the member back at this symbol as its owning scope.
            sym.SetScope(this);
        }

        public virtual void Define(Symbol sym, IToken start)
        {
            // Expects an enclosing scope, since the visibility check starts there; a clash with an
            // outer name only warns, and the duplicate check happens in Define(sym).
            if (GetEnclosingScope().Resolve(sym.Name) != null)
            {
                ErrorMessageFactory.Create("R501", $"Symbol:{sym.Name} is already defined in {GetEnclosingScope().GetScopeName()}",
                    start.Line, start.StartIndex, Severity.Warning);
            }

            Define(sym);
        }



        public IScope GetEnclosingScope()
        {
            return _enclosingScope;
        }

        public string GetScopeName()
        {
            return Name;
        }

        /// <summary>
        /// The members dictionary ignores case, so for a record with a field x, Resolve("X") finds
        /// x before looking in any outer scope.
        /// </summary>
        public Symbol Resolve(string name)
        {
            Symbol s = null;

            if (GetMembers().ContainsKey(name))
            {
                s = GetMembers()[name];
            }

            if (s != null)
            {
                return s;
            }

            var enclosing = GetEnclosingScope();

            if (enclosing != null)
            {
                return enclosing.Resolve(name);
            }
            return null;
        }

        /// <summary>
        /// Performs the same lookup as Resolve and does not restrict the result to type symbols.
        /// </summary>
        public Symbol ResolveType(string name)
        {
            return Resolve(name);
        }


        public void AddChildScope(IScope scope)
        {
            _childScopes.Add(scope.GetScopeName(), scope);
        }

        public IScope GetScope(string scopeName)
        {
            if (_childScopes.ContainsKey(scopeName))
            {
                return _childScopes[scopeName];
            }
            return null;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetScopeName());
            var members = GetMembers();
            foreach (var kvp in members)
            {
                builder.AppendLine(kvp.Key);
            }

            return builder.ToString();
        }
    }
}
