// RAPID module grammar. The rule set is fixed by IRapidListener/IRapidVisitor (59 rules, no labelled
// alternatives). Keywords are case-insensitive; '!' starts a comment. RapidErrorListner tests token
// type 75 as ';', so the lexer rules keep SEMICOLON as the 75th token.
// Regenerate (ANTLR 4.7.2): see Generate.sh in this folder.
grammar Rapid;

typeDefinition : LOCAL? (recordDefinition | aliasDefinition) ;
dataType : IDENTIFIER ;
recordDefinition : RECORD recordName=IDENTIFIER (dataType IDENTIFIER SEMICOLON)+ ENDRECORD ;
dataDeclaration : (LOCAL | TASK)? (variableDeclaration | persistentDeclaration | constantDeclaration) ;
variableDeclaration : VAR dataType varPersDefinition SEMICOLON ;
varPersDefinition : IDENTIFIER (LBRACE arrayIndex+=expression (COMMA arrayIndex+=expression)* RBRACE)? (ASSIGN valueExp=expression)? ;
persistentDeclaration : PERS dataType varPersDefinition SEMICOLON ;
constantDeclaration : CONST dataType IDENTIFIER (LBRACE arrayIndex+=expression (COMMA arrayIndex+=expression)* RBRACE)? ASSIGN valueExp=expression SEMICOLON ;
aliasDefinition : ALIAS dataType IDENTIFIER SEMICOLON ;

expression
    : LPAREN expression RPAREN
    | unaryMinus=SUB expression
    | expression (MUL | DIV | DIV2 | MOD) expression
    | expression (ADD | SUB) expression
    | expression (LT | LE | EQUAL | NOTEQUAL | GE | GT) expression
    | expression AND expression
    | expression (OR | XOR) expression
    | NOT expression
    | primary
    ;
primary : literal | aggregate | functionCall | variable ;
aggregate : LBRACK expression (COMMA expression)* RBRACK ;
variable
    : IDENTIFIER
    | variable DOT IDENTIFIER
    | IDENTIFIER LBRACE expression (COMMA expression)* RBRACE
    ;
literal : NUMLITERAL | STRINGLITERAL | BOOLLITERAL ;

statement : label | simpleStatement | compoundStatement ;
simpleStatement
    : assignmentStatement | procedureCall | gotoStatement | returnStatement | raiseStatement
    | exitStatement | retryStatement | trynextStatement | connectStatement
    ;
compoundStatement : ifStatement | compactIfStatement | forStatement | whileStatement | testStatement ;
label : IDENTIFIER COLON ;
assignmentStatement : assignmentTarget ASSIGN expression SEMICOLON ;
assignmentTarget : variable ;
functionCall : functionName=IDENTIFIER LPAREN procedureArgumentList? RPAREN ;
procedureCall : procedure procedureArgumentList? SEMICOLON ;
procedure : IDENTIFIER | PERCENT expression PERCENT ;
procedureArgumentList : firstProcedureArgument procedureArgument* ;
firstProcedureArgument : requiredProcedureArgument | optionalProcedureArgument | conditionalProcedureArgument ;
procedureArgument
    : COMMA requiredProcedureArgument
    | COMMA? optionalProcedureArgument
    | COMMA? conditionalProcedureArgument
    ;
requiredProcedureArgument : (IDENTIFIER ASSIGN)? expression ;
optionalProcedureArgument : BACKSLASH IDENTIFIER (ASSIGN expression)? ;
conditionalProcedureArgument : BACKSLASH IDENTIFIER QUESTION IDENTIFIER ;
gotoStatement : GOTO IDENTIFIER SEMICOLON ;
returnStatement : RETURN expression? SEMICOLON ;
raiseStatement : RAISE expression? SEMICOLON ;
exitStatement : EXIT SEMICOLON ;
retryStatement : RETRY SEMICOLON ;
trynextStatement : TRYNEXT SEMICOLON ;
connectStatement : CONNECT connectTarget WITH IDENTIFIER SEMICOLON ;
connectTarget : variable ;
conditionalExpression : expression ;
ifStatement
    : IF conditionalExpression THEN statement*
      (ELSEIF conditionalExpression THEN statement*)*
      (ELSE statement*)?
      ENDIF
    ;
compactIfStatement : IF conditionalExpression simpleStatement ;
forStatement : FOR IDENTIFIER FROM expression TO expression (STEP expression)? DO statement* ENDFOR ;
whileStatement : WHILE conditionalExpression DO statement* ENDWHILE ;
testStatement : TEST expression (CASE testValue (COMMA testValue)* COLON statement*)* (DEFAULT COLON statement*)? ENDTEST ;
testValue : expression ;

routineDeclaration : LOCAL? (procedureDeclaration | functionDeclaration | trapDeclaration) ;
parameterList : firstParameterDeclaration nextParameterDeclaration* ;
firstParameterDeclaration : parameterDeclaration | optionalParameterDeclaration ;
nextParameterDeclaration : COMMA parameterDeclaration | COMMA? optionalParameterDeclaration ;
optionalParameterDeclaration : BACKSLASH parameterDeclaration (PIPE parameterDeclaration)* ;
parameterDeclaration
    : (VAR | PERS | INOUT)? dataType IDENTIFIER (LBRACE MUL (COMMA MUL)* RBRACE)?
    | SWITCH IDENTIFIER
    ;
// The routine body is written out in each routine rule: the listener has no rule for it.
procedureDeclaration
    : PROC IDENTIFIER LPAREN parameterList? RPAREN
      (dataDeclaration | statement)* (BACKWARD statement*)? (ERROR errorNumberList? statement*)? (UNDO statement*)?
      ENDPROC
    ;
functionDeclaration
    : FUNC dataType IDENTIFIER LPAREN parameterList? RPAREN
      (dataDeclaration | statement)* (ERROR errorNumberList? statement*)? (UNDO statement*)?
      ENDFUNC
    ;
trapDeclaration
    : TRAP IDENTIFIER
      (dataDeclaration | statement)* (ERROR errorNumberList? statement*)? (UNDO statement*)?
      ENDTRAP
    ;
errorNumberList : LPAREN errorNumber (COMMA errorNumber)* RPAREN ;
errorNumber : NUMLITERAL | IDENTIFIER ;

rapidFile : moduleDeclaration EOF ;
moduleDeclaration : MODULE IDENTIFIER moduleAttributeList? (typeDefinition | dataDeclaration | routineDeclaration)* ENDMODULE ;
moduleAttributeList : LPAREN moduleAttribute (COMMA moduleAttribute)* RPAREN ;
moduleAttribute : SYSMODULE | NOVIEW | NOSTEPIN | VIEWONLY | READONLY ;

// ---- lexer: the order fixes the token numbers (keywords 1-57, TRUE/FALSE 58, SEMICOLON 75) ----
MODULE : M O D U L E ;
ENDMODULE : E N D M O D U L E ;
SYSMODULE : S Y S M O D U L E ;
NOVIEW : N O V I E W ;
NOSTEPIN : N O S T E P I N ;
VIEWONLY : V I E W O N L Y ;
READONLY : R E A D O N L Y ;
LOCAL : L O C A L ;
TASK : T A S K ;
VAR : V A R ;
PERS : P E R S ;
CONST : C O N S T ;
ALIAS : A L I A S ;
RECORD : R E C O R D ;
ENDRECORD : E N D R E C O R D ;
PROC : P R O C ;
ENDPROC : E N D P R O C ;
FUNC : F U N C ;
ENDFUNC : E N D F U N C ;
TRAP : T R A P ;
ENDTRAP : E N D T R A P ;
BACKWARD : B A C K W A R D ;
ERROR : E R R O R ;
UNDO : U N D O ;
INOUT : I N O U T ;
SWITCH : S W I T C H ;
IF : I F ;
THEN : T H E N ;
ELSEIF : E L S E I F ;
ELSE : E L S E ;
ENDIF : E N D I F ;
FOR : F O R ;
FROM : F R O M ;
TO : T O ;
STEP : S T E P ;
DO : D O ;
ENDFOR : E N D F O R ;
WHILE : W H I L E ;
ENDWHILE : E N D W H I L E ;
TEST : T E S T ;
CASE : C A S E ;
DEFAULT : D E F A U L T ;
ENDTEST : E N D T E S T ;
GOTO : G O T O ;
RETURN : R E T U R N ;
RAISE : R A I S E ;
EXIT : E X I T ;
RETRY : R E T R Y ;
TRYNEXT : T R Y N E X T ;
CONNECT : C O N N E C T ;
WITH : W I T H ;
AND : A N D ;
OR : O R ;
XOR : X O R ;
NOT : N O T ;
DIV : D I V ;
MOD : M O D ;
BOOLLITERAL : T R U E | F A L S E ;
ADD : '+' ;
SUB : '-' ;
MUL : '*' ;
DIV2 : '/' ;
LE : '<=' ;
GE : '>=' ;
NOTEQUAL : '<>' ;
LT : '<' ;
GT : '>' ;
EQUAL : '=' ;
ASSIGN : ':=' ;
LPAREN : '(' ;
RPAREN : ')' ;
LBRACE : '{' ;
RBRACE : '}' ;
LBRACK : '[' ;
SEMICOLON : ';' ;
RBRACK : ']' ;
COMMA : ',' ;
COLON : ':' ;
DOT : '.' ;
BACKSLASH : '\\' ;
QUESTION : '?' ;
PIPE : '|' ;
PERCENT : '%' ;
NUMLITERAL
    : DIGIT+ ('.' DIGIT*)? EXPONENT?
    | '.' DIGIT+ EXPONENT?
    | '0' [xX] [0-9a-fA-F]+
    ;
STRINGLITERAL : '"' ('""' | '\\' . | ~["\\\r\n])* '"' ;
IDENTIFIER : [a-zA-Z_] [a-zA-Z0-9_]* ;
COMMENT : '!' ~[\r\n]* -> skip ;
WS : [ \t\r\n\f]+ -> skip ;

fragment DIGIT : [0-9] ;
fragment EXPONENT : [eE] [+-]? DIGIT+ ;
fragment A : [aA] ; fragment B : [bB] ; fragment C : [cC] ; fragment D : [dD] ; fragment E : [eE] ;
fragment F : [fF] ; fragment G : [gG] ; fragment H : [hH] ; fragment I : [iI] ; fragment J : [jJ] ;
fragment K : [kK] ; fragment L : [lL] ; fragment M : [mM] ; fragment N : [nN] ; fragment O : [oO] ;
fragment P : [pP] ; fragment Q : [qQ] ; fragment R : [rR] ; fragment S : [sS] ; fragment T : [tT] ;
fragment U : [uU] ; fragment V : [vV] ; fragment W : [wW] ; fragment X : [xX] ; fragment Y : [yY] ;
fragment Z : [zZ] ;
