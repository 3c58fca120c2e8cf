/*
 * Describes one variable entry: its type name and its dimension count, which DefineVariables turns
 * into an ArrayType when the count is positive.
 */
using Antlr4.Runtime;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    public class VariableSymbol : RapidSymbol
    {
        public string TypeName { get; set; }
        public int Ndim { get; set; }
        public VariableSymbol() : base()
        {

        }
    }
}
