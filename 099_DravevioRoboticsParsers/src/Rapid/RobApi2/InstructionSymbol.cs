/*
 * Describes a predefined instruction and its arguments. UserMoveInstrScope overwrites
 * ArgumentsNumber with the argument count.
 */
using System.Collections.Generic;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class InstructionSymbol : RapidSymbol {
        public string ReturnType { get; set; }
        public List<InstructionArgumentSymbol> Arguments { get; set; }
        public int ArgumentsNumber { get; set; }
        public bool IsLocal { get; set; }
    }
}
