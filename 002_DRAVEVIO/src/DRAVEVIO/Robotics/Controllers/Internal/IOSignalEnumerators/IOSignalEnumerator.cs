/*
 * Filters an IOSignalCollection lazily during enumeration, with subclasses supplying the match
 * test. The base object is both the enumerable and its own enumerator, so every foreach over the
 * same instance shares one position. NameEnumerator matches names from a list; TypeEnumerator
 * matches type flags and, optionally, a unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal.IOSignalEnumerators
{
    internal abstract class SignalEnumerator : IEnumerable, IEnumerator
    {
        #region IEnumerable Members

        /// <summary>
        /// Returns itself without resetting, so a second foreach over the same object continues
        /// after the last position unless Reset is called first.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this;
        }

        #endregion
        #region IEnumerator Members
        public void Reset()
        {
            _ix = 0;
            _current = null;
        }
        public object Current
        {
            get { return this._current; }
        }

        /// <summary>
        /// OnMoveNext moves the index onto the matching position, and this method then steps past
        /// it. Example: with signals A, B, C and only C matching, the scan from 0 stops at 2 and
        /// the index becomes 3. The next call finds nothing and returns false, leaving Current at
        /// C.
        /// </summary>
        public bool MoveNext()
        {
            IOSignal current = null;
            bool moved = false;
            current = OnMoveNext(ref this._ix, this._signals);
            moved = current != null;
            if (moved)
            {
                _ix++;
                _current = current;
            }
            return moved;
        }
        #endregion
        #region Abstract and Virtual members
        protected abstract bool IsMatch(IOSignal signal);

        protected virtual IOSignal OnMoveNext(ref int index, IOSignalCollection signals)
        {
            for (int i = index; i < signals.Count; i++)
            {
                if (this.IsMatch(signals[i]))
                {
                    index = i;
                    return signals[i];
                }
            }

            return null;
        }

        #endregion
        #region Constructor & Members

        protected SignalEnumerator(IOSignalCollection signals)
        {
            this._signals = signals;
        }

        private IOSignal _current;
        private int _ix;
        private IOSignalCollection _signals;
        #endregion
    }
    #region Concrete iterator classes
    internal class NameEnumerator : SignalEnumerator
    {
        public NameEnumerator(IOSignalCollection signals, List<string> names)
            : base(signals)
        {
            _names = names;
        }

        /// <summary>
        /// Exact, case-sensitive name comparison. Results follow collection order, not the order of
        /// the name list.
        /// </summary>
        protected override bool IsMatch(IOSignal signal)
        {
            for (int i = 0; i < _names.Count; i++)
            {
                if (_names[i] == signal.Name)
                {
                    return true;
                }
            }

            return false;
        }

        private List<string> _names;
    }

    internal class TypeEnumerator : SignalEnumerator
    {
        public TypeEnumerator(IOSignalCollection signals, Adapters.IOSignalTypes types, string unit)
            : base(signals)
        {
            _types = types;
            _unit = unit;
        }

        /// <summary>
        /// Without the Unit flag, a signal matches when it has every requested type flag, possibly
        /// with more. With Unit set, the unit strings must be equal, and only the requested flags
        /// inside a fixed mask are compared.
        /// </summary>
        protected override bool IsMatch(IOSignal signal)
        {
            const Adapters.IOSignalTypes Param = (Adapters.IOSignalTypes)0x8F;
            
            if ((this._types & Adapters.IOSignalTypes.Unit) == Adapters.IOSignalTypes.Unit)
            {
                if (this._unit != signal.Unit)
                {
                    return false;
                }

                return ((this._types & Param & signal.Type) == (this._types & Param));
            }

            return (this._types & signal.Type) == _types;
        }

        private Adapters.IOSignalTypes _types;
        private string _unit;
    }
    #endregion
}
