/*
 * Holds one procedure or function: its name, its return type, its source range and the variables
 * declared inside it.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Text;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    public class Routine
    {
        private ParserRuleContext _context;
        private IRapidType _returnType;
        private List<Variable> _variables = new List<Variable>();
        private List<Instruction> _instructions = new List<Instruction>();
        internal Routine(string name, ParserRuleContext context, IRapidType returnType)
        {
            Name = name;
            _returnType = returnType;
            _context = context;
        }
        /// <summary>
        /// Empty for procedures and for functions whose return type did not resolve, since
        /// _returnType is then null.
        /// </summary>
        public string ReturnType => _returnType?.Name ?? string.Empty;
        /// <summary>
        /// Uses Variable.Convert, so the end position covers the whole last token.
        /// </summary>
        public TextRange TextRange => Variable.Convert(_context);
        public string Name { get; protected set; }
        public IEnumerable<Variable> Variables => _variables;
        internal void AddVariable(Variable var)
        {
            _variables.Add(var);
        }
    }
}
