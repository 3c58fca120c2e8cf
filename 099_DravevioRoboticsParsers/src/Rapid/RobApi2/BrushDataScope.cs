/*
 * Registers a brushdata record type in its own scope, so name lookups that pass through this scope
 * can see it. The mode decides the record's shape. LaxParseValue leaves the scope empty, Strict4
 * defines four num components, and any other mode defines three. The components are first
 * described as RobApi2 record metadata. Each type name is then resolved through this scope's chain
 * and turned into a Table record symbol.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;
using System.Collections.Generic;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class BrushDataScope : BaseScope {
        BrushDataScopeMode _mode;
        public BrushDataScope(IScope parent, BrushDataScopeMode mode) : base(parent) {
            // _mode must be set before AddBrushdata3or4 runs, because the Strict4 check reads the
            // field rather than the parameter.
            _mode = mode;
            // In LaxParseValue mode the scope stays empty, so brushdata resolves through the
            // parent scopes.
            if (mode != BrushDataScopeMode.LaxParseValue)
                AddBrushdata3or4(mode);
        }

        public override string GetScopeName() {
            // The enum member name is embedded in the name, so Strict4 gives
            // "BrushDataStrict4Scope".
            return "BrushData" + _mode.ToString() + "Scope";
        }

        /// <summary>
        /// Builds brushdata in code rather than from XML: fluid, atom and shape, all num with
        /// comnum 1 to 3, plus hv with comnum 4 only in Strict4 mode.
        /// </summary>
        private void AddBrushdata3or4(BrushDataScopeMode mode) {

            // This is an intermediate RobApi2 record, the same shape that RobApi2Data loads from
            // XML. It exists only to drive the conversion loop below.
            RecordSymbol brushdataRecord = new RecordSymbol();
            brushdataRecord.Name = "brushdata";
            brushdataRecord.SymbolUrl = "RAPID/brushdata";
            brushdataRecord.SymbolType = SymbolType.Record;
            brushdataRecord.Components = new List<RecordComponentSymbol>();
            var fluidRecord = new RecordComponentSymbol();
            fluidRecord.Name = "fluid";
            fluidRecord.SymbolUrl = "RAPID/brushdata/fluid";
            fluidRecord.SymbolType = SymbolType.RecordComponent;
            fluidRecord.TypeName = "num";
            fluidRecord.comnum = 1;
            brushdataRecord.Components.Add(fluidRecord);
            // A new instance is created before each reuse of the variable, so components already
            // in the list keep their own values.
            fluidRecord = new RecordComponentSymbol();
            fluidRecord.Name = "atom";
            fluidRecord.SymbolUrl = "RAPID/brushdata/atom";
            fluidRecord.SymbolType = SymbolType.RecordComponent;
            fluidRecord.TypeName = "num";
            fluidRecord.comnum = 2;
            brushdataRecord.Components.Add(fluidRecord);
            fluidRecord = new RecordComponentSymbol();
            fluidRecord.Name = "shape";
            fluidRecord.SymbolUrl = "RAPID/brushdata/shape";
            fluidRecord.SymbolType = SymbolType.RecordComponent;
            fluidRecord.TypeName = "num";
            fluidRecord.comnum = 3;
            brushdataRecord.Components.Add(fluidRecord);
            if (_mode == BrushDataScopeMode.Strict4) {
                fluidRecord = new RecordComponentSymbol();
                fluidRecord.Name = "hv";
                fluidRecord.SymbolUrl = "RAPID/brushdata/hv";
                fluidRecord.SymbolType = SymbolType.RecordComponent;
                fluidRecord.TypeName = "num";
                fluidRecord.comnum = 4;
                brushdataRecord.Components.Add(fluidRecord);
            }

            var list = new System.Collections.Generic.List<Table.Symbol>();
            foreach (RecordComponentSymbol component in brushdataRecord.Components) {
                // When brushdata is built, "num" must come from the parent scopes. A result that
                // is not an IRapidType becomes null through the as cast and is stored as the
                // component type.
                var type = Resolve(component.TypeName) as IRapidType;
                list.Add(new Table.VariableSymbol(component.Name, type));
            }

            // The record is defined under the name "brushdata", with this scope as its owning
            // scope.
            Define(new Table.RecordSymbol(brushdataRecord.Name, this, list, 0));
        }
    }
}
