using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="RapidParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.7.1")]
[System.CLSCompliant(false)]
public interface IRapidVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.typeDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTypeDefinition([NotNull] RapidParser.TypeDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.dataType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataType([NotNull] RapidParser.DataTypeContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.recordDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.dataDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataDeclaration([NotNull] RapidParser.DataDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.variableDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.varPersDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVarPersDefinition([NotNull] RapidParser.VarPersDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.persistentDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.constantDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.aliasDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpression([NotNull] RapidParser.ExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.primary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitPrimary([NotNull] RapidParser.PrimaryContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.aggregate"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAggregate([NotNull] RapidParser.AggregateContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.variable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVariable([NotNull] RapidParser.VariableContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteral([NotNull] RapidParser.LiteralContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.statement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitStatement([NotNull] RapidParser.StatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.simpleStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSimpleStatement([NotNull] RapidParser.SimpleStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.compoundStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCompoundStatement([NotNull] RapidParser.CompoundStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.label"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLabel([NotNull] RapidParser.LabelContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.assignmentStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.assignmentTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionCall([NotNull] RapidParser.FunctionCallContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.procedureCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProcedureCall([NotNull] RapidParser.ProcedureCallContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.procedure"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProcedure([NotNull] RapidParser.ProcedureContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.procedureArgumentList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProcedureArgumentList([NotNull] RapidParser.ProcedureArgumentListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.firstProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFirstProcedureArgument([NotNull] RapidParser.FirstProcedureArgumentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.procedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProcedureArgument([NotNull] RapidParser.ProcedureArgumentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.requiredProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.optionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.conditionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConditionalProcedureArgument([NotNull] RapidParser.ConditionalProcedureArgumentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.gotoStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitGotoStatement([NotNull] RapidParser.GotoStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.returnStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitReturnStatement([NotNull] RapidParser.ReturnStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.raiseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRaiseStatement([NotNull] RapidParser.RaiseStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.exitStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExitStatement([NotNull] RapidParser.ExitStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.retryStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRetryStatement([NotNull] RapidParser.RetryStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.trynextStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTrynextStatement([NotNull] RapidParser.TrynextStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.connectStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConnectStatement([NotNull] RapidParser.ConnectStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.connectTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConnectTarget([NotNull] RapidParser.ConnectTargetContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.conditionalExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.ifStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitIfStatement([NotNull] RapidParser.IfStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.compactIfStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCompactIfStatement([NotNull] RapidParser.CompactIfStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.forStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitForStatement([NotNull] RapidParser.ForStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.whileStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitWhileStatement([NotNull] RapidParser.WhileStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.testStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTestStatement([NotNull] RapidParser.TestStatementContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.testValue"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTestValue([NotNull] RapidParser.TestValueContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.routineDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.parameterList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitParameterList([NotNull] RapidParser.ParameterListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.firstParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFirstParameterDeclaration([NotNull] RapidParser.FirstParameterDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.nextParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNextParameterDeclaration([NotNull] RapidParser.NextParameterDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.optionalParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.parameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.procedureDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.functionDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.trapDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.errorNumberList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitErrorNumberList([NotNull] RapidParser.ErrorNumberListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.errorNumber"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitErrorNumber([NotNull] RapidParser.ErrorNumberContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.rapidFile"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRapidFile([NotNull] RapidParser.RapidFileContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.moduleDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.moduleAttributeList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitModuleAttributeList([NotNull] RapidParser.ModuleAttributeListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="RapidParser.moduleAttribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitModuleAttribute([NotNull] RapidParser.ModuleAttributeContext context);
}
