/*
 * The root scope, named "Global". Its null parent ends every Resolve chain. Enumerating it yields
 * only the symbols defined directly in it, in the order the dictionary lists them.
 */
using System.Collections.Generic;
using System.Linq;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public class GlobalScope : BaseScope, IEnumerable<Symbol>
    {
        public GlobalScope() : base(null)
        {
        }

        public override string GetScopeName()
        {
            return "Global";
        }

        public IEnumerator<Symbol> GetEnumerator()
        {
            return _symbols.Select(x => x.Value).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
