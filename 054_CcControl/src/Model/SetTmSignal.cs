/*
 * Represents one timed set of a signal value, with its absolute time from sequence start, Wait and
 * Reset flags and, when it came from source, the parsed statement. It writes itself as text in
 * either of two forms, using the delay since the previous entry rather than its absolute time.
 * Comments and code lines inserted from a deleted neighbour are printed before the entry's own
 * text. CompareTo defines the order in which CcRoutine sorts and prints entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Parsers;
using Parsers.Irc5Cc.Ast;

namespace CcControl.Model
{
    public class SetTmSignal : IComparable<SetTmSignal>
    {
        /// <summary>
        /// Shared by every instance and set up once, so numbers always print with a dot decimal
        /// separator whatever the machine culture; 0.5 prints as 0.5, not 0,5.
        /// </summary>
        private static CultureInfo _enculture;

        private Signal _signal;
        private double _value;
        private double _waitFromStart;
        private bool _locked;
        private bool _wait;
        private bool _reset;
        private ISetTmStatment _setTmNode;
        private CcRoutine _ccRoutine;
        private List<String> _newComments = new List<string>();
        private List<String> _newCodeLines = new List<string>();
        /// <summary>
        /// Source position used only as the last tie-break in CompareTo; entries without one sort
        /// after ordered entries with the same time and flags.
        /// </summary>
        private int _order = int.MaxValue;

        static SetTmSignal()
        {
            _enculture = CultureInfo.CreateSpecificCulture("EN");
            // Set culture to have .  in decimals
            _enculture.NumberFormat.NumberDecimalSeparator = ".";
            _enculture.NumberFormat.NumberGroupSeparator = ",";
        }

        public SetTmSignal(Signal signal, double value, double waitFromStart, ISetTmStatment stmt, CcRoutine ccRoutine)
            : this(signal, value, waitFromStart, stmt, ccRoutine, Int32.MaxValue)
        {
        }


        /// <summary>
        /// The flags come from the parsed statement when there is one; without a statement both
        /// stay false.
        /// </summary>
        public SetTmSignal(Signal signal, double value, double waitFromStart, ISetTmStatment stmt, CcRoutine ccRoutine, int order)
        {
            _order = order;
            _ccRoutine = ccRoutine;
            _setTmNode = stmt;


            this._signal = signal;
            this._value = value;
            this._waitFromStart = waitFromStart;

            if (stmt != null)
            {
                this._wait = stmt.WaitFlag;
                this._reset = stmt.ResetFlag;
            }
        }

        public Boolean Wait { get { return _wait; } set { _wait = value; } }

        public Boolean Reset { get { return _reset; } set { _reset = value; } }

        public bool Locked
        {
            get { return _locked; }
            protected set { _locked = value; }
        }

        public CcRoutine CcRoutine
        {
            get { return _ccRoutine; }
        }

        public double Value { get { return _value; } set { _value = value; } }

        public Signal Signal { get { return _signal; } set { _signal = value; } }

        public double WaitFromStart { get { return _waitFromStart; } set { _waitFromStart = value; } }


        public string ToRwString(double timeSinceStart)
        {
            return ToRwString(timeSinceStart, ccSequenceType.RW6);
        }

        /// <summary>
        /// Writes inserted comments, inserted code lines, the statement's comments, then the set
        /// line; in the RW6 form a value of 1 at 1.7 after an entry at 0.5 gives a line such as
        /// do1, 1, 1.2, and the statement's own code lines follow only in the other form.
        /// </summary>
        internal virtual string ToRwString(double timeSinceStart, ccSequenceType ccSequenceType)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var comment in _newComments)
            {
                if (ccSequenceType == ccSequenceType.RW5)
                {
                    sb.Append("\t!");
                }
                else
                {
                    sb.Append("#");
                }
                sb.AppendLine(comment);
            }

            foreach (var codeLine in _newCodeLines)
            {

                sb.Append("\t");
                sb.AppendLine(codeLine);

            }

            if (_setTmNode != null)
                foreach (var comment in _setTmNode.GetComments())
                {
                    if (ccSequenceType == ccSequenceType.RW5)
                    {
                        sb.Append("\t!");
                    }
                    else
                    {
                        sb.Append("#");
                    }
                    sb.AppendLine(comment);
                }


            if (ccSequenceType == ccSequenceType.RW6)
            {
                sb.Append(_signal.Name);
                sb.Append(", ");
                sb.Append(this.Value.ToString(_enculture));
                sb.Append(", ");
                sb.Append(WaitFromStartToText(timeSinceStart));
                sb.AppendLine();

                return sb.ToString();
            }
            //
            //PAST THIS POINT SHOULD BE RW5 OUTPUT
            //
            sb.Append("\t");
            sb.Append("SetTmSignal ");
            sb.Append(GetSignalName());
            sb.Append(", ");
            sb.Append(this.Value.ToString(_enculture));
            sb.Append(", ");
            sb.Append(WaitFromStartToText(timeSinceStart));

            // Reset and Wait are written as switches directly after the delay, Reset first, before
            // the closing semicolon.
            if (_reset)
                sb.Append("\\Reset");

            if (_wait)
                sb.Append("\\Wait");

            sb.AppendLine(";");

            foreach (var codeLine in GetCodeLines())
            {
                sb.Append("\t");
                sb.AppendLine(codeLine);

            }
            return sb.ToString();
        }

        /// <summary>
        /// The name is quoted unless the parsed statement marks it as a variable; an entry without
        /// a statement always gets quotes.
        /// </summary>
        private string GetSignalName()
        {
            if (_setTmNode != null && _setTmNode.SignalNameIsVariable)
            {
                return _signal.Name;
            }
            return "\"" + _signal.Name + "\"";
        }


        /// <summary>
        /// Formats the delay with at least one and at most three decimals: 2.0 minus 0 gives 2.0,
        /// 1.7 minus 0.5 gives 1.2, and 0.12345 gives 0.123.
        /// </summary>
        protected string WaitFromStartToText(double timeSinceStart)
        {
            double t = WaitFromStart - timeSinceStart;

            return string.Format(_enculture, "{0:0.0##}", t);
        }

        /// <summary>
        /// Returns a new list with the inserted comments first, then the statement's own comments;
        /// Delete passes this list on to the next entry.
        /// </summary>
        internal IEnumerable<string> GetComments()
        {
            List<string> comments = new List<string>();
            comments.AddRange(_newComments);
            if (_setTmNode != null)
            {
                comments.AddRange(_setTmNode.GetComments());
            }

            return comments;
        }

        internal void InsertComments(IEnumerable<String> comments)
        {
            this._newComments.AddRange(comments);
        }

        internal void DeleteComments(IEnumerable<String> comments)
        {
            _newComments.RemoveAll(x => comments.Contains(x));
        }

        /// <summary>
        /// Returns only the parsed statement's code lines, not inserted ones, so a deleted entry's
        /// inserted code lines are not passed on.
        /// </summary>
        internal IEnumerable<String> GetCodeLines()
        {
            if (_setTmNode != null)
            {
                return _setTmNode.GetCodeLines();
            }
            return new List<String>();
        }

        internal void InsertCodeLines(IEnumerable<String> codeLines)
        {
            this._newCodeLines.AddRange(codeLines);
        }

        internal void DeleteCodeLines(IEnumerable<String> codeLines)
        {

            _newCodeLines.RemoveAll(x => codeLines.Contains(x));
        }

        /// <summary>
        /// Orders by absolute time; at equal times a Reset entry comes first and a Wait entry comes
        /// last, then source position decides, and a null argument sorts after this entry.
        /// </summary>
        public int CompareTo(SetTmSignal other)
        {
            if (other == null)
            {
                return -1;
            }
            int result = _waitFromStart.CompareTo(other._waitFromStart);
            if (result == 0)
            {
                if (Reset != other.Reset)
                    return Reset ? -1 : 1;

                if (Wait != other.Wait)
                    return Wait ? 1 : -1;

                return _order.CompareTo(other._order);
            }
            return result;
        }

        /// <summary>
        /// Hook that runs after a whole routine has been written; it does nothing here, and the
        /// complex subclass clears its print-once flag.
        /// </summary>
        internal virtual void ToRwStringDone()
        { }


        public Parsers.Location Location
        {
            get { return _setTmNode.Location; }
        }
    }
}
