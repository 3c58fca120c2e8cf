/*
 * Describes one type entry; TypeName names the base type that DefineTypes resolves to choose the
 * alias's type index.
 */
using Antlr4.Runtime;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    public class TypeSymbol : RapidSymbol
    {
        public TypeSymbol() : base()
        {

        }
        public string TypeName { get; set; }
    }
}
