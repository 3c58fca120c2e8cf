/*
 * Keeps one scope's case-insensitive symbol table and resolves names outward through enclosing
 * scopes. Define registers a symbol and points it back at this scope. Resolve tries the local
 * table, then the parent, and returns null past the outermost scope. Subclasses supply only the
 * scope name that ToString prints.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dravevio.Robotics.Parsers.ips.Table
{
    public abstract class BaseScope : IScope
    {
        #region Protected Fields
        protected IScope _enclosingScope;
        /// <summary>
        /// With OrdinalIgnoreCase, "Speed" and "SPEED" are the same key.
        /// </summary>
        protected Dictionary<string, Symbol> _symbols = new Dictionary<string, Symbol>(StringComparer.OrdinalIgnoreCase);
        #endregion Protected Fields

        #region Public Constructors
        public BaseScope(IScope parent)
        {
            _enclosingScope = parent;
        }
        #endregion Public Constructors

        #region Public Methods
        public virtual void Define(Symbol sym)
        {
            // Checking first raises a ParserException for a duplicate instead of the dictionary's
            // own exception.
            if (_symbols.ContainsKey(sym.Name))
            {
                throw new ParserException(string.Format("Symbol {0} already defined", sym.Name));
            }

            _symbols.Add(sym.Name, sym);
            sym.Scope = this;
        }

        public abstract string GetScopeName();

        public IScope GetEnclosingScope()
        {
            return _enclosingScope;
        }

        public Symbol Resolve(string name)
        {
            if (_symbols.ContainsKey(name))
            {
                return _symbols[name];
            }

            // Local entries shadow same-named symbols in enclosing scopes.
            if (_enclosingScope != null)
            {
                return _enclosingScope.Resolve(name);
            }

            return null;
        }

        public override string ToString()
        {
            var result = new StringBuilder();

            result.AppendLine(GetScopeName());
            foreach(var item in _symbols)
            {
                result.AppendLine(item.Key);
            }

            return result.ToString();
        }
        #endregion Public Methods
    }
}
