/*
 * Wraps a settmSignal call that is the only such call inside an if statement. It keeps the whole
 * if statement's source text as a format template, with the dt argument replaced by a {0}
 * placeholder. Signal name, value, dt, flags and location are read from the wrapped statement.
 * Comments, extra code lines and the template text belong to this wrapper. The template is built
 * once in the constructor: first the dt argument is cut out using source positions, then leading
 * indentation is trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Irony.Parsing;

namespace Parsers.Irc5Cc.Ast
{
    public class ComplexSetTmStatment : ISetTmStatment
    {
        private readonly List<string> _code = new List<string>();
        private string _fullText;
        private ISetTmStatment _statment;
        private IEnumerable<string> _comments;
        private SourceSpan _startOfThisToken;

        internal ComplexSetTmStatment(ISetTmStatment statments, string fullText, bool insideModule, IEnumerable<string> comments, SourceSpan startOfThisToken)
        {
            _startOfThisToken = startOfThisToken;
            _comments = comments;
            _statment = statments;
            _fullText = fullText;
            // The dt cut must run before the whitespace trim, because it measures offsets against
            // raw source positions that the trim would shift.
            UpdateFullTextWithOptionToModifyDt();
            UpdateWhiteSpace(insideModule);
        }

        /// <summary>
        /// Inside a module, each CRLF followed by two tabs loses both tabs; otherwise it loses one
        /// tab. So "\r\n\t\tx" becomes "\r\nx" in a module.
        /// </summary>
        private void UpdateWhiteSpace(bool insideModule)
        {
            if (insideModule)
            {
                _fullText = _fullText.Replace("\r\n\t\t", "\r\n");
                return;
            }

            _fullText = _fullText.Replace("\r\n\t", "\r\n");
        }

        private void UpdateFullTextWithOptionToModifyDt()
        {
            var stmt = _statment as SetTmStatment;
            var dtSpan = stmt.LocationOfDtTime;
            var sb = new StringBuilder();
            // Offsets are relative to the start of the if statement. With the statement at
            // position 100 and the dt span from 130 to 134, the first 30 characters are kept, ",
            // {0}" is appended, and copying resumes at offset 34.
            sb.Append(_fullText.Substring(0, dtSpan.Location.Position - _startOfThisToken.Location.Position));
            sb.Append(", {0}");
            var skip = dtSpan.EndPosition - _startOfThisToken.Location.Position;
            var resultLength = FullText.Substring(skip);
            sb.Append(resultLength);
            _fullText = sb.ToString();
        }

        public string FullText
        {
            get { return _fullText; }
        }

        public IEnumerable<string> GetComments()
        {
            return _comments;
        }

        public string SignalName
        {
            get { return _statment.SignalName; }
        }

        public double DtTime
        {
            get { return _statment.DtTime; }
        }

        public double Value
        {
            get { return _statment.Value; }
        }

        public void AddCodeText(string codeText)
        {
            _code.Add(codeText);
        }

        public IEnumerable<string> GetCodeLines()
        {
            return _code;
        }

        public bool WaitFlag
        {
            get { return _statment.WaitFlag; }
        }

        public bool ResetFlag
        {
            get { return _statment.ResetFlag; }
        }

        /// <summary>
        /// Always false for the wrapper, whatever the wrapped statement reports.
        /// </summary>
        public bool SignalNameIsVariable
        {
            get { return false; }
        }

        public Location Location
        {
            get { return _statment.Location; }
        }
    }
}
