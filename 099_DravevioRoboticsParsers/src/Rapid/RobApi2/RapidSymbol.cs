/*
 * Base metadata shared by instructions, records and record components. TaskScope reads Local and
 * SymbolUrl to decide which module scope receives a symbol.
 */
namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class RapidSymbol {
        public string Name { get; set; }
        public string SymbolUrl { get; set; }

        private void ParseSymbolType(string symtyp) {
            switch (symtyp) {
                case "rec":
                    SymbolType = SymbolType.Record;
                    break;
                case "mod":
                    SymbolType = SymbolType.Module;
                    break;
            }
        }

        public SymbolType SymbolType { get; set; }
        public bool Local { get; set; }
    }
}
