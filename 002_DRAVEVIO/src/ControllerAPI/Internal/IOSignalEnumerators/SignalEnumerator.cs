/*
 * Base for filtered signal enumerations: MoveNext scans the collection from a stored index for the
 * next signal that the subclass's IsMatch accepts. The object is its own enumerator, so every
 * foreach over one instance shares the same position until Reset is called.
 */
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal.IOSignalEnumerators
{
    internal abstract class SignalEnumerator : IEnumerable, IEnumerator, IEnumerable<IOSignalInternal>, IEnumerator<IOSignalInternal>
    {
        IOSignalInternal _current;
        int _ix;
        IOSignalCollection _signals;

        protected SignalEnumerator(IOSignalCollection signals)
        {
            this._signals = signals;
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public void Reset()
        {
            _ix = 0;
            _current = null;
        }

        public object Current => _current;

        IOSignalInternal IEnumerator<IOSignalInternal>.Current => _current;

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            IOSignalInternal newCurrent = OnMoveNext(ref _ix, _signals);
            if (newCurrent != null)
            {
                // OnMoveNext sets the index to the match, so stepping one past it makes the next
                // scan resume after that signal; with matches at 2 and 5, successive calls leave
                // the index at 3, then 6, and the third call returns false.
                _ix++;
                _current = newCurrent;
                return true;
            }

            return false;
        }

        protected abstract bool IsMatch(IOSignalInternal signal);

        protected virtual IOSignalInternal OnMoveNext(ref int index, IOSignalCollection signals)
        {
            for (int i = index; i < signals.Count; i++)
            {
                if (IsMatch(signals[i]))
                {
                    index = i;
                    return signals[i];
                }
            }

            return null;
        }

        IEnumerator<IOSignalInternal> IEnumerable<IOSignalInternal>.GetEnumerator()
        {
            return this;
        }
    }
}
