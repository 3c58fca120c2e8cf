/*
 * Walks a parsed RAPID program after its symbol table has been filled, tracking the current scope
 * and checking types. Enter methods move into existing scopes by name and push expected types down
 * the tree into ExpectedSymbol. Exit methods record computed types in ActualSymbols from the
 * leaves upward and compare the two, reporting mismatches through ErrorMessageFactory under
 * R-codes. Calls to routines use RoutineCallChecker objects on a shared stack: a call pushes one,
 * its arguments peek at it, and the call's exit pops it. The only symbols this listener defines
 * are for-loop variables and placeholders for unknown functions.
 */
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.Robotics.Parsers.Rapid.Table
{

    /// <summary>
    /// A rapid listener for building a symbol table representation of a rapid programme
    /// </summary>
    public class SymbolTableBuilder : RapidBaseListener
    {
        /// <summary>
        /// The table whose scopes are navigated by name, and whose CanAssignTo, Compare and
        /// arithmetic methods (ADD, SUB, MUL, DIV, MOD) decide which types fit together and which
        /// type an operation yields.
        /// </summary>
        private SymbolTable _symbolTable;

        /// <summary>
        /// Scope used for every Resolve and Define. Each Enter handler that steps into a scope is
        /// paired with an Exit handler that steps back out by the same number of levels; if the two
        /// get out of step, all later lookups resolve in the wrong scope.
        /// </summary>
        private IScope _currentScope;

        /// <summary>
        /// Holds the two parse-tree type maps and the checker stack, so any other code given the
        /// same ParserData sees the same entries.
        /// </summary>
        private ParserData _parserData;
        /// <summary>
        /// The symbols used in the rapid programme
        /// </summary>
        public ParseTreeProperty<IRapidType> ActualSymbols => _parserData.ActualSymbols;

        /// <summary>
        /// symbols expected to be found in rapid programme
        /// </summary>
        public ParseTreeProperty<IRapidType> ExpectedSymbol => _parserData.ExpectedSymbol;

        /// <summary>
        /// The routine call checkers used for semantic analysis
        /// </summary>
        internal Stack<RoutineCallChecker> RoutineCallCheckerStack => _parserData.RoutineCallCheckerStack;
        /// <summary>
        /// Lower-cased text of variables already reported as undefined (R213). It keeps each name
        /// from being reported twice, and lets argument and assignment checks skip type errors that
        /// follow from a name already reported.
        /// </summary>
        private List<string> _missingSymbols = new List<string>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="symbolTable">The symboltable to use</param>
        /// <param name="parserData">The shared parserdata to use</param>
        internal SymbolTableBuilder(SymbolTable symbolTable, ParserData parserData)
        {
            _parserData = parserData;
            _symbolTable = symbolTable;

            // Starts from the table's current scope, which must be the one holding the modules so
            // that EnterModuleDeclaration can find them by identifier.
            _currentScope = _symbolTable.CurrentScope;
        }

        /// <summary>
        /// enter a module declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            string SYSmodule = context.IDENTIFIER().GetText();
            // Looks the module's identifier up among the scopes reachable from the current one;
            // the result is kept only when it is a ModuleScope, otherwise the current scope
            // becomes null.
            _currentScope = _currentScope.GetScope(SYSmodule) as ModuleScope;

        }
        /// <summary>
        /// Enter a trap declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context)
        {
            string trapName = context.IDENTIFIER().GetText();
            // A trap is entered with a single step, matching the single step back out in
            // ExitTrapDeclaration.
            _currentScope = _currentScope.GetScope(trapName);
        }

        /// <summary>
        /// Enter a procedure declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            string routineName = context.IDENTIFIER().GetText();
            // A routine has two nested levels: the routine symbol's own scope, and a body scope
            // named after it with ":routine" added. For example, routine "main" has a body scope
            // "main:routine".
            _currentScope = _currentScope.GetScope(routineName);
            // Without a parameter list, the step into the body scope is taken here. With one,
            // ExitParameterList takes it after the parameters have been walked.
            if (context.parameterList() == null)
            {
                _currentScope = _currentScope.GetScope(_currentScope.GetScopeName() + ":routine");
            }
        }

        /// <summary>
        /// Enter a function declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            string routineName = context.IDENTIFIER().GetText();
            // Same two-level entry as a procedure, so ExitFunctionDeclaration can climb back out
            // the same way.
            _currentScope = _currentScope.GetScope(routineName);
            if (context.parameterList() == null)
            {
                _currentScope = _currentScope.GetScope(_currentScope.GetScopeName() + ":routine");
            }
        }

        /// <summary>
        /// Enter a return Statement
        /// </summary>
        /// <param name="context">The context.</param>
        public override void EnterReturnStatement([NotNull] RapidParser.ReturnStatementContext context)
        {
            // The current scope is normally a body or for-loop scope, so the search starts one
            // level up and climbs past any ForScope levels until it reaches the RoutineSymbol.
            IScope currentRoutine = _currentScope.GetEnclosingScope();
            while (currentRoutine != null && !(currentRoutine is RoutineSymbol))
            {
                currentRoutine = currentRoutine.GetEnclosingScope();
            }
            var routineSymbol = currentRoutine as RoutineSymbol;
            // A return outside every routine (for example directly inside a trap) is reported as
            // R226, and no type is expected.
            if (routineSymbol == null)
            {
                ErrorMessageFactory.Create("R226", $"Unexpected return statement at line {context.Start.Line}", context.Start);
                return;
            }
            // Only a routine with a type must return a value. For routines without a type, a bare
            // return passes and nothing further is checked.
            if (routineSymbol.RapidType != null)
            {

                if (context.expression() == null)
                {
                    ErrorMessageFactory.Create("R225", $"Return statement is missing return value at line {context.Start.Line}", context.Start);
                    return;
                }
                // The declared return type, with aliases followed to the base type, becomes the
                // expected type of the returned expression. Aggregates and sub-expressions inside
                // it can then read it.
                ExpectedSymbol.Put(context.expression(), GetBaseType(routineSymbol.RapidType));
            }

        }

        /// <summary>
        /// Exit a return statement.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void ExitReturnStatement([NotNull] RapidParser.ReturnStatementContext context)
        {
            // Enter and Exit keep no state between them, so the enclosing routine is found again
            // by the same upward climb.
            IScope currentRoutine = _currentScope.GetEnclosingScope();
            while (currentRoutine != null && !(currentRoutine is RoutineSymbol))
            {
                currentRoutine = currentRoutine.GetEnclosingScope();
            }
            var routineSymbol = currentRoutine as RoutineSymbol;
            if (routineSymbol != null && routineSymbol.RapidType != null)
            {
                if (context.expression() != null)
                {
                    // The returned expression's type was recorded bottom-up by the expression
                    // handlers before this exit runs.
                    var resultType = ActualSymbols.Get(context.expression());
                    if (!_symbolTable.CanAssignTo(resultType, routineSymbol.RapidType))
                    {
                        // Compatibility comes from the table's CanAssignTo rather than from
                        // equality, so any conversions that method allows are accepted.
                        ErrorMessageFactory.Create("R224", $"Return statement should be of type {routineSymbol.RapidType.ToString()} but found type {resultType.ToString()}", context.Start);
                    }
                }
            }

        }

        /// <summary>
        ///  Exit a parameter List
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitParameterList([NotNull] RapidParser.ParameterListContext context)
        {
            // Parameters were defined in the routine symbol's scope; the body is walked in the
            // ":routine" child of that scope.
            _currentScope = _currentScope.GetScope(_currentScope.GetScopeName() + ":routine");
        }

        /// <summary>
        /// Exit a procedure declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            // From the body scope, the enclosing scope is the RoutineSymbol, and its enclosing
            // scope is the one the declaration was entered from. Two steps up undo the two steps
            // taken on entry.
            RoutineSymbol routineScope = _currentScope.GetEnclosingScope() as RoutineSymbol;
            _currentScope = routineScope.GetEnclosingScope();
        }

        /// <summary>
        /// Exit a function declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            // Same two-level exit as for procedures.
            RoutineSymbol routineScope = _currentScope.GetEnclosingScope() as RoutineSymbol;
            _currentScope = routineScope.GetEnclosingScope();
        }

        /// <summary>
        /// Exit a trap declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context)
        {
            // One step up, matching the one step into the trap scope.
            _currentScope = _currentScope.GetEnclosingScope();
        }

        /// <summary>
        /// Enter a data declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterDataDeclaration([NotNull] RapidParser.DataDeclarationContext context)
        {
            // The task directive is rejected when the current scope is not a ModuleScope, for
            // example a routine body or a for loop.
            if (!(_currentScope is ModuleScope) && context.TASK() != null)
            {
                ErrorMessageFactory.Create("R200", $"The task directive can only be used at module level (not inside a routine).", context.Start);
            }
        }

        /// <summary>
        /// Enter a constant declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context)
        {
            string variableType = context.IDENTIFIER().GetText();
            // The declared identifier is resolved as already defined. An initial value gets an
            // expected type only when the name resolves to a VariableSymbol.
            VariableSymbol varSymbol = _currentScope.Resolve(variableType) as VariableSymbol;
            if (varSymbol != null && context.valueExp != null)
            {
                // Aliases are followed so that an aggregate initial value sees the record or array
                // type behind the alias.
                ExpectedSymbol.Put(context.valueExp, GetBaseType(varSymbol.RapidType));
            }
        }
        /// <summary>
        /// Enter a variable declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context)
        {
            string variableType = context.varPersDefinition().IDENTIFIER().GetText();
            // Same handling as a constant, but the name and initial value sit inside
            // varPersDefinition.
            VariableSymbol varSymbol = _currentScope.Resolve(variableType) as VariableSymbol;
            if (varSymbol != null && context.varPersDefinition().valueExp != null)
            {
                ExpectedSymbol.Put(context.varPersDefinition().valueExp, GetBaseType(varSymbol.RapidType));
            }

        }

        /// <summary>
        /// Gets the base type fo a type symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <returns></returns>
        static IRapidType GetBaseType(IRapidType symbol)
        {
            // Follows alias chains recursively. For example, alias A of alias B of num yields num.
            // An alias whose BaseType is null is returned unchanged, and so is a type that is not
            // an alias.
            IRapidType returnSymbol = symbol;
            if (symbol is AliasSymbol && (symbol as AliasSymbol).BaseType != null)
            {
                return GetBaseType((symbol as AliasSymbol).BaseType);
            }
            return returnSymbol;
        }

        /// <summary>
        /// Enter a persistent declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context)
        {
            // A persistent declaration gets an expected type for its initial value only at module
            // level. Elsewhere R229 is reported and no expected type is stored, so the exit check
            // compares against null.
            if (_currentScope is ModuleScope)
            {
                string variableType = context.varPersDefinition().IDENTIFIER().GetText();
                VariableSymbol varSymbol = _currentScope.Resolve(variableType) as VariableSymbol;
                if (varSymbol != null && context.varPersDefinition().valueExp != null)
                {
                    ExpectedSymbol.Put(context.varPersDefinition().valueExp, GetBaseType(varSymbol.RapidType));
                }
            }
            else
            {
                ErrorMessageFactory.Create("R229", "Data declaration error: Persistent declaration only allowed at module level.", context.Start);
            }
        }

        /// <summary>
        /// Enter a function call
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterFunctionCall([NotNull] RapidParser.FunctionCallContext context)
        {
            var name = context.functionName.Text;
            // The function name is resolved like any other symbol, so a variable with the same
            // name is found here.
            var routineSymbol = _currentScope.Resolve(name);
            var function = routineSymbol as RoutineSymbol;
            // The name exists but is not a routine: R228 is reported and no checker is pushed.
            // ExitFunctionCall then sees a name mismatch and records undefined.
            if (routineSymbol != null && function == null)
            {
                ErrorMessageFactory.Create("R228", $"Symbol:{name} is already defined as {routineSymbol.RapidType.Name} but is used as a function", context.Start);
                return;
            }
            if (function == null)
            {
                ErrorMessageFactory.Create("R201", $"Function:{name} is not defined", context.Start);
                // A placeholder routine of undefined type is defined in the current scope. Later
                // calls to the same name there resolve to it and do not repeat R201, and the exit
                // records its undefined type as the call's type.
                function = new RoutineSymbol(name, SymbolTable._undefined, _currentScope);
                _currentScope.Define(function);
            }
            // The checker stays on the stack for the whole call, so argument handlers can peek at
            // it. ExitFunctionCall pops it after matching the name.
            RoutineCallCheckerStack.Push(new RoutineCallChecker(function));

        }

        /// <summary>
        /// Enter a for Statement
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterForStatement([NotNull] RapidParser.ForStatementContext context)
        {
            // A new ForScope wraps the current one for the loop; ExitForStatement steps back to
            // the enclosing scope.
            _currentScope = new ForScope(_currentScope);
            // The loop variable is always given type num.
            var variableSymbol = new VariableSymbol(context.IDENTIFIER().GetText(), SymbolTable._num);
            _currentScope.Define(variableSymbol, context.Start);
        }

        /// <summary>
        /// Enter a procedure call
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterProcedureCall([NotNull] RapidParser.ProcedureCallContext context)
        {
            // Without an expression the procedure is named directly. With one, the name is
            // computed at run time (late binding).
            if (context.procedure().expression() == null)
            {
                var name = context.procedure().IDENTIFIER().GetText();
                var routineSymbol = _currentScope.Resolve(name) as RoutineSymbol;
                if (routineSymbol == null)
                {
                    ErrorMessageFactory.Create("R202", $"Routine: {name} is not defined", context.Start);
                    // No checker is pushed for an unknown procedure. Argument handlers then see
                    // whatever checker is already on top (an enclosing call's, or none), and
                    // ExitProcedureCall pops nothing because the names differ.
                    return;
                }
                RoutineCallCheckerStack.Push(new RoutineCallChecker(routineSymbol));
            }
            else
            {
                // late binding
                ExpectedSymbol.Put(context.procedure().expression(), SymbolTable._string);
                // A checker without a routine is pushed so the stack stays balanced.
                // ExitProcedureCall pops it unconditionally in the late-binding branch, and
                // argument handlers skip it.
                RoutineCallCheckerStack.Push(new RoutineCallChecker());
            }
        }

        /// <summary>
        /// Enter a required procedure arguemnt
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context)
        {
            // The top checker belongs to the innermost call whose arguments are being walked. Peek
            // leaves it on the stack for the remaining arguments.
            var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
            // do not check if not need or checker not active
            if (checker == null || checker.LateBinding)
            {
                return;
            }
            // return an undefined symbol if routine is not existing.
            if (checker.IsUndefined)
            {
                // For an unknown routine, arguments are expected to be undefined, so nested
                // aggregates get no concrete type to check against.
                ExpectedSymbol.Put(context.expression(), SymbolTable._undefined);
                return;
            }
            // The checker maps this argument to a parameter type. When it returns null, no
            // expectation is recorded.
            var type = checker.GetRequiredType(context);
            if (type != null)
            {
                ExpectedSymbol.Put(context.expression(), GetBaseType(type));
            }
        }

        /// <summary>
        /// Enter an optional procedure argument
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context)
        {
            var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
            // do not check if not need or checker not active
            if (checker == null || checker.LateBinding)
            {
                return;
            }
            // return an undefined symbol if routine is not existing.
            if (checker.IsUndefined)
            {
                // An optional argument can appear without an expression, so an expected type is
                // only stored when there is one.
                if (context.expression() != null)
                {
                    ExpectedSymbol.Put(context.expression(), SymbolTable._undefined);
                }
                return;
            }
            // As for required arguments, the parameter type is looked up through the checker, and
            // aliases are followed before the type is stored.
            var type = checker.GetOptionalType(context);
            if (type != null && context.expression() != null)
            {
                ExpectedSymbol.Put(context.expression(), GetBaseType(type));
            }
        }

        /// <summary>
        /// Exit a required procedure argument
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context)
        {
            var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
            // do not check if checker not active
            if (checker == null || checker.LateBinding)
            {
                return;
            }
            // A null current symbol means no parameter is left for this argument.
            var symbol = checker.GetCurrentSymbol();
            if (symbol == null)
            {
                // to may args are checked in exit of function or procedure call
                return;
            }
            var inputType = ActualSymbols.Get(context.expression());
            // No recorded type means nothing can be compared, so the argument is skipped.
            if (inputType == null)
            {
                return;
            }

            // An undefined argument whose whole text was already reported as missing is not
            // reported again. For example, after R213 for "foo", an argument written as "Foo" is
            // skipped.
            if (inputType.TypeIndex == SymbolTable.tUndefined && _missingSymbols.Contains(context.GetText().ToLower()))
            {
                return;
            }
            // Other undefined arguments still reach CanAssignTo, which decides whether undefined
            // fits the parameter type.
            if (!_symbolTable.CanAssignTo(inputType, symbol.RapidType))
            {
                ErrorMessageFactory.Create("R204", $"Argument '{context.expression().GetText()}' with type '{inputType.ToString()}' found, expected to find type: '{symbol.RapidType.ToString()}'", context.Start);
            }
        }

        /// <summary>
        /// Exit a optional procedure argument
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context)
        {
            var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
            // do not check if checker not active
            if (checker == null || checker.LateBinding)
            {
                return;
            }
            var symbol = checker.GetCurrentSymbol();
            if (symbol == null)
            {
                // to many args are checked in exit of function or procedure call
                return;
            }
            // An optional argument is checked only when its identifier matches the current
            // parameter's name, ignoring case. Any other name passes without a check.
            if (context.IDENTIFIER().GetText().Equals(symbol.Name, StringComparison.OrdinalIgnoreCase))
            {
                var expression = context.expression();
                if (expression != null)
                {
                    var inputType = ActualSymbols.Get(expression);
                    // An undefined argument value is skipped, because its cause was reported where
                    // the symbol was looked up.
                    if (inputType != null && inputType.TypeIndex == SymbolTable.tUndefined)
                    {
                        return;
                    }
                    if (!_symbolTable.CanAssignTo(inputType, symbol.RapidType))
                    {
                        ErrorMessageFactory.Create("R205", $"Not correct type argument", context.Start);
                    }
                }
            }
        }

        /// <summary>
        /// Enter an assignment
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context)
        {
            var assignmentTarget = context.assignmentTarget().variable().GetText();
            // The full text of the target, including any selectors, is passed to Resolve. The
            // constant check applies only when this yields a VariableSymbol declared as Constant.
            VariableSymbol varSymbol = _currentScope.Resolve(assignmentTarget) as VariableSymbol;
            if (varSymbol != null && varSymbol.VariableType == DataDeclarationType.Constant)
            {
                ErrorMessageFactory.Create("R206", $"Assignment to {assignmentTarget} not allowed as {assignmentTarget} is defined as a constant", context.Start);
            }
        }

        /// <summary>
        /// Exit an assignment target
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context)
        {
            // The target is walked before the assigned value, so its actual type from ExitVariable
            // is already recorded when this runs.
            var type = ActualSymbols.Get(context.variable());
            var parent = context.Parent as RapidParser.AssignmentStatementContext;
            // Storing the target's base type on the value expression before that expression is
            // entered lets EnterExpression and EnterAggregate pass it down. For example, a record
            // target makes a right-hand aggregate check its components against that record.
            ExpectedSymbol.Put(parent.expression(), GetBaseType(type));
        }

        /// <summary>
        /// Enter a conditional expression - Will be expression of type boolean
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context)
        {
            // Every condition is expected to be boolean; ExitConditionalExpression checks the type
            // the condition actually got.
            ExpectedSymbol.Put(context.expression(), SymbolTable._boolean);
        }

        /// <summary>
        /// Enter an expression
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterExpression([NotNull] RapidParser.ExpressionContext context)
        {
            // Starts from the type this expression is expected to have, which every child inherits
            // unless it is a comparison.
            IRapidType type = ExpectedSymbol.Get(context);
            // The operands of a comparison are not themselves boolean, so their expected type
            // comes from the types already recorded for them.
            if (context.GE() != null || context.LE() != null || context.LT() != null || context.GT() != null || context.NOTEQUAL() != null || context.EQUAL() != null)
            {
                IRapidType prev = null;
                bool allUndefined = true;
                foreach (var exp in context.expression())
                {
                    // The last operand recorded with a type other than void or undefined wins, and
                    // null entries are ignored. For example, operands recorded as undefined and
                    // num yield num.
                    var actualExp = ActualSymbols.Get(exp);
                    allUndefined &= actualExp == SymbolTable._undefined;
                    if (actualExp != null && actualExp != SymbolTable._void && actualExp != SymbolTable._undefined)
                    {
                        prev = actualExp;
                    }
                }
                // R230 is raised only when every operand is recorded as exactly undefined. R227 is
                // raised when at least one is not, but none gives a usable type.
                if (allUndefined)
                {
                    ErrorMessageFactory.Create("R230", "All variables in compare are of type undefined", context.Start);
                }
                else
                {
                    if (prev == null)
                    {
                        ErrorMessageFactory.Create("R227", "Not possible to infer type of compare", context.Start);
                    }
                }
                if (prev != type)
                {
                    // From here on the operands are expected to have that operand type, or null,
                    // rather than the boolean the comparison as a whole is expected to be.
                    type = prev;
                }
            }
            if (context.expression() != null)
            {
                // Each direct sub-expression gets the same expected type, which may be null.
                foreach (var child in context.expression())
                {
                    ExpectedSymbol.Put(child, type);
                }
            }
        }

        /// <summary>
        /// Enter an aggregation
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterAggregate([NotNull] RapidParser.AggregateContext context)
        {
            // The expected type is read from the node two levels above the aggregate, not from the
            // aggregate itself, so it must have been stored on that ancestor.
            var parent = context.Parent.Parent;
            IRapidType type = ExpectedSymbol.Get(parent);
            var recordSymbol = type as RecordSymbol;
            if (recordSymbol == null)
            {
                ArrayType arrayType = type as ArrayType;
                if (arrayType != null)
                {
                    IRapidType expectedType = null;
                    // Each element of a one-dimensional array is expected to be the element type.
                    // A deeper array expects arrays with one dimension less. For example, num with
                    // 2 dimensions makes each element a num array with 1 dimension, whose own
                    // elements are num.
                    if (arrayType.ArrayDim == 1)
                    {
                        expectedType = arrayType.RapidType;
                    }
                    else
                    {
                        expectedType = new ArrayType(arrayType.RapidType, arrayType.ArrayDim - 1);

                    }
                    foreach (var exp in context.expression())
                    {
                        ExpectedSymbol.Put(exp, GetBaseType(expectedType));
                    }
                }
                // When the expected type is neither a record nor an array, the components get no
                // expectations.
                return;
            }
            // A wrong component count is reported, but components are still paired with members
            // below.
            if (context.expression().Count() != recordSymbol.GetMembers().Count)
            {
                ErrorMessageFactory.Create("R207", $"Wrong number of components in aggregate at line {context.Start.Line}", context.Start);

            }
            int count = 0;
            for (int i = 0; i < recordSymbol.GetMembers().Count; i++)
            {
                // Pairs the n-th expression with the n-th member in GetMembers' enumeration order.
                // count advances only while expressions remain, so extra members get nothing. For
                // example, 2 expressions for 3 members type only the first two.
                var exp = context.expression().Skip(count).FirstOrDefault();
                if (exp != null)
                {
                    ExpectedSymbol.Put(exp, GetBaseType(recordSymbol.GetMembers().Skip(count++).FirstOrDefault().Value.RapidType));
                }
            }
        }

        /// <summary>
        /// Exit a variable
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitVariable([NotNull] RapidParser.VariableContext context)
        {
            Symbol symbol = null;
            // A nested variable means component access. The record's type was recorded when the
            // inner variable exited, because the inner node exits first.
            if (context.variable() != null)
            {
                IRapidType obj = ActualSymbols.Get(context.variable());
                // An undefined record quietly makes its component undefined, since the record
                // itself was already reported.
                if (obj != null && obj.TypeIndex == SymbolTable.tUndefined)
                {
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                RecordSymbol recordSymbol = obj as RecordSymbol;
                if (recordSymbol == null)
                {
                    string text = context.variable().GetText();
                    ErrorMessageFactory.Create("R208", $"Variable: '{text}' is used as a record type but is not declared as a record", context.Start);
                    // Void marks an expression type that is known to be wrong, as opposed to
                    // undefined, which marks an unknown name.
                    ActualSymbols.Put(context, SymbolTable._void);
                    return;
                }
                // A component missing from the record leaves symbol null, and the shared code
                // below then reports the full component text as undefined.
                symbol = recordSymbol.Resolve(context.IDENTIFIER().GetText());

            }
            else if (context.expression() != null && context.expression().Length > 0)
            {
                // More than three indices are reported, but the lookup continues.
                if (context.expression().Length > 3)
                {
                    ErrorMessageFactory.Create("R209", $"Only support arrays of 1, 2 or 3 dimensions", context.Start);
                }
                var name = context.IDENTIFIER().GetText();
                symbol = _currentScope.Resolve(name);
                if (symbol == null)
                {
                    ErrorMessageFactory.Create("R210", $"Symbol: '{name}' is not defined", context.Start);
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                ArrayType arrayType = symbol.RapidType as ArrayType;
                // A non-array symbol used with indices is reported and then falls through to the
                // end, where the symbol's own type is recorded.
                if (arrayType == null)
                {
                    ErrorMessageFactory.Create("R211", $"Varible is used as array but is not array", context.Start);
                }
                else
                {
                    // The number of indices must equal the array's dimension count, but the
                    // element type is recorded either way. For example, a num array with 2
                    // dimensions used with 1 index gives R212 and type num.
                    if (arrayType.ArrayDim != context.expression().Length)
                    {
                        ErrorMessageFactory.Create("R212", $"not correct index of array variable", context.Start);
                    }
                    ActualSymbols.Put(context, arrayType.RapidType);
                    return;
                }
            }
            else
            {
                // A plain name is resolved in the current scope, which includes for-loop
                // variables.
                symbol = _currentScope.Resolve(context.IDENTIFIER().GetText());
            }

            if (symbol == null)
            {
                var text = context.GetText();
                ActualSymbols.Put(context, SymbolTable._undefined);
                // Each spelling is reported once, ignoring case. For example, "Foo" and then "FOO"
                // give a single R213, while both uses record undefined.
                if (!_missingSymbols.Contains(text.ToLower()))
                {
                    ErrorMessageFactory.Create("R213", $"Variable '{context.GetText()}' is not defined in current scope", context.Start);
                    _missingSymbols.Add(text.ToLower());
                }
                return;
            }
            ActualSymbols.Put(context, symbol.RapidType);
        }

        /// <summary>
        /// Enter a literal
        /// </summary>
        /// <param name="context">The context</param>
        public override void EnterLiteral([NotNull] RapidParser.LiteralContext context)
        {
            // The checks are independent. A literal with none of these three tokens gets no
            // recorded type.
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
        /// Exit function call
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitFunctionCall([NotNull] RapidParser.FunctionCallContext context)
        {
            var name = context.functionName.Text;
            var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
            // The name check, ignoring case, guards against popping a checker that was never
            // pushed for this call, as in the R228 case. The result is then undefined and the
            // stack is left as it was.
            if (checker == null || !checker.RoutineName.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                ActualSymbols.Put(context, SymbolTable._undefined);
                return;
            }
            RoutineCallCheckerStack.Pop();
            // Parameters that no argument filled are reported here, after all arguments have been
            // walked.
            if (!checker.HaveAllArgumentsBeenSupplied())
            {
                ErrorMessageFactory.Create("R214", "Missing argument", context.Start);
            }
            var functionName = context.functionName.Text;
            // The name is resolved again to read the result type. For a placeholder defined in
            // EnterFunctionCall, the type is undefined, so the call's type is undefined too.
            var function = _currentScope.Resolve(functionName) as RoutineSymbol;
            ActualSymbols.Put(context, function.RapidType);
        }

        /// <summary>
        /// Exit a for Statement
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitForStatement([NotNull] RapidParser.ForStatementContext context)
        {
            // Leaves the ForScope entered in EnterForStatement, so the loop variable is no longer
            // visible.
            _currentScope = _currentScope.GetEnclosingScope();
        }

        /// <summary>
        /// Exit a primary
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitPrimary([NotNull] RapidParser.PrimaryContext context)
        {
            // A primary takes the type recorded for its first child.
            var type = ActualSymbols.Get(context.children[0]);
            ActualSymbols.Put(context, type);
        }

        /// <summary>
        /// exit an expression
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitExpression([NotNull] RapidParser.ExpressionContext context)
        {
            // Unary minus on a non-num is reported, and the recorded type is that of subtracting
            // the operand from itself, or undefined when the operand has no type.
            if (context.unaryMinus != null)
            {
                var type = ActualSymbols.Get(context.expression().First());
                if (type == null || type.TypeIndex != SymbolTable.tNum)
                {
                    ErrorMessageFactory.Create("R215", $"unaryMinus not allowed on other types than num at line {context.Start.Line}", context.Start);
                    ActualSymbols.Put(context, type == null ? SymbolTable._undefined : _symbolTable.SUB(type, type));
                    return;
                }
                else
                {
                    // A num operand keeps its type under unary minus.
                    ActualSymbols.Put(context, type);
                    return;
                }
            }
            if (context.primary() != null)
            {
                // An expression wrapping a primary takes the primary's type unchanged.
                var type = ActualSymbols.Get(context.primary());
                ActualSymbols.Put(context, type);
                return;
            }
            if (context.AND() != null || context.OR() != null || context.XOR() != null)
            {
                // Operands are checked in order and the first failure decides the result. For
                // example, a num left operand with an undefined right one gives void, while an
                // undefined left operand gives undefined.
                foreach (var child in context.expression())
                {
                    var type = ActualSymbols.Get(child);
                    if (type == SymbolTable._undefined)
                    {
                        ActualSymbols.Put(context, SymbolTable._undefined);
                        return;
                    }
                    if (type != SymbolTable._boolean)
                    {
                        ActualSymbols.Put(context, SymbolTable._void);
                        return;
                    }
                }
                // Only when every operand is exactly boolean is the result boolean.
                ActualSymbols.Put(context, SymbolTable._boolean);
                return;
            }
            if (context.GE() != null || context.LE() != null || context.LT() != null || context.GT() != null || context.NOTEQUAL() != null || context.EQUAL() != null)
            {
                var exp1 = context.expression().First();
                var type = ActualSymbols.Get(exp1);
                var exp2 = context.expression().Skip(1).First();
                var type2 = ActualSymbols.Get(exp2);
                // The comparison's result type is left to the table's Compare, which receives both
                // operand types even when one is null or undefined.
                var retType = _symbolTable.Compare(type, type2);
                ActualSymbols.Put(context, retType);
                return;
            }
            if (context.NOT() != null)
            {
                var exp = context.expression().First();
                var type = ActualSymbols.Get(exp);
                // NOT on a boolean gives boolean. On a missing or undefined operand it gives
                // undefined, and on anything else it gives void.
                if (type != null && type.TypeIndex == SymbolTable.tBOOLEAN)
                {
                    ActualSymbols.Put(context, SymbolTable._boolean);
                    return;
                }
                if (type == null || type.TypeIndex == SymbolTable.tUndefined)
                {
                    ActualSymbols.Put(context, SymbolTable._undefined);
                    return;
                }
                ActualSymbols.Put(context, SymbolTable._void);
                return;
            }
            if (context.RPAREN() != null)
            {
                // A parenthesised expression takes the type of its inner expression.
                var type = ActualSymbols.Get(context.expression().FirstOrDefault());
                ActualSymbols.Put(context, type);
                return;
            }
            // all the other operators ADD, MUL, SUB, DIV, DIV2,MOD and concat will add an arithemetic operation and concatenation ON STRINGS
            {
                // The remaining forms are taken to be binary, so the first two sub-expressions are
                // read as the left and right operands.
                var exp1 = context.expression().First();
                var type1 = ActualSymbols.Get(exp1);
                var exp2 = context.expression().Skip(1).First();
                var type2 = ActualSymbols.Get(exp2);
                if (context.ADD() != null)
                {
                    // Result types of the arithmetic operations come entirely from the table's
                    // methods, including any string concatenation that ADD accepts.
                    var retType = _symbolTable.ADD(type1, type2);
                    ActualSymbols.Put(context, retType);
                    return;
                }
                if (context.MUL() != null)
                {
                    var retType = _symbolTable.MUL(type1, type2);
                    ActualSymbols.Put(context, retType);
                    return;
                }
                if (context.SUB() != null)
                {
                    var retType = _symbolTable.SUB(type1, type2);
                    ActualSymbols.Put(context, retType);
                    return;
                }
                if (context.DIV() != null || context.DIV2() != null)
                {
                    // DIV and DIV2 share one rule for their result type.
                    var retType = _symbolTable.DIV(type1, type2);
                    ActualSymbols.Put(context, retType);
                    return;
                }
                if (context.MOD() != null)
                {
                    var retType = _symbolTable.MOD(type1, type2);
                    ActualSymbols.Put(context, retType);
                    return;
                }

                // An operator not handled above yields void.
                ActualSymbols.Put(context, SymbolTable._void);

                return;
            }

        }

        /// <summary>
        ///  Exit a conditional expression
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context)
        {
            var type = ActualSymbols.Get(context.expression());
            if (type == null)
            {
                // A condition with no recorded type stops the whole walk with an exception rather
                // than a reported error.
                throw new Exception("ddd");
            }
            else
            {
                if (type == SymbolTable._undefined)
                {
                    // An undefined condition gets its own message, because the cause is usually a
                    // name reported earlier.
                    ErrorMessageFactory.Create("R226", $"Expected to find a boolean expresssion, but found undefined expression. Is symbol defined?", context.Start);
                }
                else if (type != SymbolTable._boolean)
                {
                    ErrorMessageFactory.Create("R216", $"Expected to find a boolean expresssion, but found expression of type '{type.ToString()}'", context.Start);
                }
            }
        }

        /// <summary>
        ///  Exit an aggregate
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitAggregate([NotNull] RapidParser.AggregateContext context)
        {
            var parent = context.Parent.Parent;
            IRapidType expectedType = ExpectedSymbol.Get(parent);
            // Without an expected type from the ancestor, the aggregate gets no recorded type.
            if (expectedType == null)
            {
                return;
            }
            if (expectedType is ArrayType)
            {
                var arrayType = expectedType as ArrayType;
                foreach (var child in context.expression())
                {
                    var childType = ActualSymbols.Get(child);
                    if (arrayType.ArrayDim == 1)
                    {
                        // In a one-dimensional array, each element's TypeIndex must equal the
                        // element type's TypeIndex. The first mismatch or untyped element makes
                        // the whole aggregate void.
                        if (childType == null || childType.TypeIndex != arrayType.RapidType.TypeIndex)
                        {
                            ActualSymbols.Put(context, SymbolTable._void);
                            return;
                        }
                    }
                    else
                    {
                        // Nested rows of a multi-dimensional array are rejected only when they are
                        // void, which happens when their own exit found a mismatch.
                        if (childType == SymbolTable._void)
                        {
                            ActualSymbols.Put(context, SymbolTable._void);
                            return;
                        }
                    }
                }
                ActualSymbols.Put(context, expectedType);
                return;
            }
            var recordSymbol = expectedType as RecordSymbol;
            // A record aggregate is checked member by member only when the counts match. With a
            // different count it becomes void, after R207 was reported on entry.
            if (recordSymbol != null && context.expression().Count() == recordSymbol.GetMembers().Count)
            {
                int count = 0;
                foreach (var member in recordSymbol.GetMembers())
                {
                    var exp = context.expression().Skip(count++).FirstOrDefault();
                    var type = ActualSymbols.Get(exp);
                    // Each component's actual type is checked against its member's declared type.
                    // Errors are reported, but the aggregate still records the record type.
                    if (!_symbolTable.CanAssignTo(type, member.Value.RapidType))
                    {
                        ErrorMessageFactory.Create("R217", $"Wrong type of record component at line {context.Start.Line}", context.Start);
                    }
                }
                ActualSymbols.Put(context, recordSymbol);
                return;
            }
            ActualSymbols.Put(context, SymbolTable._void);
        }


        /// <summary>
        /// Exit a procedure call
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitProcedureCall([NotNull] RapidParser.ProcedureCallContext context)
        {
            if (context.procedure().expression() == null)
            {
                var name = context.procedure().IDENTIFIER().GetText();
                var checker = RoutineCallCheckerStack.Count > 0 ? RoutineCallCheckerStack.Peek() : null;
                // Same name match as for function calls. An unknown procedure pushed no checker,
                // so nothing is popped.
                if (checker == null || !checker.RoutineName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                RoutineCallCheckerStack.Pop();
                // Missing arguments are reported as R218 once the checker is popped.
                if (!checker.HaveAllArgumentsBeenSupplied())
                {
                    ErrorMessageFactory.Create("R218", "Missing argument", context.Start);
                    return;
                }
            }
            else
            {
                // still pop the checker
                RoutineCallCheckerStack.Pop();
                var type = ActualSymbols.Get(context.procedure().expression());
                // The late-binding expression must be exactly string. When it has no recorded
                // type, nothing is reported.
                if (type != null && type != SymbolTable._string)
                {
                    ErrorMessageFactory.Create("R219", $"Expexcted to find a type string in procedure call late binding, but found type {type.ToString()}", context.Start);
                }
            }


        }

        /// <summary>
        /// Exit a constant declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context)
        {
            // Both types come from the initial value. The expected one was stored in
            // EnterConstantDeclaration, and either can be null if the name did not resolve or no
            // value was typed.
            var expectedType = ExpectedSymbol.Get(context.valueExp);
            var actualType = ActualSymbols.Get(context.valueExp);
            if (!_symbolTable.CanAssignTo(actualType, expectedType))
            {
                ErrorMessageFactory.Create("R220", $"Not possible to assign type {actualType} to variable of type {expectedType}", context.Start);
            }
        }

        /// <summary>
        /// Exit a variable declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context)
        {
            if (context.varPersDefinition().valueExp != null)
            {
                // Checked only when an initial value is present.
                var expectedType = ExpectedSymbol.Get(context.varPersDefinition().valueExp);
                var actualType = ActualSymbols.Get(context.varPersDefinition().valueExp);
                if (!_symbolTable.CanAssignTo(actualType, expectedType))
                {
                    ErrorMessageFactory.Create("R221", $"Not possible to assign type {actualType} to variable of type {expectedType}", context.Start);
                }
            }
        }


        /// <summary>
        /// Exit an assignment
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context)
        {
            var actualType = ActualSymbols.Get(context.expression());
            // The expected type is the target's recorded actual type, not an ExpectedSymbol entry.
            var expectedType = ActualSymbols.Get(context.assignmentTarget().variable());
            // An undefined target was already reported in ExitVariable, so the assignment is not
            // checked further.
            if (expectedType != null && expectedType.TypeIndex == SymbolTable.tUndefined)
            {
                return;
            }
            // An undefined value is skipped only when its whole text matches a name already
            // reported missing. Other undefined values still go to CanAssignTo.
            if (actualType != null && actualType.TypeIndex == SymbolTable.tUndefined && _missingSymbols.Contains(context.expression().GetText().ToLower()))
            {
                return;
            }

            if (!_symbolTable.CanAssignTo(actualType, expectedType))
            {
                ErrorMessageFactory.Create("R222", $"Not possible to assign type {actualType} to variable'{context.assignmentTarget().GetText()}' of type {expectedType}", context.Start);
            }
        }
        /// <summary>
        /// Exit a persistent declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context)
        {
            if (context.varPersDefinition().valueExp != null)
            {
                // Outside module level, EnterPersistentDeclaration stored no expected type, so
                // null is passed here as the expected type.
                var expectedType = ExpectedSymbol.Get(context.varPersDefinition().valueExp);
                var actualType = ActualSymbols.Get(context.varPersDefinition().valueExp);
                if (!_symbolTable.CanAssignTo(actualType, expectedType))
                {
                    ErrorMessageFactory.Create("R223", $"Not possible to assign type {actualType} to variable of type {expectedType}", context.Start);
                }
            }
        }


        /// <summary>
        /// Exit a module declaration
        /// </summary>
        /// <param name="context">The context</param>
        public override void ExitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            // Steps out of the module scope, back to the scope the walk started in.
            _currentScope = _currentScope.GetEnclosingScope();
        }
    }
}
