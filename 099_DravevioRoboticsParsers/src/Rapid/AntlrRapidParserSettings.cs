/*
 * Gives a parse its own symbol setup instead of AntlrRapidParser's static one: each instance owns
 * a SymbolTable and a controller scope, filled by LoadDefault, LoadDefaultS4p or SetupEmpty. One
 * of these must run before a parse uses the settings, because GetCleanSymbolTable reads
 * CurrentTaskScope from the controller scope, which is null until then. For each parse, optional
 * brush, bead-record and user-instruction scopes are stacked under a fresh ParserScope.
 */
using Dravevio.Robotics.Parsers.Rapid.RobApi2;
using Dravevio.Robotics.Parsers.Rapid.Table;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dravevio.Robotics.Parsers.Rapid
{
    public class AntlrRapidParserSettings
    {
        /// <summary>
        /// Held only for readers of RapidErrorMessageConfig; null until SetRapidErrorMessageConfig
        /// is called.
        /// </summary>
        private RapidErrorMessageConfig _rapidErrorMessageConfig;

        private RobApi2Scope _robApi2Scope;
        private SymbolTable _symbolTable;

        public AntlrRapidParserSettings()
        {
            _symbolTable = new SymbolTable();
        }

        public RobApi2.RecordSymbol BeadDataRecords { get; set; }

        public BrushDataScopeMode BrushDataMode { get; set; }

        public List<InstructionSymbol> UserMoveInstructions { get; set; }

        internal RapidErrorMessageConfig RapidErrorMessageConfig
        {
            get
            {
                return _rapidErrorMessageConfig;
            }
        }

        public async Task LoadDefault()
        {
            var api2data = await RobApi2Data.LoadDefault();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }

        public async Task LoadDefaultS4p()
        {
            var api2data = await RobApi2Data.LoadDefaultS4();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }

        public void SetRapidErrorMessageConfig(RapidErrorMessageConfig config)
        {
            _rapidErrorMessageConfig = config;
        }

        public void SetupEmpty()
        {
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
        }

        /// <summary>
        /// returns the SymbolTable with a clean parser scope
        /// </summary>
        internal SymbolTable GetCleanSymbolTable()
        {
            IScope parentScope = _robApi2Scope;

            ParserScope parserScope = null;

            if (_robApi2Scope.CurrentTaskScope != null)
            {
                parentScope = _robApi2Scope.CurrentTaskScope;
            }

            // Brush data mode takes this branch alone: when it is not None, BeadDataRecords and
            // UserMoveInstructions are ignored. Otherwise each non-null one adds a layer, with
            // user instructions above bead records, right under the parser scope.
            if (BrushDataMode != BrushDataScopeMode.None)
            {
                parentScope = new BrushDataScope(parentScope, BrushDataMode);
            }
            else
            {
                if (BeadDataRecords != null)
                {
                    parentScope = new RecordSymbolScope(parentScope, BeadDataRecords);
                }

                if (UserMoveInstructions != null)
                {
                    parentScope = new UserMoveInstrScope(parentScope, UserMoveInstructions);
                }
            }

            parserScope = new ParserScope(parentScope);

            // Reuses this instance's table, swapping only its current scope on each call.
            _symbolTable.SetCurrentScope(parserScope);
            return _symbolTable;
        }

        /// <summary>
        /// Returns null before any load method has run.
        /// </summary>
        internal Symbol GetSymbol(string name)
        {
            if (_robApi2Scope != null)
            {
                return _robApi2Scope.Resolve(name);
            }
            return null;
        }
    }
}
