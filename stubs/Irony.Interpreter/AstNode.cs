// Stand-in for Irony.Interpreter's AST node types (the library is not served). Only the members
// 103 Parsers uses; the nodes hold the tree, they do not evaluate.
using System.Collections;
using System.Collections.Generic;
using Irony.Ast;
using Irony.Parsing;

namespace Irony.Interpreter.Ast
{
    public enum NodeUseType
    {
        Unknown,
        Name,
        CallTarget,
        ValueRead,
        ValueWrite,
        Parameter,
        Keyword,
    }

    public class AstNode : IAstNodeInit, IBrowsableAstNode
    {
        public AstNode Parent;
        public BnfTerm Term;
        public SourceSpan Span;
        public string Role;
        public string AsString;
        public NodeUseType UseType = NodeUseType.Unknown;
        public readonly List<AstNode> ChildNodes = new List<AstNode>();

        public SourceLocation Location => Span.Location;

        /// <summary>
        /// A token node shows its text, any other node its term's name.
        /// </summary>
        public virtual void Init(AstContext context, ParseTreeNode treeNode)
        {
            Term = treeNode.Term;
            Span = treeNode.Span;
            AsString = treeNode.Token != null ? treeNode.Token.Text : Term.Name;
            treeNode.AstNode = this;
        }

        /// <summary>
        /// Adopts the AST node already built for a child of the parse tree; null when that child
        /// has none (punctuation, transient terms).
        /// </summary>
        protected AstNode AddChild(string role, ParseTreeNode childNode)
        {
            var child = childNode.AstNode as AstNode;
            if (child == null)
            {
                return null;
            }
            child.Role = role;
            child.Parent = this;
            ChildNodes.Add(child);
            return child;
        }

        public override string ToString()
        {
            return AsString;
        }

        IEnumerable IBrowsableAstNode.GetChildNodes()
        {
            return ChildNodes;
        }

        int IBrowsableAstNode.Position => Span.Location.Position;
    }

    /// <summary>
    /// A node that keeps each mapped child of its parse node as a child node.
    /// </summary>
    public class ListNode : AstNode
    {
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            foreach (var child in treeNode.GetMappedChildNodes())
            {
                AddChild("Item", child);
            }
        }
    }

    public class ExpressionListNode : ListNode
    {
    }

    public class StatementListNode : ListNode
    {
    }

    public class BinaryOperationNode : ListNode
    {
    }

    public class UnaryOperationNode : ListNode
    {
    }
}
