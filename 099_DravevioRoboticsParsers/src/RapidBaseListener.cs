namespace Dravevio.Robotics.Parsers {
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

/// <summary>
/// This class provides an empty implementation of <see cref="IRapidListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.7.1")]
[System.CLSCompliant(false)]
public class RapidBaseListener : IRapidListener {
	/// <summary>
	/// Enter a parse tree produced by the <c>typeDefinition</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTypeDefinition([NotNull] RapidParser.TypeDefinitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>typeDefinition</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTypeDefinition([NotNull] RapidParser.TypeDefinitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.dataType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDataType([NotNull] RapidParser.DataTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.dataType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDataType([NotNull] RapidParser.DataTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>recordDefinition</c>
	/// labeled alternative in <see cref="RapidParser.recordTypeDefinition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>recordDefinition</c>
	/// labeled alternative in <see cref="RapidParser.recordTypeDefinition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRecordDefinition([NotNull] RapidParser.RecordDefinitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>dataDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDataDeclaration([NotNull] RapidParser.DataDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>dataDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDataDeclaration([NotNull] RapidParser.DataDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>variableDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.varPersDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>variableDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.varPersDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.varPersDefinition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVarPersDefinition([NotNull] RapidParser.VarPersDefinitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.varPersDefinition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVarPersDefinition([NotNull] RapidParser.VarPersDefinitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>persistentDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.varPersDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>persistentDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.varPersDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>constantDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>constantDeclaration</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>aliasDefinition</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>aliasDefinition</c>
	/// labeled alternative in <see cref="RapidParser.declaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAliasDefinition([NotNull] RapidParser.AliasDefinitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression([NotNull] RapidParser.ExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression([NotNull] RapidParser.ExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.primary"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPrimary([NotNull] RapidParser.PrimaryContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.primary"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPrimary([NotNull] RapidParser.PrimaryContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.aggregate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAggregate([NotNull] RapidParser.AggregateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.aggregate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAggregate([NotNull] RapidParser.AggregateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.variable"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable([NotNull] RapidParser.VariableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.variable"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable([NotNull] RapidParser.VariableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLiteral([NotNull] RapidParser.LiteralContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.literal"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLiteral([NotNull] RapidParser.LiteralContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatement([NotNull] RapidParser.StatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatement([NotNull] RapidParser.StatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.simpleStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSimpleStatement([NotNull] RapidParser.SimpleStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.simpleStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSimpleStatement([NotNull] RapidParser.SimpleStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.compoundStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCompoundStatement([NotNull] RapidParser.CompoundStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.compoundStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCompoundStatement([NotNull] RapidParser.CompoundStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.label"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLabel([NotNull] RapidParser.LabelContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.label"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLabel([NotNull] RapidParser.LabelContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>AssignmentStatement</c>
	/// labeled alternative in <see cref="RapidParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>AssignmentStatement</c>
	/// labeled alternative in <see cref="RapidParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAssignmentStatement([NotNull] RapidParser.AssignmentStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.assignmentTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.assignmentTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAssignmentTarget([NotNull] RapidParser.AssignmentTargetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.functionCall"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunctionCall([NotNull] RapidParser.FunctionCallContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.functionCall"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunctionCall([NotNull] RapidParser.FunctionCallContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureCall"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedureCall([NotNull] RapidParser.ProcedureCallContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureCall"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedureCall([NotNull] RapidParser.ProcedureCallContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedure([NotNull] RapidParser.ProcedureContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedure([NotNull] RapidParser.ProcedureContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureArgumentList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedureArgumentList([NotNull] RapidParser.ProcedureArgumentListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureArgumentList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedureArgumentList([NotNull] RapidParser.ProcedureArgumentListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.firstProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFirstProcedureArgument([NotNull] RapidParser.FirstProcedureArgumentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.firstProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFirstProcedureArgument([NotNull] RapidParser.FirstProcedureArgumentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedureArgument([NotNull] RapidParser.ProcedureArgumentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedureArgument([NotNull] RapidParser.ProcedureArgumentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.requiredProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.requiredProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.optionalProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.optionalProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.conditionalProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConditionalProcedureArgument([NotNull] RapidParser.ConditionalProcedureArgumentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.conditionalProcedureArgument"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConditionalProcedureArgument([NotNull] RapidParser.ConditionalProcedureArgumentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.gotoStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGotoStatement([NotNull] RapidParser.GotoStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.gotoStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGotoStatement([NotNull] RapidParser.GotoStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.returnStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterReturnStatement([NotNull] RapidParser.ReturnStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.returnStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitReturnStatement([NotNull] RapidParser.ReturnStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.raiseStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRaiseStatement([NotNull] RapidParser.RaiseStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.raiseStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRaiseStatement([NotNull] RapidParser.RaiseStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.exitStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExitStatement([NotNull] RapidParser.ExitStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.exitStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExitStatement([NotNull] RapidParser.ExitStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.retryStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRetryStatement([NotNull] RapidParser.RetryStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.retryStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRetryStatement([NotNull] RapidParser.RetryStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.trynextStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTrynextStatement([NotNull] RapidParser.TrynextStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.trynextStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTrynextStatement([NotNull] RapidParser.TrynextStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.connectStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConnectStatement([NotNull] RapidParser.ConnectStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.connectStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConnectStatement([NotNull] RapidParser.ConnectStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.connectTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConnectTarget([NotNull] RapidParser.ConnectTargetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.connectTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConnectTarget([NotNull] RapidParser.ConnectTargetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.conditionalExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.conditionalExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConditionalExpression([NotNull] RapidParser.ConditionalExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.ifStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIfStatement([NotNull] RapidParser.IfStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.ifStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIfStatement([NotNull] RapidParser.IfStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.compactIfStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCompactIfStatement([NotNull] RapidParser.CompactIfStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.compactIfStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCompactIfStatement([NotNull] RapidParser.CompactIfStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.forStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterForStatement([NotNull] RapidParser.ForStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.forStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitForStatement([NotNull] RapidParser.ForStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.whileStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWhileStatement([NotNull] RapidParser.WhileStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.whileStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWhileStatement([NotNull] RapidParser.WhileStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.testStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTestStatement([NotNull] RapidParser.TestStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.testStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTestStatement([NotNull] RapidParser.TestStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.testValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTestValue([NotNull] RapidParser.TestValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.testValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTestValue([NotNull] RapidParser.TestValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.routineDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.routineDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRoutineDeclaration([NotNull] RapidParser.RoutineDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.parameterList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameterList([NotNull] RapidParser.ParameterListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.parameterList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameterList([NotNull] RapidParser.ParameterListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.firstParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFirstParameterDeclaration([NotNull] RapidParser.FirstParameterDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.firstParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFirstParameterDeclaration([NotNull] RapidParser.FirstParameterDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.nextParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNextParameterDeclaration([NotNull] RapidParser.NextParameterDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.nextParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNextParameterDeclaration([NotNull] RapidParser.NextParameterDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.optionalParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.optionalParameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptionalParameterDeclaration([NotNull] RapidParser.OptionalParameterDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.parameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.parameterDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameterDeclaration([NotNull] RapidParser.ParameterDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.procedureDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.procedureDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.functionDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.functionDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.trapDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.trapDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTrapDeclaration([NotNull] RapidParser.TrapDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.errorNumberList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterErrorNumberList([NotNull] RapidParser.ErrorNumberListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.errorNumberList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitErrorNumberList([NotNull] RapidParser.ErrorNumberListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.errorNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterErrorNumber([NotNull] RapidParser.ErrorNumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.errorNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitErrorNumber([NotNull] RapidParser.ErrorNumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.rapidFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRapidFile([NotNull] RapidParser.RapidFileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.rapidFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRapidFile([NotNull] RapidParser.RapidFileContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleAttributeList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterModuleAttributeList([NotNull] RapidParser.ModuleAttributeListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleAttributeList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitModuleAttributeList([NotNull] RapidParser.ModuleAttributeListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="RapidParser.moduleAttribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterModuleAttribute([NotNull] RapidParser.ModuleAttributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="RapidParser.moduleAttribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitModuleAttribute([NotNull] RapidParser.ModuleAttributeContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace Dravevio.Robotics.Parsers
