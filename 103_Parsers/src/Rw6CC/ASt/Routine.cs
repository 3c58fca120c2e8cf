/*
 * Wraps the Irony parse tree that Parser.ParseRoutine returns. It reports errors as one line per
 * message, giving the location, a colon and the text, and it exposes the root's children as
 * statements.
 */
using Irony.Parsing;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Parsers.Rw6CC.ASt
{
    public class Routine
    {
        ParseTree _tree;

        internal Routine(ParseTree tree)
        {
            _tree = tree;
        }

        public bool HasErrors()
        {
            return _tree.HasErrors();
        }

        public string GetErrorText()
        {
            StringBuilder b = new StringBuilder();
            foreach ( var err in _tree.ParserMessages)
            {
                b.Append(err.Location.ToString());
                b.Append(":");
                b.AppendLine(err.Message);
            }
            return b.ToString();
        }

        public IEnumerable<ISetTmStatment> GetStatments()
        {
            // Children are cast with "as", so any child that is not a Statment appears as null in
            // the sequence.
            return (_tree.Root.AstNode as Irony.Interpreter.Ast.AstNode).ChildNodes.Select(s => s as Statment);
        }
    }
}
