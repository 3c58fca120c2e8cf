/*
 * Holds no data; Routine keeps a private list of these.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    class Instruction
    {
        public Instruction()
        {
        }
    }
}
