/*
 * One node in the value tree of a declaration's initializer: its source text, its resolved type,
 * its parse context, and its children in the order the DOM builder added them.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    public class RapidValue
    {
        private string _text;
        private IRapidType _currentType;
        private ParserRuleContext _context;
        private List<RapidValue> _children = new List<RapidValue>();
        internal RapidValue(string text, IRapidType currentType, ParserRuleContext context)
        {
            _text = text;
            _currentType = currentType;
            _context = context;
        }

        public TextRange TextRange => Convert(_context);

        /// <summary>
        /// Finds the position of the member name in the record's member order and returns the child
        /// at that same position. Example: a record with members x, y and z and three children
        /// gives this["y"] == _children[1]. Returns null when there are no children, when the type
        /// is not a record, or when no member name matches.
        /// </summary>
        public RapidValue this[string subItem]
        {
            get
            {
                if (_children.Count == 0)
                {
                    return null;
                }

                if (_currentType is RecordSymbol record)
                {
                    for (int i = 0; i < record.GetMembers().Count; i++)
                    {
                        string key = record.GetMembers().Skip(i).FirstOrDefault().Key;
                        if (key == subItem)
                        {
                            return _children[i];
                        }
                    }
                }
                return null;
            }
        }
        public RapidValue Parent { get; internal set; }
        public List<RapidValue> Children => _children;
        public IRapidType CurrentType => _currentType;
        internal void AddChild(RapidValue rapidValue)
        {
            _children.Add(rapidValue);
        }

        /// <summary>
        /// Unlike Variable.Convert, End here is the start of the stop token, not a position past
        /// its last character.
        /// </summary>
        internal TextRange Convert(ParserRuleContext context)
        {
            return new TextRange
            {
                Start = new TextPosition(context.Start),
                End = new TextPosition(context.Stop),
            };
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
