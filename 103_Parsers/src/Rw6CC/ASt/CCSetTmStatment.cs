/*
 * Builds AST nodes for one statement line: a device identifier, an optional ":number" suffix and
 * two numbers. Irony calls Init on each node as it builds the tree. Statment pulls the name,
 * suffix and numbers out of its mapped children and serves them through ISetTmStatment. The flags
 * are fixed at false, and code-text input is not supported.
 */
using Irony.Ast;
using Irony.Interpreter.Ast;
using Irony.Parsing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parsers.Rw6CC.ASt
{
    public class SignalNumber : AstNode
    {
        AstNode TargetRef;
        int _number = -1;
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            var replaceNodes = treeNode.GetMappedChildNodes();
            // When the empty alternative of the suffix matched there are no children, so Number
            // stays -1. For ":3" the children are the colon and 3, which is why index 1 is read.
            if (replaceNodes.Count == 0) return;
            TargetRef = AddChild("Target", replaceNodes[1]);
            _number = (int)replaceNodes[1].Token.Value;
            TargetRef.UseType = NodeUseType.Parameter;
            AsString = ":" + TargetRef.AsString;
        }

        public int Number
        {
            get { return _number; }
        }
    }

    public class Statment : AstNode, ISetTmStatment
    {
        AstNode TargetRef;
        AstNode Arguments;
        SignalNumber _signalNumber;
      
        string _deviceName;
        
        double _dtValue;
        double _value;
        List<Token> _comments;

        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            var replaceNodes = treeNode.GetMappedChildNodes();
            // Children arrive as identifier, suffix node and argument list, because the comma is
            // marked punctuation and dropped.
            TargetRef = AddChild("Target", replaceNodes[0]);
            TargetRef.UseType = NodeUseType.CallTarget;
            _comments = treeNode.Comments;
            _deviceName = replaceNodes[0].FindTokenAndGetText();
            _signalNumber = AddChild("SignalNumber", replaceNodes[1]) as SignalNumber;
            Arguments = AddChild("Args", replaceNodes[2]);
            // A NumberLiteral token may hold a boxed int or a double, so each value is unboxed by
            // its actual type. Casting a boxed int straight to double would throw
            // InvalidCastException.
            if (replaceNodes[2].ChildNodes[0].Token.Value is int)
            {
                _value = (int)replaceNodes[2].ChildNodes[0].Token.Value;
            }
            else
            {
                _value = (double)replaceNodes[2].ChildNodes[0].Token.Value;
            }
            // The second number of the argument list is the time step, and the first one above is
            // the value.
            if (replaceNodes[2].ChildNodes[1].Token.Value is int)
            {
                _dtValue = (int)replaceNodes[2].ChildNodes[1].Token.Value;
            }
            else
            {
                _dtValue = (double)replaceNodes[2].ChildNodes[1].Token.Value;
            }
            AsString = "SetTmSignal " + _deviceName;
        }


        public string SignalName
        {
            get
            {
                // -1 means no suffix was written. Device "Pump" gives "Pump", and with ":2" it
                // gives "Pump:2".
                if (this.SignalNumber == -1)
                    return DeviceName;
                return DeviceName +":" + this.SignalNumber.ToString();
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
        }
        public int SignalNumber
        {
            get { return _signalNumber.Number; }
        }

        public double DtTime
        {
            get { return _dtValue; }
        }

        public double Value
        {
            get { return _value; }
        }

        public IEnumerable<string> GetComments()
        {
            // Comment token text starts with the "#" marker, and Substring(1) drops it.
            return _comments.Select(x => x.Text.Substring(1));
        }

        public void AddCodeText(string codeText)
        {
            // Always throws, so callers must not pass code text to this statement type.
            throw new NotSupportedException();
        }

        public IEnumerable<string> GetCodeLines()
        {
            return new List<string>();
        }

        public bool WaitFlag
        {
            get { return false; }
        }

        public bool ResetFlag
        {
            get { return false; }
        }

        public bool SignalNameIsVariable
        {
            get { return false; }
        }

        public Location Location
        {
            // The location is taken from the suffix node, not from the statement itself.
            get { return new Location(_signalNumber.Location); }
        }
    }
}
