// Stand-in for Irony.Interpreter's grammar base class (the library is not served). Only what
// 103 Parsers uses: a grammar whose AST building gives every term a default node type.
using Irony.Ast;
using Irony.Interpreter.Ast;
using Irony.Parsing;

namespace Irony.Interpreter
{
    public class InterpretedLanguageGrammar : Grammar
    {
        public InterpretedLanguageGrammar(bool caseSensitive) : base(caseSensitive)
        {
        }

        /// <summary>
        /// Builds the AST when the grammar asks for one; terms without a node type of their own
        /// get a plain AstNode.
        /// </summary>
        public override void BuildAst(LanguageData language, ParseTree parseTree)
        {
            if ((LanguageFlags & LanguageFlags.CreateAst) == 0)
            {
                return;
            }
            var context = new AstContext(language)
            {
                DefaultNodeType = typeof(AstNode),
                DefaultLiteralNodeType = typeof(AstNode),
                DefaultIdentifierNodeType = typeof(AstNode),
            };
            new AstBuilder(context).BuildAst(parseTree);
        }
    }
}
