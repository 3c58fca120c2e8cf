using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="RapidParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.7.1")]
[System.CLSCompliant(false)]
public interface IRapidListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.typeDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTypeDefinition([NotNull] RapidParser.TypeDefinitionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.typeDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTypeDefinition([NotNull] RapidParser.TypeDefinitionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.dataType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDataType([NotNull] RapidParser.DataTypeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.dataType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDataType([NotNull] RapidParser.DataTypeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.recordDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.recordDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.dataDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDataDeclaration([NotNull] RapidParser.DataDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.dataDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDataDeclaration([NotNull] RapidParser.DataDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.variableDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.variableDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.varPersDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVarPersDefinition([NotNull] RapidParser.VarPersDefinitionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.varPersDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVarPersDefinition([NotNull] RapidParser.VarPersDefinitionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.persistentDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.persistentDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.constantDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.constantDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.aliasDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.aliasDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterExpression([NotNull] RapidParser.ExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitExpression([NotNull] RapidParser.ExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.primary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPrimary([NotNull] RapidParser.PrimaryContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.primary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPrimary([NotNull] RapidParser.PrimaryContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.aggregate"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAggregate([NotNull] RapidParser.AggregateContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.aggregate"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAggregate([NotNull] RapidParser.AggregateContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.variable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVariable([NotNull] RapidParser.VariableContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.variable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVariable([NotNull] RapidParser.VariableContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLiteral([NotNull] RapidParser.LiteralContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLiteral([NotNull] RapidParser.LiteralContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.statement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStatement([NotNull] RapidParser.StatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.statement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStatement([NotNull] RapidParser.StatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.simpleStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSimpleStatement([NotNull] RapidParser.SimpleStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.simpleStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSimpleStatement([NotNull] RapidParser.SimpleStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.compoundStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCompoundStatement([NotNull] RapidParser.CompoundStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.compoundStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCompoundStatement([NotNull] RapidParser.CompoundStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.label"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLabel([NotNull] RapidParser.LabelContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.label"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLabel([NotNull] RapidParser.LabelContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.assignmentStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.assignmentStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.assignmentTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.assignmentTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunctionCall([NotNull] RapidParser.FunctionCallContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.functionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunctionCall([NotNull] RapidParser.FunctionCallContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProcedureCall([NotNull] RapidParser.ProcedureCallContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProcedureCall([NotNull] RapidParser.ProcedureCallContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedure"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProcedure([NotNull] RapidParser.ProcedureContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedure"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProcedure([NotNull] RapidParser.ProcedureContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureArgumentList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProcedureArgumentList([NotNull] RapidParser.ProcedureArgumentListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureArgumentList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProcedureArgumentList([NotNull] RapidParser.ProcedureArgumentListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.firstProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFirstProcedureArgument([NotNull] RapidParser.FirstProcedureArgumentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.firstProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFirstProcedureArgument([NotNull] RapidParser.FirstProcedureArgumentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProcedureArgument([NotNull] RapidParser.ProcedureArgumentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProcedureArgument([NotNull] RapidParser.ProcedureArgumentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.requiredProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.requiredProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.optionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.optionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.conditionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConditionalProcedureArgument([NotNull] RapidParser.ConditionalProcedureArgumentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.conditionalProcedureArgument"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConditionalProcedureArgument([NotNull] RapidParser.ConditionalProcedureArgumentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.gotoStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterGotoStatement([NotNull] RapidParser.GotoStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.gotoStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitGotoStatement([NotNull] RapidParser.GotoStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.returnStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterReturnStatement([NotNull] RapidParser.ReturnStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.returnStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitReturnStatement([NotNull] RapidParser.ReturnStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.raiseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRaiseStatement([NotNull] RapidParser.RaiseStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.raiseStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRaiseStatement([NotNull] RapidParser.RaiseStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.exitStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterExitStatement([NotNull] RapidParser.ExitStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.exitStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitExitStatement([NotNull] RapidParser.ExitStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.retryStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRetryStatement([NotNull] RapidParser.RetryStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.retryStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRetryStatement([NotNull] RapidParser.RetryStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.trynextStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTrynextStatement([NotNull] RapidParser.TrynextStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.trynextStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTrynextStatement([NotNull] RapidParser.TrynextStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.connectStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConnectStatement([NotNull] RapidParser.ConnectStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.connectStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConnectStatement([NotNull] RapidParser.ConnectStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.connectTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConnectTarget([NotNull] RapidParser.ConnectTargetContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.connectTarget"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConnectTarget([NotNull] RapidParser.ConnectTargetContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.conditionalExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.conditionalExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.ifStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIfStatement([NotNull] RapidParser.IfStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.ifStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIfStatement([NotNull] RapidParser.IfStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.compactIfStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCompactIfStatement([NotNull] RapidParser.CompactIfStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.compactIfStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCompactIfStatement([NotNull] RapidParser.CompactIfStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.forStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterForStatement([NotNull] RapidParser.ForStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.forStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitForStatement([NotNull] RapidParser.ForStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.whileStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterWhileStatement([NotNull] RapidParser.WhileStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.whileStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitWhileStatement([NotNull] RapidParser.WhileStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.testStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTestStatement([NotNull] RapidParser.TestStatementContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.testStatement"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTestStatement([NotNull] RapidParser.TestStatementContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.testValue"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTestValue([NotNull] RapidParser.TestValueContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.testValue"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTestValue([NotNull] RapidParser.TestValueContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.routineDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.routineDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.parameterList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParameterList([NotNull] RapidParser.ParameterListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.parameterList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParameterList([NotNull] RapidParser.ParameterListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.firstParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFirstParameterDeclaration([NotNull] RapidParser.FirstParameterDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.firstParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFirstParameterDeclaration([NotNull] RapidParser.FirstParameterDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.nextParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNextParameterDeclaration([NotNull] RapidParser.NextParameterDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.nextParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNextParameterDeclaration([NotNull] RapidParser.NextParameterDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.optionalParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.optionalParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.parameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.parameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.functionDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.functionDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.trapDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.trapDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.errorNumberList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterErrorNumberList([NotNull] RapidParser.ErrorNumberListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.errorNumberList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitErrorNumberList([NotNull] RapidParser.ErrorNumberListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.errorNumber"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterErrorNumber([NotNull] RapidParser.ErrorNumberContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.errorNumber"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitErrorNumber([NotNull] RapidParser.ErrorNumberContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.rapidFile"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRapidFile([NotNull] RapidParser.RapidFileContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.rapidFile"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRapidFile([NotNull] RapidParser.RapidFileContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleAttributeList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterModuleAttributeList([NotNull] RapidParser.ModuleAttributeListContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleAttributeList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitModuleAttributeList([NotNull] RapidParser.ModuleAttributeListContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleAttribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterModuleAttribute([NotNull] RapidParser.ModuleAttributeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleAttribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitModuleAttribute([NotNull] RapidParser.ModuleAttributeContext context);
}
