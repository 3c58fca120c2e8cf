/*
 * Metadata for one instruction argument, which UserMoveInstrScope turns into a routine parameter.
 */
namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class InstructionArgumentSymbol : RapidSymbol {
        public string TypeName { get; set; }
        public int ArgumentNumber { get; set; }
        public bool Optional { get; set; }
        public int Dim { get; set; }
    }
}
