/*
 * Defines an Irony grammar whose constructor builds terminals, then non-terminals, then wires
 * their rules from declarations through expressions, statements and routines, and finally sets
 * reserved words, operator precedence, punctuation and the root. Every rule is assigned inside the
 * one constructor, and a non-terminal can be used before its rule is set, because Irony resolves
 * the rule graph only after construction. The grammar is case-insensitive, so keywords written in
 * upper or lower case match alike. Parsing starts at the routine declaration list, so the accepted
 * text is a sequence of PROC, FUNC and TRAP declarations. The one override changes how the scanner
 * treats the backslash character.
 */
using System.Linq;
using Irony.Parsing;
using Irony.Interpreter.Ast;

namespace Parsers.Irc5Cc
{
	/// <summary>
	/// Grammar for a structured language with records, typed data declarations, routines with
	/// optional and conditional arguments, and error, undo and backward handlers.
	/// </summary>
	public class RapidGrammar : Grammar
	{
		/// <summary>
		/// Passing false to the base constructor makes matching case-insensitive, which is why
		/// keywords are mixed freely below, for example "PROC" beside "endfor", "pers" beside
		/// "VAR"; "If", "IF" and "if" all match the same term.
		/// </summary>
		public RapidGrammar() : base(false)
		{
			#region declarations
			
			// Literal terminals reuse Irony's C# factories, so string, char and numeric literals
			// follow C# lexical rules, for example "text", 'c', 3.5 or 1e3.
			var stringLiteral	= TerminalFactory.CreateCSharpString("StringLiteral");
			var charLiteral 	= TerminalFactory.CreateCSharpChar("CharLiteral");
			var number			= TerminalFactory.CreateCSharpNumber("Number");
			var identifier		= TerminalFactory.CreateCSharpIdentifier("Identifier");
			
			// Comments start at "!" and run to the end of the line; any of the listed characters
			// ends the comment.
			var singleLineComment = new CommentTerminal("SingleLineComment", "!", "\r", "\n", "₅", "\u2028", "\u2029");
			
			// Adding the comment terminal to NonGrammarTerminals lets it appear between any tokens
			// without being named in any rule; it never reaches the parse tree.
			NonGrammarTerminals.Add(singleLineComment);
			
			#endregion
			
			#region misc. symbols.
			
			var colon = ToTerm(":", "colon");
			var semi = ToTerm(";", "semi");
			var dot = ToTerm(".", "dot");
			var comma = ToTerm(",", "comma");
			var qmark = ToTerm("?", "qmark");
			var qmarkOpt = new NonTerminal("qmark_opt");
			qmarkOpt.Rule = Empty | qmark;
			var leftCurly = ToTerm("{");
			var rightCurly = ToTerm("}");
			var lpar = ToTerm("(");
			var rpar = ToTerm(")");
			var goto_ = ToTerm("goto");
			var leftCorner = ToTerm("[");
			var rightCorner = ToTerm("]");
			
			var assignment = ToTerm(":=");
			
			var backslash = ToTerm("\\");
			var percent = ToTerm("%");
			
			#endregion
			
			#region nonterminals
			
			var local = new NonTerminal("local");
			// The optional "local" prefix matches nothing or the word local, used both on data
			// declarations and on PROC and FUNC declarations.
			local.Rule = "local" | Empty;
			
			var typeDefinition = new NonTerminal("TypeDefinition");
			var recordDefinition = new NonTerminal("RecordDefinition");
			var recordComponentList = new NonTerminal("RecordComponentList");
			var recordComponentDefinition = new NonTerminal("RecordComponentDefinition");
			var aliasDefinition = new NonTerminal("AliasDefinition");
			
			var dataDeclaration = new NonTerminal("DataDeclaration");
			var dataDeclarationList = new NonTerminal("dataDeclarationList");
			var moduleDataDeclaration = new NonTerminal("moduleDataDeclaration");
			
			var dimList = new NonTerminal("dimList");
			var dimListContent = new NonTerminal("dimListContent");
			var dimListContent_opt = new NonTerminal("dimListContent_opt");
			
			 var varDeclaration = new NonTerminal("varDeclaration");
			 var persDeclaration = new NonTerminal("persDeclaration");
			 var constDeclaration = new NonTerminal("constDeclaration");

			// The second constructor argument is the name Irony uses in error messages, so a
			// missing operator is reported as "operator" rather than as the rule name.
			var op = new NonTerminal("bin_op", "operator");
			// Only the binary and unary expression non-terminals carry an AST node type; the
			// others have none set here.
			var binExpr = new NonTerminal("bin_op_expression", typeof(BinaryOperationNode));
			var primaryExpr = new NonTerminal("primary_expression");
			var parenthesizedExpr = new NonTerminal("parenthesized_expression");
			
			var notOp = new NonTerminal("not_operator");
			
			var literal = new NonTerminal("literal");
			var variable = new NonTerminal("variable");
			var variableTail = new NonTerminal("variableTail");
			var variableTail_opt = new NonTerminal("variableTail_opt");
			
			var variableElement = new NonTerminal("variableElement");
			var variableElementPart = new NonTerminal("variableElementPart");
			var variableElementPart_opt = new NonTerminal("variableElementPart_opt");
			
			var aggregate = new NonTerminal("aggregate");
			var aggregatePart = new NonTerminal("aggregatePart");
			var aggregatePart_opt = new NonTerminal("aggregatePart_opt");
			
			var functionCall = new NonTerminal("functionCall");
			
			var argumentList = new NonTerminal("argumentList");
			var firstFuncArg = new NonTerminal("firstFuncArg");
			var funcArg_opt = new NonTerminal("funcArg_opt");
			var funcArg = new NonTerminal("funcArg");
			
			var namedFuncArg = new NonTerminal("namedFuncArg");
			var requiredArg = new NonTerminal("requiredArg");
			var optionalArg = new NonTerminal("optionalArg");
			var optionalArg_opt = new NonTerminal("optionalArg_opt");
			var conditionalArg = new NonTerminal("conditionalArg");
			
			var expression = new NonTerminal("Expression");
			
			var declarationEnd = new NonTerminal("declarationEnd");
			
			var unaryExpr = new NonTerminal("unary_expression", typeof(UnaryOperationNode));
			var unaryOperator = new NonTerminal("unary_operator");
			var expressionOpt = new NonTerminal("expressionOpt");
			
			var statement = new NonTerminal("statement");
			var label = new NonTerminal("label");
			var statementList = new NonTerminal("statementList");
			var simpleStatement = new NonTerminal("simpleStatement");
			var compoundStatement = new NonTerminal("compoundStatement");
			
			var assignmentStatement = new NonTerminal("assignmentStatement");
			var procedureCall = new NonTerminal("procedureCall");
			var lateBoundProcedureCall = new NonTerminal("lateBoundProcedureCall");
			var gotoStatement = new NonTerminal("gotoStatement");
			var returnStatement = new NonTerminal("returnStatement");
			var raiseStatement = new NonTerminal("raiseStatement");
			var exitStatement = new NonTerminal("exitStatement");
			var retryStatement = new NonTerminal("retryStatement");
			var trynextStatement = new NonTerminal("trynextStatement");
			var connectStatement = new NonTerminal("connectStatement");
			
			var ifStatement = new NonTerminal("ifStatement");
			var elseIfStatementOpt = new NonTerminal("elseIfStatementOpt");
			var elseIfStatement = new NonTerminal("elseIfStatement");
			var elseStatementOpt = new NonTerminal("elseStatementOpt");
			var elseStatement = new NonTerminal("elseStatement");
			var compactifStatement = new NonTerminal("compactifStatement");
			
			var forStatement = new NonTerminal("forStatement");
			var stepOpt = new NonTerminal("stepOpt");
			var whileStatement = new NonTerminal("whileStatement");
			var testStatement = new NonTerminal("testStatement");
			
			var routineDeclaration = new NonTerminal("routineDeclaration");
			
			var parameterList_opt = new NonTerminal("parameterList_opt");
			var parameterList = new NonTerminal("parameterList");
			var firstParamDecl = new NonTerminal("firstParamDecl");
			var nextParamDeclList = new NonTerminal("nextParamDeclList");
			var nextParamDecl = new NonTerminal("nextParamDecl");
			var optionalParamDecl = new NonTerminal("optionalParamDecl");
			var optionalParamDeclItemList = new NonTerminal("optionalParamDeclItemList");
			var optionalParamDeclItem = new NonTerminal("optionalParamDeclItem");
			var paramDeclType = new NonTerminal("paramDeclType");
			var paramDecl = new NonTerminal("paramDecl");
			var paramDimListContent = new NonTerminal("paramDimListContent");
			var paramDimListContentData = new NonTerminal("paramDimListContentData");
			var paramDimListContentDataPart = new NonTerminal("paramDimListContentDataPart");
			var paramDimListContentDataPart_opt = new NonTerminal("paramDimListContentDataPart_opt");
			var paramDimList = new NonTerminal("paramDimList");

			var backwardsHandler_opt = new NonTerminal("backwardsHandler_opt");
			var backwardsHandler = new NonTerminal("backwardsHandler");
			var errorHandler = new NonTerminal("errorHandler");
			var errorHandler_opt = new NonTerminal("errorHandler_opt");
			var undoHandler = new NonTerminal("undoHandler");
			var undoHandler_opt = new NonTerminal("undoHandler_opt");
			var procedureDeclaration = new NonTerminal("procedureDeclaration");
			var functionDeclaration = new NonTerminal("functionDeclaration");
			var trapDeclaration = new NonTerminal("trapDeclaration");

			var errorNumberList_opt = new NonTerminal("errorNumberList_opt");
			var errorNumberList = new NonTerminal("errorNumberList");
			var errorNumber = new NonTerminal("errorNumber");
			var errorNumberList_ekstra_opt = new NonTerminal("errorNumberList_ekstra_opt");

			var FuncArgAfterComma = new NonTerminal("FuncArgAfterComma");
			var defaultOpt = new NonTerminal("defaultOpt");

			var commaExpression = new NonTerminal("commaExpression");
			var commaExpressionOpt = new NonTerminal("commaExpressionOpt");

			var caseExpression = new NonTerminal("caseExpression");
			var caseExpressionOpt = new NonTerminal("caseExpressionOpt");
			
			#endregion
			
			#region rules
			
			typeDefinition.Rule = recordDefinition | aliasDefinition;
			
			// A data declaration is VAR, PERS or CONST, optionally after "local"; a "TASK" prefix
			// is also accepted for VAR and PERS but not for CONST.
			dataDeclaration.Rule = local + varDeclaration |
								   local + persDeclaration |
								   local + constDeclaration |
								   ToTerm("TASK") + varDeclaration | //Only for backward compatibility
								   ToTerm("TASK") + persDeclaration; //Only for backward compatibility
			
			// A record is RECORD name, at least one component, then ENDRECORD, for example "RECORD
			// pair num a; num b; ENDRECORD".
			recordDefinition.Rule = ToTerm("RECORD") + identifier +
									recordComponentList 
									+ ToTerm("ENDRECORD") //no need for "local"
									;
			
			// MakePlusRule requires at least one component, so a record with no components is a
			// syntax error.
			recordComponentList.Rule = MakePlusRule(recordComponentList, null, recordComponentDefinition);
			
			// Each component is a type name then a field name, ended by a semicolon.
			recordComponentDefinition.Rule = identifier + identifier + semi;

			aliasDefinition.Rule = ToTerm("ALIAS") + identifier + identifier + semi;
			
			// MakeStarRule allows zero items, so routines and traps may have no local
			// declarations.
			dataDeclarationList.Rule = MakeStarRule(dataDeclarationList, dataDeclaration);
			
			commaExpression.Rule = (comma + expression);
			commaExpressionOpt.Rule = MakeStarRule(commaExpressionOpt, commaExpression);

			dimListContent.Rule = (comma + expression);
			dimListContent_opt.Rule = MakeStarRule(dimListContent_opt, dimListContent);

			// The dimension list is either absent or braces with one or more comma-separated
			// expressions, such as {3} or {2, 4}.
			dimList.Rule = leftCurly
						 + expression
						 + dimListContent_opt
						 + rightCurly
						 | Empty;
			// A declaration ends either at the semicolon or with an initializer. Tracing "VAR num
			// count := 0;": VAR, type identifier num, name identifier count, then declarationEnd
			// with an empty dimList, := and the expression 0, then the semicolon.
			declarationEnd.Rule = dimList + semi
								| dimList + assignment + expression + semi;
			
			// The first identifier is the data type and the second the declared name; the three
			// declaration kinds differ only in the leading keyword.
			varDeclaration.Rule = ToTerm("VAR") + identifier + identifier + declarationEnd;
			persDeclaration.Rule = ToTerm("PERS") + identifier + identifier + declarationEnd;
			constDeclaration.Rule = ToTerm("CONST") + identifier + identifier + declarationEnd;
			
			#region Expressions.
			
			// The binary operator set mixes logical, comparison and arithmetic operators; their
			// binding strength comes from RegisterOperators at the end of the constructor, not
			// from this order.
			op.Rule = ToTerm("<") | "OR" | "XOR" | "AND" | "=" | "<>" | ">" | "<=" | ">=" | "+" | "-" | "*" | "/" | "MOD" | "DIV";
			
			expressionOpt.Rule = expression | Empty;
			
			// The binary rule is left-recursive and ambiguous on its own; Irony settles the
			// resulting conflicts with the registered precedences, so "a + b * c" groups as a + (b
			// * c) because * has level 6 and + level 5.
			expression.Rule = binExpr | primaryExpr | notOp;
			binExpr.Rule = expression + op + expression;
			
			// "not" applies to a primary expression only, so "not a = b" reads as (not a) = b
			// unless the operand is parenthesized.
			notOp.Rule = ToTerm("not") + primaryExpr;
			
			// A primary expression can itself be a unary expression, so stacked signs such as "-
			// -x" parse.
			primaryExpr.Rule = literal | unaryExpr | variable | functionCall | aggregate | parenthesizedExpr;
			
			unaryOperator.Rule = ToTerm("+") | "-";
			// The same "+" and "-" terms are binary or unary by position: after an operand they
			// continue a binary expression, otherwise they start a unary one.
			unaryExpr.Rule = unaryOperator + primaryExpr;
			
			parenthesizedExpr.Rule = lpar + expression + rpar;
			
			literal.Rule =  number | stringLiteral | charLiteral | "true" | "false";
			
			// A variable is a plain or indexed name followed by any number of ".field" selections,
			// for example a{1, 2}.x.y.
			variable.Rule = variableElement + variableTail_opt |
							identifier + variableTail_opt;
			
			variableTail_opt.Rule = MakeStarRule(variableTail_opt, null, variableTail);
			
			variableTail.Rule = dot + identifier;
			
			// Indexing uses braces with one or more comma-separated expressions, matching the
			// dimension syntax of declarations.
			variableElement.Rule = identifier + leftCurly + expression + variableElementPart_opt + rightCurly;
			
			variableElementPart_opt.Rule = MakeStarRule(variableElementPart_opt, null, variableElementPart);
			
			variableElementPart.Rule = comma + expression;
			
			// An aggregate is a bracketed list with at least one expression, such as [1, 2, 3];
			// empty brackets are not accepted.
			aggregate.Rule = leftCorner + expression + aggregatePart_opt + rightCorner;
			
			aggregatePart_opt.Rule = MakeStarRule(aggregatePart_opt, null, aggregatePart);
			
			aggregatePart.Rule = comma + expression;
			
			// Function calls need parentheses; procedure calls below take the same argument list
			// without them.
			functionCall.Rule = identifier + lpar + argumentList + rpar;
			
			// An argument list may be empty, which lets both "f()" and a bare "p;" parse.
			argumentList.Rule = firstFuncArg + funcArg_opt | Empty;
			
			firstFuncArg.Rule = requiredArg | conditionalArg | optionalArg;
			funcArg_opt.Rule = MakeStarRule(funcArg_opt, null, funcArg);
			FuncArgAfterComma.Rule = requiredArg | conditionalArg | optionalArg;
			// An argument after the first either follows a comma or is an optional or conditional
			// argument written directly after the previous one. Tracing "p a, b \opt;":
			// firstFuncArg is a, then ", b" is a comma argument and "\opt" is an optional argument
			// with no comma.
			funcArg.Rule = comma + FuncArgAfterComma | conditionalArg | optionalArg;
			
			// A named argument is name := expression; requiredArg tries it as well as a plain
			// expression.
			namedFuncArg.Rule = identifier + assignment + expression;
			requiredArg.Rule = namedFuncArg | expression;			
			// An optional argument is a backslash and a name, with an optional := value, for
			// example \opt or \opt := 5.
			optionalArg.Rule = backslash + identifier + optionalArg_opt;
			optionalArg_opt.Rule = assignment + expression | //though technically allowed, this is redundant, as it's the default!
			                       Empty;
			// A conditional argument passes a name with "?" and a variable, for example \opt ?
			// myVar.
			conditionalArg.Rule = backslash + identifier + ToTerm("?") + variable;
			
			#endregion
			
			#region Statements.
			
//			Instruction
//				: Label
//				| SimpleStatement
//				| CompoundStatement
//				;

			statement.Rule =  label | simpleStatement | compoundStatement;

			// Statement lists may be empty, so blocks such as "if c then endif" are valid.
			statementList.Rule = MakeStarRule(statementList, statement);

//			SimpleStatement
//				: ProcedureCall ';'
//				| AssignmentStatement ';'
//				| GotoStatement ';'
//				| ReturnStatement ';'
//				| ExitStatement ';'
//				| RetryStatement ';'
//				| TrynextStatement ';'
//				| RaiseStatement ';'
//				| ConnectStatement ';'
//				;

			simpleStatement.Rule =  assignmentStatement | procedureCall | lateBoundProcedureCall |
									gotoStatement | returnStatement | raiseStatement |
									exitStatement | retryStatement | trynextStatement | connectStatement;

//			CompoundStatement
//				: IfStatement
//				| CompactifStatement
//				| ForStatement
//				| WhileStatement
//				| TestStatement
//				;

			compoundStatement.Rule = ifStatement | compactifStatement | forStatement | whileStatement | testStatement;
			
			// A label is a name followed by a colon and counts as a statement of its own.
			label.Rule = identifier + colon;
			
			// The target is a variable, so it may be indexed or field-selected, for example a{2}.x
			// := 1;.
			assignmentStatement.Rule = variable + assignment + expression + semi;
			
			// Procedure calls take arguments without parentheses, so "Foo a, b;" parses as a call
			// of Foo with two arguments.
			procedureCall.Rule = identifier + argumentList + semi;
			
			// Here the called procedure is given by an expression between percent signs instead of
			// a fixed name, followed by the usual argument list, for example %name% a;.
			lateBoundProcedureCall.Rule = percent + expression + percent + argumentList + semi;
			
			gotoStatement.Rule = ToTerm("goto") + identifier + semi;

//			ReturnStatement
//				: 'RETURN' Expression? ';'
//				;
			returnStatement.Rule = ToTerm("return") + expressionOpt + semi;

//			RaiseStatement
//				: 'RAISE' Expression? ';'
//				;
			raiseStatement.Rule = ToTerm("raise") + expressionOpt + semi;
			
//			ExitStatement
//				: 'EXIT' ';'
//				;
			exitStatement.Rule = ToTerm("exit") + semi;

//			RetryStatement
//				: 'RETRY' ';'
//				;
			retryStatement.Rule = ToTerm("retry") + semi;

//			TrynextStatement
//				: 'TRYNEXT' ';'
//				;
			trynextStatement.Rule = ToTerm("trynext") + semi;

//			ConnectStatement
//				: 'CONNECT' variable 'WITH' Identifier ';'
//				;
			connectStatement.Rule = ToTerm("connect") + variable + "with" + identifier + semi;

//			IfStatement
//				: 'IF' Expression 'THEN' StatementList ElseIfStatementOpt ElseStatementOpt 'ENDIF'
//				;
			ifStatement.Rule = ToTerm("if") + expression + "then" + statementList + elseIfStatementOpt + elseStatementOpt + "endif";

//			ElseIfStatementOpt
//				:
//				| 'ELSEIF' Expression 'THEN' StatementList ElseIfStatementOpt
//				;
			elseIfStatementOpt.Rule = MakeStarRule(elseIfStatementOpt, elseIfStatement);
			// PreferShiftHere makes the parser continue an elseif chain instead of ending the
			// list, so an elseif attaches to the innermost open if. A compact if, "if" expression
			// and one simple statement with no then, differs from this form only in the token
			// after the condition.
			elseIfStatement.Rule = PreferShiftHere() + ToTerm("elseif") + expression + "then" + statementList;

//			ElseStatementOpt
//				: 'ELSE' StatementList
//				|
//				;
			elseStatementOpt.Rule = elseStatement | Empty;
			// The else branch is optional through elseStatementOpt and comes after all elseif
			// branches.
			elseStatement.Rule = ToTerm("else") + statementList;

//			CompactifStatement
//				: 'IF' Expression SimpleStatement
//				;
			compactifStatement.Rule = ToTerm("if") + expression + simpleStatement;
			
//			ForStatement
//				: 'FOR' Identifier 'FROM' Expression 'TO' Expression StepOpt 'DO' StatementList 'ENDFOR'
//				;
			stepOpt.Rule = "step" + expression | Empty;
			// A for loop names its counter and needs from, to, do and endfor; "step" with an
			// expression is optional, as in "for i from 1 to 10 step 2 do ... endfor".
			forStatement.Rule = ToTerm("for") + identifier + "from" + expression + "to" + expression + stepOpt + "do" + statementList + "endfor";

//			WhileStatement
//				: 'WHILE' Expression 'DO' StatementList 'ENDWHILE'
//				;
			whileStatement.Rule = ToTerm("while") + expression + "do" + statementList + "endwhile";

			// The default branch is optional and must follow every case branch.
			defaultOpt.Rule = "default" + colon + statementList | Empty;

			// A case lists one or more values separated by commas before the colon, for example
			// "case 1, 2, 3: ...", and then its statements.
			caseExpression.Rule = ToTerm("case") + expression + commaExpressionOpt + colon + statementList;
			caseExpressionOpt.Rule = MakeStarRule(caseExpressionOpt, caseExpression);

//			TestStatement
//				: 'TEST' Expression TestExpression DefaultOpt 'ENDTEST'
//				;
			testStatement.Rule = ToTerm("test") + expression + caseExpressionOpt + defaultOpt + "endtest";
			
			#endregion
			
			#region Procedures and functions.
			
//			RoutineDeclaration
//				: ProcedureDeclaration
//				| FunctionDeclaration
//				| TrapDeclaration
//				;
			routineDeclaration.Rule = procedureDeclaration | functionDeclaration | trapDeclaration;

//			ParameterList
//				: FirstParamDecl NextParamDeclList
//				;
			parameterList_opt.Rule = parameterList | Empty;
			// The first parameter has no leading comma; each later one is added through
			// nextParamDecl.
			parameterList.Rule = firstParamDecl + nextParamDeclList;

//			NextParamDeclList
//				: NextParamDecl NextParamDeclList
//				|
//				;
			nextParamDeclList.Rule = MakeStarRule(nextParamDeclList, nextParamDecl);
			// Every parameter after the first takes a leading comma and may itself be plain or
			// optional.
			nextParamDecl.Rule = comma + firstParamDecl;

//			FirstParamDecl
//				: ParamDecl
//				| OptionalParamDecl
//				;
			firstParamDecl.Rule = paramDecl | optionalParamDecl;

			// An optional parameter is a backslash then one or more alternatives joined by "|",
			// for example \num a | num b.
			optionalParamDecl.Rule = backslash + paramDecl + optionalParamDeclItemList;
			optionalParamDeclItemList.Rule = MakeStarRule(optionalParamDeclItemList, optionalParamDeclItem);
			optionalParamDeclItem.Rule = ToTerm("|") + paramDecl;

//			ParamDeclType
//				: 'VAR' | 'PERS' | 'INOUT'
//				|
//				;
			paramDeclType.Rule = ToTerm("VAR") | "pers" | "inout" | Empty;

//			ParamDecl
//				: ParamDeclType Identifier Identifier ParamDimList
//				;
			paramDecl.Rule = paramDeclType + identifier + identifier + paramDimList;

//			ParamDimListContent
//				: '{' '*' ParamDimListContentData? '}'
//				| '<DIM>'
//				;
			paramDimListContentData.Rule = leftCurly + "*" + paramDimListContentDataPart_opt + rightCurly;
			// Each further "*" inside the braces adds one open dimension, so {*, *} declares a
			// two-dimensional parameter.
			paramDimListContentDataPart.Rule = comma + "*";
			paramDimListContentDataPart_opt.Rule = MakeStarRule(paramDimListContentDataPart_opt, paramDimListContentDataPart);

			// A parameter's dimensions are either open braces made of stars or the literal token
			// "<DIM>"; paramDimList also allows neither.
			paramDimListContent.Rule = paramDimListContentData | "<DIM>";
			paramDimList.Rule = Empty | paramDimListContent;


			// Each handler is its keyword and a statement list; all three are optional, and in a
			// procedure they come in the order backward, error, undo.
			backwardsHandler.Rule = ToTerm("backward") + statementList;
			backwardsHandler_opt.Rule = backwardsHandler | Empty;
			// The error handler may be limited to a parenthesized list of error numbers or names,
			// for example error (1, ERR_X).
			errorHandler.Rule = ToTerm("error") + errorNumberList_opt + statementList;
			errorHandler_opt.Rule = errorHandler | Empty;
			undoHandler.Rule = ToTerm("undo") + statementList;
			undoHandler_opt.Rule = undoHandler | Empty;

//			ProcedureDeclaration
//				: LocalOpt 'PROC' Identifier '(' ParameterList? ')' DataDeclarationList StatementList BackwardsHandlerOpt ErrorHandlerOpt UndoHandlerOpt 'ENDPROC'
//				;
			procedureDeclaration.Rule = local + ToTerm("PROC") + identifier + lpar + parameterList_opt + rpar + dataDeclarationList + statementList + backwardsHandler_opt + errorHandler_opt + undoHandler_opt + "ENDPROC";

//			FunctionDeclaration
//				: LocalOpt 'FUNC' Identifier Identifier '(' ParameterList? ')' DataDeclarationList StatementList ErrorHandlerOpt UndoHandlerOpt 'ENDFUNC'
//				;
			functionDeclaration.Rule = local + ToTerm("FUNC") + identifier + identifier + lpar + parameterList_opt + rpar + dataDeclarationList + statementList + errorHandler_opt + undoHandler_opt + "ENDFUNC";

//			TrapDeclaration
//				: 'TRAP' Identifier DataDeclarationList StatementList ErrorHandlerOpt UndoHandlerOpt 'ENDTRAP'
//				;
			trapDeclaration.Rule = ToTerm("TRAP") + identifier + dataDeclarationList + statementList + errorHandler_opt + undoHandler_opt + "ENDTRAP";

			// An error number can be a numeric literal or an identifier naming one.
			errorNumber.Rule = number | identifier;

			errorNumberList.Rule = lpar + errorNumberList_ekstra_opt + rpar;
			errorNumberList_opt.Rule = errorNumberList | Empty;
			// The list is comma separated and needs at least one number, so an empty list of
			// the form "()" is rejected.
			errorNumberList_ekstra_opt.Rule = MakePlusRule(errorNumberList_ekstra_opt, comma, errorNumber);
			#endregion
			
			#region Modules.
			
//			Module
//				: 'MODULE' Identifier ModuleAttributeList TypeDefinitionList DataDeclarationList RoutineDeclarationList 'ENDMODULE'
//				;
			
			var module = new NonTerminal("module");
			
			var moduleContent = new NonTerminal("moduleContent");
			var moduleAttributeList = new NonTerminal("moduleAttributeList");
			var moduleTypes = new NonTerminal("moduleTypes");
			var moduleData = new NonTerminal("moduleData");
			var moduleRoutines = new NonTerminal("moduleRoutines");
			var routineDeclarationList = new NonTerminal("routineDeclarationList");
			
			#endregion
			
			var moduleAttribute = new NonTerminal("moduleAttribute");
			var moduleAttribute_opt = new NonTerminal("moduleAttribute_opt");
			// The attribute words are matched case-insensitively like every other keyword.
			moduleAttribute.Rule = ToTerm("SYSMODULE") |
									"NOVIEW" |
									"NOSTEPIN" |
									"VIEWONLY" |
									"READONLY";
									
			// An attribute list is either absent or parenthesized, beginning with one attribute
			// followed by the comma-delimited star list.
			moduleAttributeList.Rule = lpar
									 + moduleAttribute
									 + moduleAttribute_opt
									 + rpar
									 | Empty;
			moduleAttribute_opt.Rule = MakeStarRule(moduleAttribute_opt, comma, moduleAttribute);
			
			routineDeclarationList.Rule = MakeStarRule(routineDeclarationList, routineDeclaration);
			
			// A module wraps types, data declarations and routines, in that order, between MODULE
			// name and ENDMODULE.
			module.Rule = ToTerm("MODULE") + identifier + moduleAttributeList + moduleContent + "ENDMODULE";
			
			moduleContent.Rule = moduleTypes + dataDeclarationList + routineDeclarationList;
			
			moduleTypes.Rule = MakeStarRule(moduleTypes,typeDefinition);
			
			#region Mark reserved words.
			
			// Reserved words can no longer be scanned as identifiers, so a variable named "to" or
			// "Error" is rejected; because matching is case-insensitive this holds for any casing.
			MarkReservedWords("TASK",
			                  "LOCAL",
			                  "PERS",
			                  "CONST",
			                  "VAR",
			                  "INOUT",
			                  "ALIAS",
			                  "GOTO",
			                  "RETURN",
			                  "RAISE",
			                  "EXIT",
			                  "RETRY",
			                  "TRYNEXT",
			                  "CONNECT",
			                  "WITH",
			                  "IF",
			                  "THEN",
			                  "ELSEIF",
			                  "ELSE",
			                  "ENDIF",
			                  "FOR",
			                  "FROM",
			                  "TO",
			                  "STEP",
			                  "DO",
			                  "ENDFOR",
			                  "WHILE",
			                  "ENDWHILE",
			                  "TEST",
			                  "CASE",
			                  "DEFAULT",
			                  "ENDTEST",
			                  "BACKWARD",
			                  "ERROR",
			                  "UNDO",
			                  "MODULE",
			                  "ENDMODULE",
			                  "PROC",
			                  "ENDPROC",
			                  "RECORD",
			                  "ENDRECORD",
			                  "FUNC",
			                  "ENDFUNC",
			                  "TRAP",
			                  "ENDTRAP");
			
			#endregion
			
			#region registering operators and punctuation
			
			// A higher level binds tighter: OR and XOR are weakest, * / MOD DIV strongest among
			// the binary operators, so "a OR b AND c" groups as a OR (b AND c).
			RegisterOperators(1, "OR", "XOR");
			RegisterOperators(2, "AND");
			RegisterOperators(3, "=", "NOT");
			RegisterOperators(4, "<", ">", "<=", ">=", "<>");
			RegisterOperators(5, "+", "-");
			RegisterOperators(6, "*", "/", "MOD", "DIV");
			RegisterOperators(7, ".");
			
			
			// Punctuation tokens are dropped from the parse tree, so child nodes hold only the
			// meaningful parts; a label node, for example, keeps the identifier but not its colon.
			MarkPunctuation(";", ",", "(", ")", "{", "}", "[", "]", ":");
			

			
			#endregion
			
			#endregion
			
			// The root makes the whole input a list of routine declarations, zero or more, so
			// empty input parses to an empty list.
			this.Root = routineDeclarationList;
		}

		/// <summary>
		/// Irony asks this when deciding whether a token has ended; adding the backslash lets a
		/// name end directly before an optional argument or parameter, as in "p a\opt;".
		/// </summary>
		public override bool IsWhitespaceOrDelimiter(char ch)
		{
			// The backslash check runs first; every other character falls back to the base
			// grammar's rule.
			if(ch == '\\')
					return true;
			
			return base.IsWhitespaceOrDelimiter (ch);
		}
	}
}
