/*
 * A set entry built from a complex statement with surrounding logic; it can be written only in the
 * first text form, as the statement's full text with its delay filled in. The print-once flag
 * lives in a shared state object, so every entry holding the same state prints the block only once
 * per export. CcRoutine clears the flag afterwards through ToRwStringDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Parsers;
using Parsers.Irc5Cc.Ast;

namespace CcControl.Model
{
    public class ComplexSetTmSignal : SetTmSignal
    {
        private ComplexSetTmSignalSharedState _sharedState;

        public ComplexSetTmSignal(Signal signal, double value, double waitFromStart, ISetTmStatment stmt, CcRoutine ccRoutine, ComplexSetTmSignalSharedState complex, int order)
            : base(signal, value, waitFromStart, stmt, ccRoutine, order)
        {
            _sharedState = complex;
            // Marks the entry as not freely editable, because its text is taken whole from the
            // statement.
            this.Locked = true;
        }

        internal override string ToRwString(double timeSinceStart, ccSequenceType ccSequenceType)
        {
            if (ccSequenceType == ccSequenceType.RW6)
            {
                throw new NotSupportedException("Do not support convertion of sequences with logic to RW6");
            }

            // Another entry holding this shared state already wrote the block during this export,
            // so null is returned, which StringBuilder.Append ignores.
            if (_sharedState.GetCodeDone) return null;

            StringBuilder sb = new StringBuilder();

            // Get comments
            foreach (var comment in _sharedState.GetComments())
            {
                sb.Append("\t");
                sb.AppendLine(comment);
            }

            // Get Code
            _sharedState.GetCodeDone = true;
            sb.Append("\t");
            // The full text acts as a format string whose {0} gets the delay text; inserting a tab
            // after each CRLF indents the continuation lines like the first line.
            sb.AppendLine(_sharedState.GetFullText(WaitFromStartToText(timeSinceStart)).Replace("\r\n", "\r\n\t"));

            return sb.ToString();
        }

        internal override void ToRwStringDone()
        {
            _sharedState.GetCodeDone = false;
        }
    }

    public class ComplexSetTmSignalSharedState
    {
        private ComplexSetTmStatment _complex;

        private bool _getCodeDone;

        public ComplexSetTmSignalSharedState(ComplexSetTmStatment complex)
        {
            _complex = complex;
        }

        /// <summary>
        /// FullText still contains the placeholder; GetFullText fills it in.
        /// </summary>
        public string FullText { get { return _complex.FullText; } }

        public bool GetCodeDone
        {
            get { return _getCodeDone; }
            set { _getCodeDone = value; }
        }

        internal IEnumerable<string> GetComments()
        {
            return _complex.GetComments();
        }

        internal string GetFullText(string dtTime)
        {
            return string.Format(_complex.FullText, dtTime);
        }
    }
}
