/*
 * Walks a RAPID parse tree as an ANTLR listener and builds a Module object model: the module, its
 * routines, and each VAR, PERS or CONST declaration attached to the routine being entered or else
 * to the module. Declared type names are resolved in the module's scope, which is taken from the
 * symbol table. Expression types come from ParserData.ActualSymbols, so that data must be filled
 * before this walk. Enter/Exit pairs set and clear the cursor fields that tie nested declarations
 * and expressions to their owner. Expressions inside a declaration become a value tree: the first
 * one is the variable's value, nested ones are its children, and literals are added as leaf
 * children.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    class DomBuilder : RapidBaseListener
	{
        /// <summary>
        /// Used only when entering the module, to find the module's scope.
        /// </summary>
        private SymbolTable symbolTable;
        private ParserData parserData;

        private Module _module;
        /// <summary>
        /// Types are looked up here, so the module's own RECORD and ALIAS types resolve.
        /// </summary>
        private IScope _moduleScope;
        public Module Module => _module;
        /// <summary>
        /// Set by each VAR, PERS and CONST handler and cleared in ExitDataDeclaration; expressions
        /// are recorded only while it is non-null.
        /// </summary>
        private Variable _currentVariable;
        /// <summary>
        /// Cursor into the value tree being built; null means no expression is open.
        /// </summary>
        private RapidValue _rapidValue;
        private Routine _currentRoutine;
        private ParserRuleContext _currentDataDeclarationContext;
        private bool _currentDataDeclIsLocal;
        /// <summary>
        /// Set on entering a routine declaration and read by the procedure and function handlers,
        /// which rely on being entered while it is set.
        /// </summary>
        private RapidParser.RoutineDeclarationContext _currentRoutineDeclarationContext;

        public Antlr4.Runtime.Tree.ParseTreeProperty<IRapidType> ActualSymbols { get { return parserData.ActualSymbols; } }
        public Antlr4.Runtime.Tree.ParseTreeProperty<IRapidType> ExpectedSymbol { get { return parserData.ExpectedSymbol; } }

        public DomBuilder(SymbolTable symbolTable, ParserData parserData)
            : base()
        {
            this.symbolTable = symbolTable;
            this.parserData = parserData;
        }

        /// <summary>
        /// The function, VAR, PERS and CONST handlers all resolve their type names through the
        /// scope found here.
        /// </summary>
        public override void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            _module = new Module(context.IDENTIFIER().GetText(), context);
            string module_name = context.IDENTIFIER().GetText();
            _moduleScope = symbolTable.CurrentScope.GetScope(module_name);
        }
        public override void EnterRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context)
        {
            _currentRoutineDeclarationContext = context;
        }
        public override void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            // A procedure gets a null return type, so Routine.ReturnType yields an empty string
            // for it.
            _currentRoutine = new Routine(context.IDENTIFIER().GetText(), _currentRoutineDeclarationContext, null);
            _module.AddRoutine(_currentRoutine);
        }
        /// <summary>
        /// The Routine gets the enclosing routine declaration's context, not this one, so its
        /// TextRange spans the whole declaration.
        /// </summary>
        public override void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            string dataTypeName = context.dataType().GetText();
            // Null when the return type name cannot be resolved in the module's scope.
            IRapidType currentType = _moduleScope.Resolve(dataTypeName) as IRapidType;
            _currentRoutine = new Routine(context.IDENTIFIER().GetText(), _currentRoutineDeclarationContext, currentType);
            _module.AddRoutine(_currentRoutine);
        }
        /// <summary>
        /// Records the context and LOCAL flag for whichever VAR, PERS or CONST handler is entered
        /// next; the Variable's TextRange uses this outer context.
        /// </summary>
        public override void EnterDataDeclaration([NotNull] RapidParser.DataDeclarationContext context)
        {
            _currentDataDeclarationContext = context;
            _currentDataDeclIsLocal = false;
            if (context.LOCAL() != null)
            {
                _currentDataDeclIsLocal = true;
            }
        }
        /// <summary>
        /// A PERS declaration joins the current routine if one is open, or else the module; the
        /// keyword token's text is stored as the declaration type.
        /// </summary>
        public override void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context)
        {
            string name = context.varPersDefinition().IDENTIFIER().GetText();
            string declarationType = context.PERS().ToString();
            string dataTypeName = context.dataType().GetText();
            IRapidType currentType = _moduleScope.Resolve(dataTypeName) as IRapidType;

            _currentVariable = new Variable(name, declarationType, currentType, _currentDataDeclIsLocal, _currentDataDeclarationContext);
            if (_currentRoutine == null)
            {
                _module.AddVariable(_currentVariable);
            }
            else
            {
                _currentRoutine.AddVariable(_currentVariable);
            }
        }
        /// <summary>
        /// Same steps as the PERS handler, with the VAR keyword as declaration type.
        /// </summary>
        public override void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context)
        {
            string name = context.varPersDefinition().IDENTIFIER().GetText();
            string declarationType = context.VAR().ToString();
            string dataTypeName = context.dataType().GetText();
            IRapidType currentType = _moduleScope.Resolve(dataTypeName) as IRapidType;

            _currentVariable = new Variable(name, declarationType, currentType, _currentDataDeclIsLocal, _currentDataDeclarationContext);
            if (_currentRoutine == null)
            {
                _module.AddVariable(_currentVariable);
            }
            else
            {
                _currentRoutine.AddVariable(_currentVariable);
            }
        }
        /// <summary>
        /// Same steps as the PERS handler, except that the name comes straight from the constant
        /// declaration and the declaration type is the CONST keyword.
        /// </summary>
        public override void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context)
        {
            string name = context.IDENTIFIER().GetText();
            string declarationType = context.CONST().ToString();
            string dataTypeName = context.dataType().GetText();
            IRapidType currentType = _moduleScope.Resolve(dataTypeName) as IRapidType;

            _currentVariable = new Variable(name, declarationType, currentType, _currentDataDeclIsLocal, _currentDataDeclarationContext);
            if (_currentRoutine == null)
            {
                _module.AddVariable(_currentVariable);
            }
            else
            {
                _currentRoutine.AddVariable(_currentVariable);
            }
        }
        public override void ExitRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context)
        {
            _currentRoutineDeclarationContext = null;
        }
        // Exit a parse tree produced by RapidParser#dataDeclaration.
        public override void ExitDataDeclaration([NotNull] RapidParser.DataDeclarationContext context)
        {
            // Clearing the variable stops expressions outside declarations, such as those in
            // routine bodies, from being recorded; _rapidValue is left to ExitExpression.
            _currentVariable = null;
            _currentDataDeclarationContext = null;
        }

        // Enter a parse tree produced by RapidParser#expression.
        public override void EnterExpression([NotNull] RapidParser.ExpressionContext context)
        {
            if (_currentVariable == null)
            {
                return;
            }
            IRapidType currentType = ActualSymbols.Get(context) as IRapidType;
            var rapidValue = new RapidValue(context.GetText(), currentType, context);
            // With no open value this is a top-level expression, so it replaces any value set
            // earlier in the same declaration through SetValue.
            if (_rapidValue == null)
            {
                _currentVariable.SetValue(rapidValue);
                _rapidValue = rapidValue;
            }
            else
            {
                rapidValue.Parent = _rapidValue;
                _rapidValue.AddChild(rapidValue);
                _rapidValue = rapidValue;
            }
        }
        public override void ExitExpression([NotNull] RapidParser.ExpressionContext context)
        {
            // When the root value exits, its Parent is null, so the cursor returns to null.
            if (_rapidValue != null)
            {
                _rapidValue = _rapidValue.Parent;
            }
        }

        /// <summary>
        /// Literals are added only under an open expression, with the built-in bool, string or num
        /// type rather than a type from ActualSymbols.
        /// </summary>
        public override void EnterLiteral([NotNull] RapidParser.LiteralContext context)
        {
            if (_rapidValue != null)
            {
                RapidValue rapidValue = null;
                if (context.BOOLLITERAL() != null)
                {
                    rapidValue = new RapidValue(context.GetText(), SymbolTable._boolean, context);
                }
                if (context.STRINGLITERAL() != null)
                {
                    rapidValue = new RapidValue(context.GetText(), SymbolTable._string, context);
                }
                if (context.NUMLITERAL() != null)
                {
                    rapidValue = new RapidValue(context.GetText(), SymbolTable._num, context);
                }
                _rapidValue.AddChild(rapidValue);
            }
        }

        public override void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            // Clearing the routine sends later declarations back to the module.
            _currentRoutine = null;
        }
        public override void ExitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            _currentRoutine = null;
        }
    }
}
