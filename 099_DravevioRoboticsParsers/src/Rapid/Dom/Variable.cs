/*
 * Holds one declared VAR, PERS or CONST: its name, its keyword, its resolved type, whether it was
 * declared LOCAL, its value tree and its source range. Its static Convert is also used by Module
 * and Routine to compute their ranges.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    public class Variable
    {
        private string _declarationType;
        private IRapidType _currentType;
        private RapidValue _rapidValue;
        private ParserRuleContext _context;
        internal Variable(string name, string declarationType, IRapidType currentType, bool isLocal, ParserRuleContext context)
        {
            Name = name;
            _declarationType = declarationType;
            _currentType = currentType;
            _context = context;
            IsLocal = isLocal;
        }
        public string Name
        {
            get;
            protected set;
        }
        public string DeclarationType
        {
            get
            {
                return _declarationType;
            }
        }
        public string DataType
        {
            get
            {
                // Null when the declared type name did not resolve in the module's scope.
                return _currentType?.Name;
            }
        }

        public TextRange TextRange
        {
            get
            {
                return Convert(_context);
            }
        }

        public RapidValue Value
        {
            get
            {
                return _rapidValue;
            }
        }

        public bool IsLocal
        {
            get;
            protected set;
        }

        internal void SetValue(RapidValue rapidValue)
        {
            _rapidValue = rapidValue;
        }

        /// <summary>
        /// Builds a range from a rule's first and last tokens and moves End from the start of the
        /// last token to its end.
        /// </summary>
        internal static TextRange Convert(ParserRuleContext context)
        {
            var textRange = new TextRange
            {
                Start = new TextPosition(context.Start),
                End = new TextPosition(context.Stop),
            };
            // Example: a stop token of nine characters at column 0, starting at index 100, has
            // StopIndex 108, so End.Index becomes 109 (one past the token) and End.Column becomes
            // 0 + 8 = 8, the column of its last character.
            textRange.End.Index = context.Stop.StopIndex + 1;
            textRange.End.Column = textRange.End.Column + (context.Stop.StopIndex - context.Stop.StartIndex);
            return textRange;
        }

        public override string ToString()
        {
            // Example: "VAR num count 5"; with no value set, the string ends in a space.
            return this.DeclarationType + " " + this.DataType + " " + this.Name + " " + this.Value?.ToString();
        }
    }
}
