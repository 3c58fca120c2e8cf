/*
 * Splits one procedure node into its name, the code before the first settmSignal statement, the
 * settmSignal statements themselves, and the code after the body. Statements that are not
 * settmSignal calls are attached, with their comments, to the most recent settmSignal statement.
 * If none has been seen yet, they go to the start code instead. Source text is copied by span from
 * the tree's source, so the original formatting is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;

namespace Parsers.Irc5Cc.Ast
{
    public class Routine
    {
        private readonly List<ISetTmStatment> _statments = new List<ISetTmStatment>();
        private readonly List<string> _codeAtEnd = new List<string>();
        private readonly List<string> _codeAtStart = new List<string>();
        private string _name;
        private ParseTree _tree;
        private ParseTreeNode _procNode;
        private Module _module;

        public Routine(ParseTree tree, ParseTreeNode procNode, Module module)
        {
            _module = module;
            _tree = tree;
            _procNode = procNode;
            _name = procNode.ChildNodes[2].Token.Text;
            // Each child of node 4 is copied to the start code, preceded by the comments on its
            // second child.
            foreach (var statNode in procNode.ChildNodes[4].ChildNodes)
            {
                _codeAtStart.AddRange(statNode.ChildNodes[1].Comments.Select(x => x.Text));
                var text = tree.SourceText.Substring(statNode.Span.Location.Position, statNode.Span.Length);
                _codeAtStart.Add(text);
            }
            ISetTmStatment previousStatment = null;
            foreach (var statNode in procNode.ChildNodes[5].ChildNodes)
            {
                // Routines built with a module are treated as inside a module, which changes how
                // much indentation is trimmed from if statement templates.
                var isOnline = _module != null ? true : false;
                var stmt = SetTmStatment.Create(tree, statNode, isOnline);
                if (stmt != null)
                {
                    _statments.Add(stmt);
                    previousStatment = stmt;
                    continue;
                }

                var statement = tree.SourceText.Substring(statNode.Span.Location.Position,
                    statNode.Span.Length);
                // For statements a, S1, b, c, S2, d, where S1 and S2 are settmSignal calls, a goes
                // to the start code, b and c go to S1, and d goes to S2.
                if (previousStatment == null)
                {
                    _codeAtStart.AddRange(statNode.Comments.Select(x => x.Text));
                    _codeAtStart.Add(statement);
                }
                else
                {
                    foreach (var item in statNode.Comments.Select(x => x.Text))
                    {
                        previousStatment.AddCodeText(item);
                    }

                    previousStatment.AddCodeText(statement);
                }
            }

            // Nodes 6 to 8 are added to the end code in that order, each only when its span is not
            // empty, followed by the comments of node 9.
            if (procNode.ChildNodes[6].Span.Length > 0)
            {
                var span = procNode.ChildNodes[6].Span;
                _codeAtEnd.Add(tree.SourceText.Substring(span.Location.Position, span.Length));
            }

            if (procNode.ChildNodes[7].Span.Length > 0)
            {
                var span = procNode.ChildNodes[7].Span;
                _codeAtEnd.Add(tree.SourceText.Substring(span.Location.Position, span.Length));
            }

            if (procNode.ChildNodes[8].Span.Length > 0)
            {
                var span = procNode.ChildNodes[8].Span;
                _codeAtEnd.Add(tree.SourceText.Substring(span.Location.Position, span.Length));
            }

            if (procNode.ChildNodes[9].Comments != null)
            {
                foreach (var item in procNode.ChildNodes[9].Comments)
                {
                    _codeAtEnd.Add(item.Text);
                }
            }
        }

        public IEnumerable<string> GetCodeAtEnd()
        {
            return _codeAtEnd;
        }

        public IEnumerable<string> GetComments()
        {
            // Drops the first character of each comment text.
            return _procNode.ChildNodes[1].Comments.Select(x => x.Text.Substring(1));
        }

        public IEnumerable<ISetTmStatment> Statments
        {
            get { return _statments; }
        }

        public string Name
        {
            get { return _name; }
        }

        public IEnumerable<string> GetCodeAtStart()
        {
            return _codeAtStart;
        }
    }
}
