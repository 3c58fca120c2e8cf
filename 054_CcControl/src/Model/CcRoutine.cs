/*
 * Turns a parsed routine into an editable timed signal sequence and writes it back as text in
 * either of two forms. Each parsed set statement becomes a SetTmSignal holding an absolute time,
 * which is the running sum of the statement delays, and entries with the same signal name share
 * one Signal. After the model is built, CheckForAutoCorrect merges duplicate entries and records
 * each case as an AutoCorrectError. Delete and Insert keep the entry list sorted and the end time
 * current. Comments and code lines of a deleted entry move to the next entry, or into
 * routine-level lists that are printed after all entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Parsers;
using Parsers.Irc5Cc;
using Parsers.Irc5Cc.Ast;
using Parsers.Rw6CC;
using Parsers.Rw6CC.ASt;

namespace CcControl.Model
{
    /// <summary>
    /// Enumerating this routine yields its Signal objects, one per distinct name, in the order
    /// CheckListForSignalOrCreate created them; the timed entries are read through SetTmSignals.
    /// </summary>
    public class CcRoutine : IEnumerable<Signal>
    {
        private Parsers.Rw6CC.ASt.Routine _rw6Routine;
        /// <summary>
        /// Supplies the header comments and the code lines around the entries for ToRw5String; it
        /// stays null for routines built from a name only, such as ErrorRoutine.
        /// </summary>
        private Parsers.Irc5Cc.Ast.Routine _rw5Routine;
        /// <summary>
        /// Kept sorted by SetTmSignal.CompareTo after every change made through this class; the
        /// list object itself is also the lock for every access to it.
        /// </summary>
        private List<SetTmSignal> _setTmSignals = new List<SetTmSignal>();
        private List<Signal> _signals = new List<Signal>();
        /// <summary>
        /// Absolute time of the latest entry, rounded to two decimals by SetSeqEnd.
        /// </summary>
        private double _sequenceEndTime;
        private RwMode _mode;
        /// <summary>
        /// Hold the comments and code lines of a deleted entry that had no later entry to take
        /// them; ToRw5String writes them after all entries.
        /// </summary>
        private List<string> _newComments = new List<string>();
        private List<string> _newCodeLines = new List<string>();
        private string _name = "ccRoutine";
        private Module _module;
        /// <summary>
        /// Filled by CheckForAutoCorrect: one solved item per removed duplicate and one unsolved
        /// item per conflicting group.
        /// </summary>
        private List<AutoCorrectError> _errorList = new List<AutoCorrectError>();

        /// <summary>
        /// Builds the model from a routine in the other parsed form; no module and no routine-level
        /// header or code lines apply here.
        /// </summary>
        public CcRoutine(Parsers.Rw6CC.ASt.Routine routine)
        {
            _mode = RwMode.RW6;
            _rw6Routine = routine;
            CreateModel();
        }

        /// <summary>
        /// Creates a routine with no entries; ErrorRoutine uses it, and so does the constructor
        /// below, which sets the name and module before building the model.
        /// </summary>
        internal CcRoutine(string name, Module module)
        {
            _module = module;
            _mode = RwMode.RW5;
            _name = name;
        }

        public CcRoutine(Parsers.Irc5Cc.Ast.Routine routine, Module module) : this(routine.Name, module)
        {
            this._rw5Routine = routine;
            CreateModel(routine);
        }

        internal RwMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public string Name { get { return _name; } internal set { _name = value; } }

        public Signal this[int index]
        {
            get { return _signals[index]; }
        }

        public IEnumerable<SetTmSignal> SetTmSignals
        {
            get { return _setTmSignals; }
        }

        public double SequenceEndTime
        {
            get { return _sequenceEndTime; }
        }

        public List<AutoCorrectError> ErrorList
        {
            get { return _errorList; }
        }

        public IEnumerable<SetTmSignal> GetSetTmSignals(Func<SetTmSignal, bool> predicate)
        {
            lock (_setTmSignals)
            {
                return _setTmSignals.Where(predicate);
            }
        }

        public IEnumerator<Signal> GetEnumerator()
        {
            return _signals.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _signals.GetEnumerator();
        }

        public int Delete(SetTmSignal setTmSignal)
        {
            return Delete(setTmSignal, false);
        }

        /// <summary>
        /// Returns the entry's index before removal, or -1 if it is not in the list; with
        /// keepComments false it simply removes the entry, and with true nothing is removed for an
        /// unknown entry.
        /// </summary>
        public int Delete(SetTmSignal setTmSignal, bool keepComments)
        {
            int pos = 0;
            lock (_setTmSignals)
            {
                pos = _setTmSignals.IndexOf(setTmSignal);
                if (keepComments)
                {
                    if (pos >= 0)
                    {
                        // The list is sorted, so pos + 1 is the next entry in time order, and it
                        // inherits the comments and code lines so they still print in about the
                        // same place.
                        if (pos + 1 < _setTmSignals.Count)
                        {
                            var nextSetTm = _setTmSignals[pos + 1];

                            nextSetTm.InsertComments(setTmSignal.GetComments());
                            nextSetTm.InsertCodeLines(setTmSignal.GetCodeLines());
                        }
                        else
                        {
                            // The last entry has no successor, so its text is parked at routine
                            // level and written after all entries.
                            _newComments.AddRange(setTmSignal.GetComments());
                            _newCodeLines.AddRange(setTmSignal.GetCodeLines());
                        }
                        _setTmSignals.Remove(setTmSignal);
                    }
                }
                else
                {
                    _setTmSignals.Remove(setTmSignal);
                }
            }
            // Runs even when nothing was removed; it re-sorts the list and takes the end time from
            // the new last entry.
            UpdateSequenceEndTime();
            return pos;
        }

        /// <summary>
        /// Position -1 appends; either way the list is re-sorted right after, so the final place is
        /// decided by CompareTo and not by the position given.
        /// </summary>
        public void Insert(SetTmSignal setTmSignal, int position = -1)
        {
            lock (_setTmSignals)
            {
                if (position == -1)
                {
                    _setTmSignals.Add(setTmSignal);
                }
                else
                {
                    _setTmSignals.Insert(position, setTmSignal);
                }
            }
            UpdateSequenceEndTime();
        }

        /// <summary>
        /// Sorts the list and takes the end time from the last entry's WaitFromStart, or 0 when the
        /// list is empty, all under the list lock.
        /// </summary>
        private void UpdateSequenceEndTime()
        {
            SetTmSignal lastSetTmSignal;
            lock (_setTmSignals)
            {
                _setTmSignals.Sort();
                lastSetTmSignal = _setTmSignals.LastOrDefault();
                if (lastSetTmSignal != null)
                {
                    SetSeqEnd(lastSetTmSignal.WaitFromStart);
                }
                else
                {
                    SetSeqEnd(0);
                }
            }
        }

        private Signal CheckListForSignalOrCreate(ISetTmStatment stmt)
        {
            return CheckListForSignalOrCreate(stmt.SignalName);
        }

        /// <summary>
        /// Looks the name up exactly; the first statement with a new name creates and registers its
        /// Signal, and later ones reuse it.
        /// </summary>
        private Signal CheckListForSignalOrCreate(string deviceName)
        {
            var signal = _signals.Where(x => x.Name == deviceName).FirstOrDefault();
            if (signal == null)
            {
                signal = new Signal(deviceName, this);
                _signals.Add(signal);
            }
            return signal;
        }

        /// <summary>
        /// Walks the statements in source order and accumulates their delays; for delays 0.5 and
        /// 1.2 the entries get times 0.5 and 1.7, and the end time becomes 1.7.
        /// </summary>
        private void CreateModel(Parsers.Irc5Cc.Ast.Routine routine)
        {
            double time = 0;
            Signal signal = null;
            int order = 0;

            foreach (var t in routine.Statments)
            {
                var complex = t as ComplexSetTmStatment;

                if (complex != null)
                {
                    // Each complex statement gets its own shared state, which controls that its
                    // full text is written once per export.
                    var shared = new ComplexSetTmSignalSharedState(complex);

                    signal = CheckListForSignalOrCreate(complex);
                    time += complex.DtTime;

                    ComplexSetTmSignal complexSetTmSignal = new ComplexSetTmSignal(signal, complex.Value, time, complex, this, shared, order);
                    _setTmSignals.Add(complexSetTmSignal);
                }
                else
                {
                    signal = CheckListForSignalOrCreate(t);
                    time += t.DtTime;

                    var setTmSignal = new SetTmSignal(signal, t.Value, time, t, this, order);
                    _setTmSignals.Add(setTmSignal);
                }
                // The source position is the final tie-break in CompareTo, so entries with equal
                // time and flags keep their source order.
                order++;
            }

            // Sorting must come before CheckForAutoCorrect, because Delete passes a removed
            // entry's comments to the next entry in list order.
            _setTmSignals.Sort();
            CheckForAutoCorrect();
            SetSeqEnd(time);
        }

        /// <summary>
        /// Builds the model in the same way from the routine in the other parsed form; this form
        /// has no complex statements.
        /// </summary>
        private void CreateModel()
        {
            double time = 0;
            int order = 0;

            foreach (var t in _rw6Routine.GetStatments())
            {
                var signal = CheckListForSignalOrCreate(t);
                time += t.DtTime;

                var setTmSignal = new SetTmSignal(signal, t.Value, time, t, this, order);
                order++;

                _setTmSignals.Add(setTmSignal);
            }
            CheckForAutoCorrect();
            SetSeqEnd(time);
        }

        /// <summary>
        /// For each signal, groups its entries by absolute time; a group of identical values keeps
        /// its first entry and deletes the rest, keeping their comments, while a group with
        /// differing values is only reported.
        /// </summary>
        private void CheckForAutoCorrect()
        {
            foreach (var signal in _signals)
            {

                var grouped = signal.GroupBy(x => x.WaitFromStart);
                var items = grouped
                    .Where(x => x.Count() > 1);

                foreach (var group in items)
                {
                    var firstValue = group.FirstOrDefault().Value;
                    // Two entries at 1.0 with values 1 and 0 cannot both hold, so an unsolved
                    // error is logged at the first entry's location and both entries stay.
                    if (@group.Any(setTm => setTm.Value != firstValue))
                    {
                        _errorList.Add(new AutoCorrectError(
                            "There are multiple SetTmSignals on the same signal name at the same clock time, with different values, can not autocorrect",
                            group.FirstOrDefault().Location,
                            false));
                    }
                    else
                    {
                        // Skip(1) keeps the first entry of the group; each removed duplicate is
                        // logged as solved, with its text computed against its own time, so the
                        // text shows a delay of 0.0.
                        foreach (var setTm in group.Skip(1))
                        {
                            Delete(setTm, true);
                            _errorList.Add(new AutoCorrectError(
                                string.Format("Removed {0}", setTm.ToRwString(setTm.WaitFromStart)),
                                setTm.Location,
                                true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rounds to two decimals, so 1.2349 becomes 1.23 and 1.235 rounds to an even last digit;
        /// floating sums such as 0.1+0.2 land on 0.3.
        /// </summary>
        private void SetSeqEnd(double waitFromStart)
        {
            _sequenceEndTime = Math.Round(waitFromStart, 2);
        }

        /// <summary>
        /// Only the first routine of the list is used, and no module is attached.
        /// </summary>
        internal static CcRoutine CreateModelRw5(IEnumerable<Parsers.Irc5Cc.Ast.Routine> routineList)
        {
            return new CcRoutine(routineList.FirstOrDefault(), null);
        }

        /// <summary>
        /// Sorts first so both writers print entries in time order, because each entry's delay is
        /// computed from the previous entry; any type other than RW6 gives the first form.
        /// </summary>
        internal string ToSequenceString(ccSequenceType ccSequenceType)
        {
            lock (_setTmSignals)
            {
                _setTmSignals.Sort();
            }

            if (ccSequenceType == ccSequenceType.RW6)
            {
                return ToRw6String();
            }
            else
            {
                return ToRw5String();
            }

        }

        /// <summary>
        /// Writes the routine's comments, the proc header, the start code, every entry, the parked
        /// comments and code, the end code and endproc, in that order; ErrorRoutine overrides this
        /// method.
        /// </summary>
        protected virtual string ToRw5String()
        {
            StringBuilder sb = new StringBuilder();

            if (_rw5Routine != null)
            {
                foreach (var comment in _rw5Routine.GetComments())
                {
                    sb.Append("!");
                    sb.AppendLine(comment);
                }
            }

            sb.Append("proc ");
            sb.Append(_name);
            sb.AppendLine("()");


            if (_rw5Routine != null)
            {
                foreach (var codeLine in _rw5Routine.GetCodeAtStart())
                {
                    sb.Append("\t");
                    sb.AppendLine(codeLine);
                }
            }

            lock (_setTmSignals)
            {
                double dt = 0;
                // Each entry prints its delay from the previous entry, so entries at 0.5 and 1.7
                // print 0.5 and 1.2; a complex entry that was already printed returns null, which
                // Append ignores.
                foreach (var signal in _setTmSignals)
                {
                    sb.Append(signal.ToRwString(dt, ccSequenceType.RW5));
                    dt = signal.WaitFromStart;
                }
            }

            foreach (var comment in _newComments)
            {
                sb.Append("\t!");
                sb.AppendLine(comment);

            }

            foreach (var codeLine in _newCodeLines)
            {
                sb.Append("\t");
                sb.AppendLine(codeLine);

            }

            if (_rw5Routine != null)
            {
                foreach (var codeLine in _rw5Routine.GetCodeAtEnd())
                {
                    sb.Append("\t");
                    sb.AppendLine(codeLine);
                }
            }

            sb.AppendLine("endproc");
            // Clears the print-once flags of the complex entries, so the next export writes their
            // blocks again.
            ResetComplexStatments();


            return sb.ToString();
        }

        private void ResetComplexStatments()
        {
            lock (_setTmSignals)
            {
                foreach (var setTmSignal in _setTmSignals)
                {
                    setTmSignal.ToRwStringDone();
                }
            }
        }

        /// <summary>
        /// Writes one line per entry plus the parked comments with a # prefix, with no header or
        /// surrounding code; a complex entry throws NotSupportedException here.
        /// </summary>
        private string ToRw6String()
        {
            StringBuilder sb = new StringBuilder();


            double dt;
            lock (_setTmSignals)
            {
                dt = 0;
                foreach (var signal in _setTmSignals)
                {
                    sb.Append(signal.ToRwString(dt));
                    dt = signal.WaitFromStart;
                }
            }

            foreach (var comment in _newComments)
            {
                sb.Append("#");
                sb.AppendLine(comment);

            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes every parked comment that is equal to any given string, including duplicates.
        /// </summary>
        internal void DeleteComments(IEnumerable<string> comments)
        {
            _newComments.RemoveAll(x => comments.Contains(x));
        }

        internal void DeleteCodeLines(IEnumerable<string> codeLines)
        {
            _newCodeLines.RemoveAll(x => codeLines.Contains(x));
        }

        /// <summary>
        /// Takes over another model's entries, signals, parsed sources, name and end time by
        /// reference, and discards the parked comments and code; the error list and module are not
        /// taken over, and the adopted items keep the routine reference they were built with.
        /// </summary>
        internal void UpdateModel(CcRoutine routineModel)
        {
            _rw5Routine = routineModel._rw5Routine;
            _newComments = new List<string>();
            _newCodeLines = new List<string>();

            lock (_setTmSignals)
            {
                _setTmSignals = routineModel._setTmSignals;
            }

            _signals = routineModel._signals;
            _rw6Routine = routineModel._rw6Routine;
            _rw5Routine = routineModel._rw5Routine;
            _name = routineModel._name;
            _sequenceEndTime = routineModel._sequenceEndTime;
        }

        internal void UpdateEndTime()
        {
            UpdateSequenceEndTime();
        }
    }


    /// <summary>
    /// Stands in for a routine whose text is kept as raw text; its first-form output is exactly
    /// that text followed by a line break.
    /// </summary>
    public class ErrorRoutine : CcRoutine
    {
        private string _text;


        public ErrorRoutine(string name, string text):base(name, null)
        {
            _text = text;
        }

        protected override string ToRw5String()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(_text);
            return sb.ToString();
        }


    }


    /// <summary>
    /// Records one autocorrect result; Solved is true when the duplicate was removed and false when
    /// conflicting values were left unchanged.
    /// </summary>
    public class AutoCorrectError
    {
        private string _message;
        private Parsers.Location _location;
        private bool _solved;

        public AutoCorrectError(string message, Parsers.Location location, bool solved)
        {
            _solved = solved;
            _message = message;
            _location = location;
        }

        public Boolean Solved
        {
            get { return _solved; }
        }

        /// <summary>
        /// Wraps the parser location in a new Location object on every read.
        /// </summary>
        public CcControl.Model.Location Location
        {
            get { return new Location(_location); }
        }

        public string Message
        {
            get { return _message; }
        }

        public Parsers.Location ParserLocation
        {
            get { return _location; }
        }
    }
}
