using System.Collections.Generic;

namespace Dravevio.Robotics.Parsers.Rapid.Table {
    /// <summary>
    /// Provides a scope for declaring Variables/Consts/Records and procedures/functions that are global to the current Task.
    /// This scope is shared between all modules in the Task.
    /// </summary>
    public class TaskScope : BaseScope {
        /// <summary>
        /// Task's name
        /// </summary>
        string _taskName;

        // <summary>
        // Dictionary that contains all modules in the current program 
        // </summary>
        Dictionary<string, ModuleScope> _modules = new Dictionary<string, ModuleScope>();

        public TaskScope(IScope parent, string taskName) : base(parent) {
            _taskName = taskName;
        }

        public override string GetScopeName() {
            return _taskName;
        }

        /// <summary>
        /// Defines a module in the task scope. 
        /// </summary>
        /// <param name="moduleScope">The module scope that will be added as a symbol
        /// in the current task scope.</param>
        internal void DefineModule(ModuleScope moduleScope) {
            // The duplicate check looks in the symbol table shared with Define, so a module name
            // that matches an already defined symbol is rejected; the Add below throws if the
            // module itself is already registered.
            if (_symbols.ContainsKey(moduleScope.GetScopeName()))
                throw new RapidParserException(
                    $"Symbol {moduleScope.GetScopeName()} already defined");
            _modules.Add(moduleScope.GetScopeName(), moduleScope);
        }

        public override Symbol Resolve(string name) {
            return base.Resolve(name);
        }

        /// <summary>
        /// Local symbols whose URL names a module go into that module's scope, which is created on
        /// first use; all others are defined in the task scope.
        /// </summary>
        internal void Define(Symbol symbol, RobApi2.RapidSymbol rapidSymbol) {
            if (rapidSymbol.Local) {
                var module_name = GetModuleNameFromUrl(rapidSymbol.SymbolUrl);
                if (!string.IsNullOrWhiteSpace(module_name)) {
                    if (!_modules.ContainsKey(module_name)) {
                        _modules.Add(module_name, new ModuleScope(this, module_name));
                    }
                    _modules[module_name].Define(symbol);
                    return;
                }
            }
            Define(symbol);
        }
        /// <summary>
        /// For task "T1", "RAPID/T1/mod1/x" becomes "mod1/x" and gives "mod1". A URL with no slash
        /// after the prefix is removed, or whose only slash is at index 0, gives null.
        /// </summary>
        private string GetModuleNameFromUrl(string url) {
            // Replace the RAPID/{_taskname}/ with ""
            var sub_url = url.Replace($"RAPID/{_taskName}/", "");
            var index = sub_url.LastIndexOf("/");
            if (index > 0) {
                // IndexOf, not the LastIndexOf used above, so only the first segment is returned
                // when the URL is nested deeper.
                return sub_url.Substring(0, sub_url.IndexOf("/"));
            }
            return null;
        }
    }
}
