/*
 * Wraps one record description in its own scope and defines it there as a Table record symbol.
 * Each component's type name is resolved through this scope and its parents and kept in component
 * order.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class RecordSymbolScope : BaseScope {
        string _recordSymbolName;
        public RecordSymbolScope(IScope parent, RecordSymbol record) : base(parent) {
            _recordSymbolName = record.Name;
            AddRecordSymbol(record);
        }

        public override string GetScopeName() {
            // A record named "pos" gives the scope name "posRecordSymbolScope".
            return _recordSymbolName + nameof(RecordSymbolScope);
        }

        private void AddRecordSymbol(RecordSymbol record) {

            var list = new System.Collections.Generic.List<Table.Symbol>();
            foreach (RecordComponentSymbol component in record.Components) {
                var type = Resolve(component.TypeName) as IRapidType;
                list.Add(new Table.VariableSymbol(component.Name, type));
            }
            Define(new Table.RecordSymbol(record.Name, this, list, 0));
        }
    }
}
