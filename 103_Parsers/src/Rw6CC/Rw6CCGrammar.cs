/*
 * Defines the line-based language that the parser reads and maps its rules to AST node types. The
 * root is one or more lines, and each is a statement or a blank newline. A statement is an
 * identifier, an optional ":integer", a comma and two signed numbers, for example "Pump:2, 1.5,
 * 10". Setting CreateAst makes Irony build Statment and SignalNumber nodes while parsing.
 */
using Irony.Interpreter;
using Irony.Interpreter.Ast;
using Irony.Parsing;

namespace Parsers.Rw6CC
{
    public class Rw6CCGrammar : InterpretedLanguageGrammar
    {
        public Rw6CCGrammar() : base(false)
        {
            NewLineTerminal NEWLINE = new NewLineTerminal("new line");
            KeyTerm comma = ToTerm(",");
            KeyTerm colon = ToTerm(":");
            // Comments run from "#" to the end of the line and stay out of the grammar rules.
            CommentTerminal comment = new CommentTerminal("Comment", "#", "\n", "\r");
            NonGrammarTerminals.Add(comment); // comment

            NonTerminal end = new NonTerminal("end"); // end
            NumberLiteral number = new NumberLiteral("number", NumberOptions.AllowSign);
            NumberLiteral numberInt = new NumberLiteral("numberInt", NumberOptions.IntOnly);
            IdentifierTerminal identifier = new IdentifierTerminal("identifier");
            NonTerminal ccStatment = new NonTerminal("ccStatment", typeof(Parsers.Rw6CC.ASt.Statment));
            NonTerminal argList = new NonTerminal("argList", typeof(ExpressionListNode));
            NonTerminal expressionList = new NonTerminal("expressionList", typeof(StatementListNode));
            NonTerminal stmt = new NonTerminal("stmt");
            NonTerminal signalNumberOpt = new NonTerminal("signalNumberOpt", typeof(Parsers.Rw6CC.ASt.SignalNumber));

            end.Rule = NEWLINE | Eof;
            argList.Rule = number + comma + number ;
            // numberInt allows integers only, so SignalNumber can unbox the token as int.
            signalNumberOpt.Rule = colon + numberInt | Empty;

            ccStatment.Rule = identifier + signalNumberOpt + comma + argList + end;
            stmt.Rule = ccStatment | NEWLINE;

            expressionList.Rule = MakePlusRule(expressionList, stmt);

            // Dropping commas from child lists fixes the child indices that Statment and its
            // argument list read.
            this.MarkPunctuation(",");
            // Transient stmt and end nodes are replaced by their child, so statements sit directly
            // under the list root.
            this.MarkTransient(stmt, end);
            this.LanguageFlags = LanguageFlags.CreateAst;
            this.Root = expressionList;
        }
    }
}
