/*
 * Forms the outermost scope: with no parent, Resolve returns null for any name not defined here.
 * Enumerating it yields each symbol defined directly in it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.Robotics.Parsers.ips.Table
{
    public class GlobalScope : BaseScope, IEnumerable<Symbol>
    {
        #region Public Constructors
        public GlobalScope()
            : base(null)
        {
        }

        public override string GetScopeName()
        {
            return "Global";
        }

        public IEnumerator<Symbol> GetEnumerator()
        {
            // Yields the symbols rather than their name keys.
            return _symbols.Select(x => x.Value).GetEnumerator();
        }
        #endregion Public Constructors

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
