/*
 * The common scope: a symbol table that ignores case, a link to the enclosing scope, and child
 * scopes looked up by name. Resolve checks this scope first and then walks the enclosing chain
 * until it reaches a null parent, so an inner definition shadows an outer one of the same name.
 * Define with a token first warns with R500 when the name is already visible from the enclosing
 * scopes, then throws RapidParserException on a duplicate in this scope. Subclasses supply only
 * the scope name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Antlr4.Runtime;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public abstract class BaseScope : IScope
    {
        protected Dictionary<string, Symbol> _symbols = new Dictionary<string, Symbol>(StringComparer.OrdinalIgnoreCase);
        protected IScope _enclosingScope;
        protected Dictionary<string, IScope> _childScopes = new Dictionary<string, IScope>(StringComparer.OrdinalIgnoreCase);

        public BaseScope(IScope parent)
        {
            _enclosingScope = parent;
        }

        public void AddChildScope(IScope scope)
        {
            // Child scopes are keyed by their scope name, so adding two children with the same
            // name makes Dictionary.Add throw.
            _childScopes.Add(scope.GetScopeName(), scope);
        }

        /// <summary>
        /// Throws on a duplicate name, compared ignoring case, and leaves the existing symbol in
        /// place.
        /// </summary>
        public virtual void Define(Symbol sym)
        {
            if (_symbols.ContainsKey(sym.Name))
            {
                throw new RapidParserException($"Symbol {sym.Name} already defined");
            }
            _symbols.Add(sym.Name, sym);
            // Gives the symbol a back-reference to the scope that owns it.
            sym.Scope = this;
        }

        public virtual void Define(Symbol sym, IToken start)
        {
            // Expects an enclosing scope, since the lookup starts there; a name visible in an
            // outer scope only produces a warning and the definition still goes ahead.
            if (GetEnclosingScope().Resolve(sym.Name) != null)
            {
                ErrorMessageFactory.Create("R500", $"Symbol:{sym.Name} is already defined in {GetEnclosingScope().GetScopeName()}",
                    start.Line, start.StartIndex, Severity.Warning);
            }
            if (_symbols.ContainsKey(sym.Name))
            {
                throw new RapidParserException($"Symbol {sym.Name} already defined", start);
            }
            Define(sym);
        }

        public IScope GetEnclosingScope()
        {
            return _enclosingScope;
        }

        public abstract string GetScopeName();

        public IScope GetScope(string scopeName)
        {
            if (_childScopes.ContainsKey(scopeName))
            {
                return _childScopes[scopeName];
            }
            return null;
        }
        /// <summary>
        /// Returns null only when no scope up to the root defines the name.
        /// </summary>
        public virtual Symbol Resolve(string name)
        {
            if (_symbols.ContainsKey(name))
            {
                return _symbols[name];
            }

            if (_enclosingScope != null)
            {
                return _enclosingScope.Resolve(name);
            }
            return null;
        }

        /// <summary>
        /// Prints the scope name followed by each symbol name, one per line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetScopeName());
            foreach (var kvp in _symbols)
            {
                builder.AppendLine($"{kvp.Key}");
            }
            return builder.ToString();
        }
    }
}
