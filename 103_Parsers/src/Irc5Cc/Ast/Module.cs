/*
 * Holds the routines of one parsed routine tree and, when module text is given, a template of the
 * surrounding module. The constructor takes the module name from the text and swaps it for {1}. It
 * builds one Routine per root child, but only if the tree parsed without errors. Routines receive
 * this module only when module text exists, which marks them as being inside a module. Error text
 * maps routine-relative line numbers back into the module template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Irony.Parsing;

namespace Parsers.Irc5Cc.Ast
{
    public class Module
    {
        private List<Routine> _routines = new List<Routine>();
        private ParseTree _tree;
        private string _moduleText;
        private string _moduleName;

        public Module(ParseTree tree, string moduleText)
        {
            _tree = tree;
            if (moduleText != null)
            {
                ExtractName(moduleText);
            }
            if (!_tree.HasErrors())
            {
                BuildRoutines();
            }
        }

        public string ModuleText
        {
            get { return _moduleText; }
        }

        public string ModuleName
        {
            get { return _moduleName; }
        }

        public IEnumerable<Routine> Routines
        {
            get { return _routines; }
        }

        private ParseTree Tree
        {
            get { return _tree; }
        }

        private void BuildRoutines()
        {
            foreach (var child in _tree.Root.ChildNodes)
            {
                var node = child.ChildNodes[0];
                // A null module reference tells Routine, and through it SetTmStatment, that the
                // code is not inside a module.
                var module = this._moduleText != null ? this : null;
                _routines.Add(new Routine(_tree, node, module));
            }
        }

        /// <summary>
        /// Throws ParserException when either keyword is missing or no name follows. The name
        /// starts after "module" (6 characters) and any whitespace, and runs over letters and
        /// digits only. So "MODULE Main1\r\n" gives "Main1", and an underscore would end the name.
        /// </summary>
        private void ExtractName(string moduleText)
        {
            var moduleIndex = moduleText.IndexOf("module",StringComparison.OrdinalIgnoreCase);
            if (moduleIndex == -1)
            {
                throw new ParserException("Missing module keyword");
            }
            var endModuleIndex = moduleText.IndexOf("endmodule", StringComparison.OrdinalIgnoreCase);
            if (endModuleIndex == -1)
            {
                throw new ParserException("Missing endmodule keyword");
            }
            var index = moduleIndex + 6;
            for (int i = index; i < moduleText.Length; i++)
            {
                if (!Char.IsWhiteSpace(moduleText[i]))
                {
                    break;
                }
                index++;
            }
            var moduleNameBeginIndex = index;
            for (int i = moduleNameBeginIndex; i < moduleText.Length; i++)
            {
                var c = moduleText[i];
                if (!Char.IsLetterOrDigit(c))
                {
                    break;
                }
                moduleNameBeginIndex++;
            }

            if ((moduleNameBeginIndex - index) < 1)
            {
                throw new ParserException("Missing module name");
            }
            _moduleName = moduleText.Substring(index, moduleNameBeginIndex - index);
            // Every occurrence of the name in the text becomes {1}, not just the declaration.
            _moduleText = moduleText.Replace(_moduleName, "{1}");
        }

        public bool HasErrors()
        {
            return _tree.HasErrors();
        }

        public string GetErrorText()
        {
            var index = _moduleText.IndexOf("{0}");
            var subString = _moduleText.Substring(0, index);
            var moduleLines = subString.Count(c => c=='\n');
            var sb = new StringBuilder();
            foreach (var error in _tree.ParserMessages)
            {
                sb.Append("(");
                sb.Append(error.Location.Line+moduleLines
                    +1);
                sb.Append(":");
                sb.Append(error.Location.Position);
                sb.Append(")");
                sb.Append(":");
                sb.AppendLine(error.Message);
            }
            return sb.ToString();
        }
    }
}
