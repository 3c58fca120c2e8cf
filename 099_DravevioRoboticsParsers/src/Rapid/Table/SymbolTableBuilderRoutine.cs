/*
 * Walks a RAPID parse tree to build nested scopes and define records, aliases, data declarations,
 * routines and parameters in them, while also typing expressions. Scope state lives in
 * _currentScope: each Enter callback for a module, routine or parameter list pushes a new scope,
 * and the matching Exit callback pops back through GetEnclosingScope, so callbacks must arrive in
 * tree order. Types flow two ways through maps shared via ParserData: ExpectedSymbol is pushed
 * down on Enter from assignment targets, conditions and aggregates, and ActualSymbols is filled
 * bottom-up on Exit from literals, variables, calls and operators. Function calls push a
 * RoutineCallChecker on a shared stack on entry and pop it on exit. Problems are reported through
 * ErrorMessageFactory.Create with an R4xx code and the rule's start token.
 */
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    /// <summary>
    /// Listener whose Enter and Exit callbacks both mutate _currentScope, so a callback that pushes
    /// a scope must always be paired with the Exit that pops it.
    /// </summary>
    public class SymbolTableBuilderRoutine : RapidBaseListener
    {
        private SymbolTable _symbolTable;
        /// <summary>
        /// Scope that new definitions and name lookups use; it starts at the symbol table's current
        /// scope and moves down and back up as declarations are entered and left.
        /// </summary>
        private IScope _currentScope;
        /// <summary>
        /// Holds symbols for parameters written inside an optional parameter declaration;
        /// ExitOptionalParameterDeclaration defines them, so they are not defined when first seen.
        /// </summary>
        private ParseTreeProperty<Symbol> _routineSymbols = new ParseTreeProperty<Symbol>();
        /// <summary>
        /// Position of the next routine argument; reset per routine, and all alternatives of one
        /// optional group share a single position.
        /// </summary>
        private int _argIndex;

        private ParserData _parserData;

        /// <summary>
        /// Type each parse node evaluates to, written when the node is entered or exited and read
        /// by its parent.
        /// </summary>
        public ParseTreeProperty<IRapidType> ActualSymbols { get { return _parserData.ActualSymbols; } }
        /// <summary>
        /// Type the surrounding context requires of a node, written by a parent before its children
        /// are entered.
        /// </summary>
        public ParseTreeProperty<IRapidType> ExpectedSymbol { get { return _parserData.ExpectedSymbol; } }

        /// <summary>
        /// Open function calls, innermost on top, so a call nested inside another call's arguments
        /// is matched against its own checker.
        /// </summary>
        internal Stack<RoutineCallChecker> RoutineCallCheckerStack { get { return _parserData.RoutineCallCheckerStack; } }

        internal SymbolTableBuilderRoutine(SymbolTable symbolTable, ParserData parserData)
        {
            _parserData = parserData;
            _symbolTable = symbolTable;
            _currentScope = _symbolTable.CurrentScope; ;
        }

        internal SymbolTable SymbolTable
        {
            get { return _symbolTable; }
        }

        /// <summary>
        /// Creates a named module scope under the current one and makes it current until
        /// ExitModuleDeclaration pops it.
        /// </summary>
        public override void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            ModuleScope ms = new ModuleScope(_currentScope, context.IDENTIFIER().GetText());
            _currentScope.AddChildScope(ms);
            _currentScope = ms;
        }


        /// <summary>
        /// Pairs member type i with IDENTIFIER token i+1, skipping the rule's first IDENTIFIER; for
        /// two members that is dataType(0) with IDENTIFIER(1) and dataType(1) with IDENTIFIER(2).
        /// An undefined member type is reported but the member is still added with a null type.
        /// </summary>
        public override void EnterRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context)
        {
            string recordName = context.recordName.Text;
            var m = new List<Symbol>();
            for (int i = 0; i < context.dataType().Length; i++)
            {
                var t = context.dataType().Skip(i).First().GetText();
                var type = _currentScope.Resolve(t) as IRapidType;
                if (type == null)
                {
                    ErrorMessageFactory.Create("R400", string.Format("Data type: {0} is not defined", t), context.Start);
                }
                var name = context.IDENTIFIER().Skip(i + 1).First().GetText();
                m.Add(new VariableSymbol(name, type));
            }
            _currentScope.Define(new RecordSymbol(recordName, _currentScope, m), context.Start);
        }

        /// <summary>
        /// An undefined target type is reported, and the alias is still defined with the void type
        /// index and no type, so later lookups of the alias name still find a symbol.
        /// </summary>
        public override void EnterAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context)
        {
            string aliasName = context.IDENTIFIER().GetText();
            string dataTypeName = context.dataType().GetText();
            var type = _currentScope.Resolve(dataTypeName) as IRapidType;
            if (type == null)
            {
                ErrorMessageFactory.Create("R401", string.Format("Data type: {0} is not defined", context.dataType().GetText()), context.Start);
                _currentScope.Define(new AliasSymbol(aliasName, SymbolTable.tVOID, null), context.Start);
                return;
            }
            _currentScope.Define(new AliasSymbol(aliasName, type.TypeIndex, type), context.Start);
        }

        /// <summary>
        /// The dimension count is the number of array index entries, so two entries give arrayDim
        /// 2; no entries leave 0, meaning a scalar.
        /// </summary>
        public override void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context)
        {
            string varName = context.IDENTIFIER().GetText();
            string varType = context.dataType().GetText();
            int arrayDim = 0;
            if (context._arrayIndex != null && context._arrayIndex.Count > 0)
            {
                arrayDim = context._arrayIndex.Count;
            }

            DefineDataDeclaration(context.Start, varName, varType, arrayDim, DataDeclarationType.Constant);
        }

        /// <summary>
        /// Same as constants, but name and array indexes come from the shared varPersDefinition
        /// rule.
        /// </summary>
        public override void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context)
        {
            string varName = context.varPersDefinition().IDENTIFIER().GetText();
            string varType = context.dataType().GetText();
            int arrayDim = 0;
            if (context.varPersDefinition()._arrayIndex != null && context.varPersDefinition()._arrayIndex.Count > 0)
            {
                arrayDim = context.varPersDefinition()._arrayIndex.Count;
            }
            DefineDataDeclaration(context.Start, varName, varType, arrayDim, DataDeclarationType.Variable);
        }

        /// <summary>
        /// Identical to variables apart from the declaration kind passed on.
        /// </summary>
        public override void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context)
        {
            string varName = context.varPersDefinition().IDENTIFIER().GetText();
            string varType = context.dataType().GetText();
            int arrayDim = 0;
            if (context.varPersDefinition()._arrayIndex != null && context.varPersDefinition()._arrayIndex.Count > 0)
            {
                arrayDim = context.varPersDefinition()._arrayIndex.Count;
            }
            DefineDataDeclaration(context.Start, varName, varType, arrayDim, DataDeclarationType.Persistent);
        }

        /// <summary>
        /// Resets the argument counter so a routine's parameters are numbered from 0 rather than
        /// continuing from the previous routine.
        /// </summary>
        public override void EnterRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context)
        {
            _argIndex = 0;
        }

        /// <summary>
        /// A trap gets a routine symbol with no return type and becomes the current scope, but no
        /// separate local scope, which is why ExitTrapDeclaration pops only one level.
        /// </summary>
        public override void EnterTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context)
        {
            RoutineSymbol rs = new RoutineSymbol(context.IDENTIFIER().GetText(), null, _currentScope);
            _currentScope.Define(rs, context.Start);
            _currentScope.AddChildScope(rs);
            _currentScope = rs;
        }

        /// <summary>
        /// The routine symbol holds the parameters and a nested ":routine" scope holds the locals.
        /// Without a parameter list ExitParameterList never runs, so the local scope is opened here
        /// instead; either way ExitProcedureDeclaration pops two levels.
        /// </summary>
        public override void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            RoutineSymbol rs = new RoutineSymbol(context.IDENTIFIER().GetText(), null, _currentScope);
            _currentScope.Define(rs, context.Start);
            _currentScope.AddChildScope(rs);
            _currentScope = rs;
            if (context.parameterList() == null)
            {
                RoutineScope rsLocal = new RoutineScope(_currentScope, _currentScope.GetScopeName() + ":routine");
                _currentScope.AddChildScope(rsLocal);
                _currentScope = rsLocal;
            }
        }

        /// <summary>
        /// An undefined return type is reported but the function is still defined, with a null
        /// return type; the scope set-up then matches procedures, two levels that
        /// ExitFunctionDeclaration pops.
        /// </summary>
        public override void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            string functionName = context.IDENTIFIER().GetText();
            string returnType = context.dataType().GetText();
            var type = _currentScope.Resolve(returnType) as IRapidType;
            if (type == null)
            {
                ErrorMessageFactory.Create("R402", string.Format("Return type: {0} of function {1} is not defined at line {2}", returnType, functionName, context.Start.Line), context.Start);
            }
            RoutineSymbol rs = new RoutineSymbol(functionName, type, _currentScope);
            _currentScope.Define(rs, context.Start);
            _currentScope.AddChildScope(rs);
            _currentScope = rs;
            if (context.parameterList() == null)
            {
                RoutineScope rsLocal = new RoutineScope(_currentScope, _currentScope.GetScopeName() + ":routine");
                _currentScope.AddChildScope(rsLocal);
                _currentScope = rsLocal;
            }
        }

        /// <summary>
        /// A switch parameter is valid only inside an optional declaration, where it is typed as
        /// switch and kept for ExitOptionalParameterDeclaration; elsewhere it is reported as R403
        /// and nothing is defined.
        /// </summary>
        public override void EnterParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context)
        {


            string paramName;
            if (context.SWITCH() != null)
            {
                paramName = context.IDENTIFIER().GetText();
                if (context.Parent is RapidParser.OptionalParameterDeclarationContext)
                {
                    _routineSymbols.Put(context, new OptionalVariableSymbol(paramName, SymbolTable._switch, _argIndex));
                }
                else
                {
                    ErrorMessageFactory.Create("R403", string.Format(@"Missing '\'  before Switch argument:'{0}'", paramName), context.Start);
                }
                return;
            }
            // An undefined type is reported but processing goes on with a null type, so the
            // parameter is still defined.
            var type = _currentScope.Resolve(context.dataType().GetText()) as IRapidType;
            if (type == null)
            {
                ErrorMessageFactory.Create("R404", string.Format("Data type: {0} is not defined ", context.dataType().GetText()), context.Start);
            }
            paramName = context.IDENTIFIER().GetText();
            // Mode defaults to In; when several mode keywords are present, INOUT wins over PERS
            // and PERS over VAR.
            AccessMode mode = AccessMode.In;
            if (context.INOUT() != null)
            {
                mode = AccessMode.InOut;
            }
            else if (context.PERS() != null)
            {
                mode = AccessMode.Pers;
            }
            else if (context.VAR() != null)
            {
                mode = AccessMode.Var;
            }

            // Each MUL token adds one array dimension, so two of them turn type T into
            // ArrayType(T, 2).
            if (context.MUL() != null && context.MUL().Length > 0)
            {
                type = new ArrayType(type, context.MUL().Length);
            }
            // Optional parameters are only stored here, without a position; required ones are
            // defined at once with the current position, which then advances by one.
            if (context.Parent is RapidParser.OptionalParameterDeclarationContext)
            {
                _routineSymbols.Put(context, new VariableSymbol(paramName, type, DataDeclarationType.Parameter, mode));
            }
            else
            {
                _currentScope.Define(new VariableSymbol(paramName, type, _argIndex, DataDeclarationType.Parameter, mode), context.Start);
                _argIndex++;
            }
        }

        /// <summary>
        /// Several declarations in one optional group are alternatives: each is defined with the
        /// same position and the counter advances once, so with _argIndex 2 and three alternatives
        /// all three get 2 and the next argument gets 3. A single optional parameter gets the
        /// current position and the counter advances by one.
        /// </summary>
        public override void ExitOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context)
        {
            if (context.parameterDeclaration().Length > 1)
            {
                foreach (var parDec in context.parameterDeclaration())
                {
                    var s = _routineSymbols.Get(parDec);
                    _currentScope.Define(new OptionalVariableSymbol(s.Name, s.RapidType, _argIndex), context.Start);
                }
                _argIndex++;
            }
            else
            {
                var s = _routineSymbols.Get(context.parameterDeclaration().First());
                if (s != null)
                {
                    _currentScope.Define(new OptionalVariableSymbol(s.Name, s.RapidType, _argIndex++), context.Start);
                }
            }
        }

        /// <summary>
        /// Runs after every parameter is defined in the routine symbol, then opens the "&lt;scope
        /// name&gt;:routine" local scope so later declarations in the body land there rather than
        /// beside the parameters.
        /// </summary>
        public override void ExitParameterList([NotNull] RapidParser.ParameterListContext context)
        {
            RoutineScope rs = new RoutineScope(_currentScope, _currentScope.GetScopeName() + ":routine");
            _currentScope.AddChildScope(rs);
            _currentScope = rs;
        }

        /// <summary>
        /// The current scope is the routine's local scope, its enclosing scope is the routine
        /// symbol, and moving to that symbol's enclosing scope pops both levels.
        /// </summary>
        public override void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            RoutineSymbol routine = _currentScope.GetEnclosingScope() as RoutineSymbol;
            _currentScope = routine.GetEnclosingScope();
        }

        public override void ExitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            RoutineSymbol routine = _currentScope.GetEnclosingScope() as RoutineSymbol;
            _currentScope = routine.GetEnclosingScope();
        }

        /// <summary>
        /// A trap opened only one scope, so one pop returns to the enclosing scope.
        /// </summary>
        public override void ExitTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context)
        {
            _currentScope = _currentScope.GetEnclosingScope();
        }

        public override void ExitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            _currentScope = _currentScope.GetEnclosingScope();
        }

        /// <summary>
        /// Resolves the type name in the current scope; when it is undefined, R405 is reported and
        /// null is returned without defining anything. More than three dimensions is reported as
        /// R406 but the array type is still built. A RapidParserException from Define, such as for
        /// a duplicate name, is caught here and reported as R407.
        /// </summary>
        private IRapidType DefineDataDeclaration(Antlr4.Runtime.IToken start, string name, string type, int arrayDim, DataDeclarationType dataDeclarationType)
        {
            IRapidType rapidType = _currentScope.Resolve(type) as IRapidType;
            if (rapidType == null)
            {
                ErrorMessageFactory.Create("R405", string.Format("Not possible to declare variable as '{0}'. '{0}' is not defined", type), start);
                return rapidType;
            }
            if (arrayDim > 0)
            {
                if (arrayDim > 3)
                {
                    ErrorMessageFactory.Create("R406", string.Format("Rapid does not support more than 3 dimensional arrays"), start);
                }
                rapidType = new ArrayType(rapidType, arrayDim);
            }
            VariableSymbol vs = new VariableSymbol(name, rapidType, dataDeclarationType);
            try
            {
                _currentScope.Define(vs, start);
            }
            catch (RapidParserException pe)
            {
                ErrorMessageFactory.Create("R407", pe.Message, start);
            }

            return rapidType;
        }
        public override void EnterAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context)
        {
            string varName = context.assignmentTarget().variable().GetText();
            _currentScope.Resolve(varName);
        }

        /// <summary>
        /// The target variable has already been typed by ExitVariable, and that type becomes the
        /// expected type of the assigned expression; this relies on the target being walked before
        /// the expression and on the parent being an assignment statement.
        /// </summary>
        public override void ExitAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context)
        {
            IRapidType actualSymbol = ActualSymbols.Get(context.variable());
            RapidParser.AssignmentStatementContext p = context.Parent as RapidParser.AssignmentStatementContext;
            ExpectedSymbol.Put(p.expression(), actualSymbol);
        }

        /// <summary>
        /// Conditions must evaluate to boolean, so the expression is told to expect it before it is
        /// entered.
        /// </summary>
        public override void EnterConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context)
        {
            ExpectedSymbol.Put(context.expression(), SymbolTable._boolean);
        }

        /// <summary>
        /// Passes this expression's expected type, which may be null, down to each sub-expression
        /// before they are entered.
        /// </summary>
        public override void EnterExpression([NotNull] RapidParser.ExpressionContext context)
        {
            IRapidType st = ExpectedSymbol.Get(context);
            if (context.expression() != null)
            {
                foreach (var exp in context.expression())
                {
                    ExpectedSymbol.Put(exp, st);
                }
            }
        }
        /// <summary>
        /// The expectation is read from the grandparent node. For ArrayType(num, 2) each element
        /// expects ArrayType(num, 1), and for dimension 1 each element expects num. For a record,
        /// expression i expects the type of member i in GetMembers order; surplus expressions or
        /// members get no expectation.
        /// </summary>
        public override void EnterAggregate([NotNull] RapidParser.AggregateContext context)
        {
            var s = ExpectedSymbol.Get(context.Parent.Parent);
            var rs = s as RecordSymbol;
            if (rs == null)
            {
                var arrayType = s as ArrayType;
                if (arrayType != null)
                {
                    IRapidType elementType = null;
                    if (arrayType.ArrayDim == 1)
                    {
                        elementType = arrayType.RapidType;
                    }
                    else
                    {
                        elementType = new ArrayType(arrayType.RapidType, arrayType.ArrayDim - 1);
                    }
                    foreach (var exp in context.expression())
                    {
                        ExpectedSymbol.Put(exp, elementType);
                    }
                    return;
                }
            }
            else
            {
                int i = 0;
                for (int j = 0; j < rs.GetMembers().Count; j++)
                {
                    var exp = context.expression().Skip(i).FirstOrDefault();
                    if(exp != null)
                    ExpectedSymbol.Put(exp, rs.GetMembers().Skip(i++).FirstOrDefault().Value.RapidType);
                }
            }
        }

        /// <summary>
        /// Types three forms: a component access on another variable, an indexed access, and a
        /// plain name. A component on an undefined base gives undefined, and on a base that is null
        /// or not a record gives void. Indexing an array gives its element type whatever the index
        /// count, so one index into ArrayType(num, 2) yields num; indexing a non-array falls
        /// through to the symbol's own type.
        /// </summary>
        public override void ExitVariable([NotNull] RapidParser.VariableContext context)
        {
            Symbol symbol = null;
            if (context.variable() != null)
            {
                IRapidType type = ActualSymbols.Get(context.variable());
                if (type != null && type.TypeIndex == SymbolTable.tUndefined)
                {
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                RecordSymbol recordName = type as RecordSymbol;
                if (recordName == null)
                {
                    var v = context.variable().GetText();
                    ActualSymbols.Put(context, SymbolTable._void);
                    return;
                }
                symbol = recordName.Resolve(context.IDENTIFIER().GetText());
            }
            else if (context.expression() != null && context.expression().Length > 0)
            {
                string arrayName = context.IDENTIFIER().GetText();

                symbol = _currentScope.Resolve(arrayName);
                if (symbol == null)
                {
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                ArrayType arrayType = symbol.RapidType as ArrayType;
                if (arrayType != null)
                {
                    ActualSymbols.Put(context, arrayType.RapidType);
                    return;
                }
            }
            else
            {
                symbol = _currentScope.Resolve(context.IDENTIFIER().GetText());
            }
            // Any name or component that failed to resolve is recorded as undefined, so parents
            // can tell a missing symbol from a type mismatch.
            if (symbol == null)
            {
                var v = context.GetText();
                ActualSymbols.Put(context, SymbolTable._undefined);
                return;
            }

            ActualSymbols.Put(context, symbol.RapidType);
        }

        /// <summary>
        /// Typed on entry, since a literal has no children to wait for; a literal matching none of
        /// the three token kinds gets no type.
        /// </summary>
        public override void EnterLiteral([NotNull] RapidParser.LiteralContext context)
        {
            if (context.BOOLLITERAL() != null)
            {
                ActualSymbols.Put(context, SymbolTable._boolean);
            }

            if (context.STRINGLITERAL() != null)
            {
                ActualSymbols.Put(context, SymbolTable._string);
            }

            if (context.NUMLITERAL() != null)
            {
                ActualSymbols.Put(context, SymbolTable._num);
            }
        }
        /// <summary>
        /// An unknown or non-routine name pushes no checker; ExitFunctionCall then finds no
        /// matching checker and records undefined.
        /// </summary>
        public override void EnterFunctionCall([NotNull] RapidParser.FunctionCallContext context)
        {
            // Resolve the function name
            var functionName = context.functionName.Text;
            var routineSymbolA = _currentScope.Resolve(functionName) as RoutineSymbol;
            if (routineSymbolA == null)
            {
                return;
            }

            this.RoutineCallCheckerStack.Push(new RoutineCallChecker(routineSymbolA));

        }

        /// <summary>
        /// The top checker is popped only when its routine name matches this call
        /// case-insensitively, so an unresolved inner call does not pop an enclosing call's
        /// checker. The result type is the resolved routine's return type.
        /// </summary>
        public override void ExitFunctionCall([NotNull] RapidParser.FunctionCallContext context)
        {
            var functionName = context.functionName.Text;

            var rcc = this.RoutineCallCheckerStack.Count > 0 ? (RoutineCallChecker)this.RoutineCallCheckerStack.Peek() : null;
            if (rcc == null || !rcc.RoutineName.Equals(functionName, System.StringComparison.OrdinalIgnoreCase))
            {
                ActualSymbols.Put(context, SymbolTable._undefined);
                return;
            }

            this.RoutineCallCheckerStack.Pop();

            var name = context.functionName.Text;

            var symbolType = _currentScope.Resolve(name) as RoutineSymbol;

            ActualSymbols.Put(context, symbolType.RapidType);
        }

        /// <summary>
        /// A primary has one meaningful child, whose type was already recorded when that child was
        /// entered or exited.
        /// </summary>
        public override void ExitPrimary([NotNull] RapidParser.PrimaryContext context)
        {
            IRapidType st = ActualSymbols.Get(context.children[0]);
            ActualSymbols.Put(context, st);
        }

        /// <summary>
        /// Without an expected type nothing is recorded. For a one-dimensional array every
        /// element's TypeIndex must equal the element type's, else void; for deeper arrays an
        /// element fails only when its type is exactly void. For a record only the number of
        /// expressions is checked against the member count, and a mismatch gives void. Any other
        /// expected type gives void.
        /// </summary>
        public override void ExitAggregate([NotNull] RapidParser.AggregateContext context)
        {
            var expectedType = ExpectedSymbol.Get(context.Parent.Parent);
            if (expectedType == null)
                return;
            var arrayType = expectedType as ArrayType;
            if (arrayType != null)
            {
                foreach (var exp in context.expression())
                {
                    IRapidType t = ActualSymbols.Get(exp);
                    if ((arrayType.ArrayDim) == 1)
                    {
                        if (t == null || t.TypeIndex != arrayType.RapidType.TypeIndex)
                        {
                            ActualSymbols.Put(context, SymbolTable._void);
                            return;
                        }
                    }
                    else
                    {
                        if (t == SymbolTable._void)
                        {
                            ActualSymbols.Put(context, SymbolTable._void);
                            return;
                        }
                    }
                }
                ActualSymbols.Put(context, expectedType);
                return;
            }
            var recordType = expectedType as RecordSymbol;
            if (recordType != null)
            {
                if (context.expression().Count() == recordType.GetMembers().Count)
                {
                    int i = 0;
                    foreach (var pair in recordType.GetMembers())
                    {
                        var exp = context.expression().Skip(i++).FirstOrDefault();
                        ActualSymbols.Get(exp);
                    }
                    ActualSymbols.Put(context, recordType);
                    return;
                }
                else
                {
                    ActualSymbols.Put(context, SymbolTable._void);
                    return;
                }
            }
            ActualSymbols.Put(context, SymbolTable._void);
        }

        /// <summary>
        /// The checks run in a fixed order, and the first form that matches decides the type. A
        /// unary minus on an operand that is not num takes the type of subtracting the operand from
        /// itself, or undefined when the operand has no type.
        /// </summary>
        public override void ExitExpression([NotNull] RapidParser.ExpressionContext context)
        {
            // A num operand keeps its type; any other typed operand takes the type of subtracting
            // it from itself; an untyped operand gives undefined.
            if (context.unaryMinus != null)
            {
                IRapidType operandType = ActualSymbols.Get(context.expression().First());
                if (operandType != null && operandType.TypeIndex == SymbolTable.tNum)
                {
                    ActualSymbols.Put(context, operandType);
                    return;
                }
                ActualSymbols.Put(context, operandType == null ? SymbolTable._undefined : _symbolTable.SUB(operandType, operandType));
                return;
            }
            // A primary passes its type straight through.
            if (context.primary() != null)
            {
                IRapidType t = ActualSymbols.Get(context.primary());
                ActualSymbols.Put(context, t);
                return;
            }
            // Operands are checked left to right by reference: the first undefined one gives
            // undefined and the first non-boolean one gives void. So "undefined AND 1" yields
            // undefined while "1 AND undefined" yields void.
            if (context.AND() != null || context.OR() != null || context.XOR() != null)
            {
                foreach (var exp in context.expression())
                {
                    IRapidType t = ActualSymbols.Get(exp);
                    if (t == SymbolTable._undefined)
                    {
                        ActualSymbols.Put(context, SymbolTable._undefined);
                        return;
                    }
                    if (t != SymbolTable._boolean)
                    {
                        ActualSymbols.Put(context, SymbolTable._void);
                        return;
                    }
                }
                ActualSymbols.Put(context, SymbolTable._boolean);
                return;
            }
            // Relational operators delegate to the symbol table's Compare with both operand types,
            // either of which may be null.
            if (context.GE() != null || context.LE() != null || context.LT() != null || context.GT() != null || context.NOTEQUAL() != null || context.EQUAL() != null)
            {
                var firstExp = context.expression().First();
                IRapidType firstType = ActualSymbols.Get(firstExp);
                var secondExp = context.expression().Skip(1).First();
                IRapidType secondType = ActualSymbols.Get(secondExp);
                IRapidType type = _symbolTable.Compare(firstType, secondType);
                ActualSymbols.Put(context, type);
                return;
            }

            // NOT checks the operand's TypeIndex, not its reference: boolean stays boolean, null
            // or undefined gives undefined, and anything else gives void.
            if (context.NOT() != null)
            {
                var firstExp = context.expression().First();
                IRapidType firstType = ActualSymbols.Get(firstExp);

                if (firstType != null && firstType.TypeIndex == SymbolTable.tBOOLEAN)
                {
                    ActualSymbols.Put(context, SymbolTable._boolean);
                    return;
                }
                else if (firstType == null || firstType.TypeIndex == SymbolTable.tUndefined)
                {
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                else
                {
                    ActualSymbols.Put(context, SymbolTable._void);
                    return;
                }
            }

            // '(' '*' ')'
            if (context.RPAREN() != null)
            {
                // A parenthesized expression takes the type of its inner expression.
                IRapidType pt = ActualSymbols.Get(context.expression().FirstOrDefault());
                ActualSymbols.Put(context, pt);
                return;
            }

            // INT * INT (no () around)
            else
            {
                // The remaining forms are binary arithmetic; both operand types are fetched first
                // and the operator token picks the symbol table helper, with both division tokens
                // sharing DIV.
                RapidParser.ExpressionContext eLeft = context.expression().First();
                IRapidType tLeft = ActualSymbols.Get(eLeft);
                RapidParser.ExpressionContext eRight = context.expression().Skip(1).First();
                IRapidType tRight = ActualSymbols.Get(eRight);

                if (context.ADD() != null)
                {
                    IRapidType Result = _symbolTable.ADD(tLeft, tRight);
                    ActualSymbols.Put(context, Result);
                    return;
                }
                else if (context.MUL() != null)
                {
                    IRapidType Result = _symbolTable.MUL(tLeft, tRight);
                    ActualSymbols.Put(context, Result);
                    return;
                }
                else if (context.SUB() != null)
                {
                    IRapidType Result = _symbolTable.SUB(tLeft, tRight);
                    ActualSymbols.Put(context, Result);
                    return;
                }
                else if (context.DIV() != null || context.DIV2() != null)
                {
                    IRapidType Result = _symbolTable.DIV(tLeft, tRight);
                    ActualSymbols.Put(context, Result);
                    return;
                }
                else if (context.MOD() != null)
                {
                    IRapidType Result = _symbolTable.MOD(tLeft, tRight);
                    ActualSymbols.Put(context, Result);
                    return;
                }
                // A binary form with no recognized arithmetic operator is recorded as void.
                ActualSymbols.Put(context, SymbolTable._void);
                return;
            }
        }
    }
}
