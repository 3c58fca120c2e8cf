/*
 * Holds one parsed module: its name, its source range, and the routines and module-level variables
 * that the DOM builder adds in declaration order.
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
    public class Module
    {
        private ParserRuleContext _context;
        private List<Routine> _routines = new List<Routine>();
        private List<Variable> _variables = new List<Variable>();
        internal Module(string name, ParserRuleContext context)
        {
            Name = name;
            _context = context;
        }
        public string Name
        {
            get;
            protected set;
        }
        /// <summary>
        /// Computed on each read through Variable.Convert, so the end position covers the whole
        /// last token.
        /// </summary>
        public TextRange TextRange
        {
            get
            {
                return Variable.Convert(_context);
            }
        }
        public IEnumerable<Variable> Variables
        {
            get
            {
                // Returns the live list, so a caller holding it also sees later additions.
                return _variables;
            }
        }
        public IEnumerable<Routine> Routines
        {
            get
            {
                return _routines;
            }
        }
        internal void AddRoutine(Routine currentRoutine)
        {
            _routines.Add(currentRoutine);
        }
        internal void AddVariable(Variable currentVariable)
        {
            _variables.Add(currentVariable);
        }
    }
}
