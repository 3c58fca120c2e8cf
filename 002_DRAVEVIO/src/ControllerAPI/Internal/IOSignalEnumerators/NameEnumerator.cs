/*
 * Enumerates signals whose name exactly equals one of the given names, found by a linear scan
 * using case-sensitive string equality; an empty list matches nothing.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal.IOSignalEnumerators
{
    internal class NameEnumerator : SignalEnumerator
    {
        List<string> _names;

        public NameEnumerator(IOSignalCollection signals, List<string> names)
            : base(signals)
        {
            this._names = names;
        }

        protected override bool IsMatch(IOSignalInternal signal)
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
    }
}
