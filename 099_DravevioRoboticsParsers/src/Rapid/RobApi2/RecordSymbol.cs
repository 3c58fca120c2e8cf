/*
 * Record metadata whose Components list RecordSymbolScope converts into Table record fields.
 */
using System.Collections.Generic;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class RecordSymbol : RapidSymbol {
        public List<RecordComponentSymbol> Components { get; set; }
    }
}
