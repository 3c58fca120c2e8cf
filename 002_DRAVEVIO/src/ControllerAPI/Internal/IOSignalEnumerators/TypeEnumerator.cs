/*
 * Filters signals by type flags, and optionally restricts them to a single unit.
 */
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal.IOSignalEnumerators
{
    internal class TypeEnumerator : SignalEnumerator
    {
        IOSignalTypes _types;
        string _unit;

        public TypeEnumerator(IOSignalCollection signals, IOSignalTypes types, string unit)
            : base(signals)
        {
            _types = types;
            _unit = unit;
        }

        protected override bool IsMatch(IOSignalInternal signal)
        {
            // With the Unit flag set, the signal must be on the given unit and carry every
            // requested bit among the five listed types; Unit alone therefore matches every signal
            // on that unit.
            if ((_types & IOSignalTypes.Unit) == IOSignalTypes.Unit)
            {
                if (_unit == signal.Unit)
                {
                    IOSignalTypes type = IOSignalTypes.DigitalInput
                          | IOSignalTypes.DigitalOutput
                          | IOSignalTypes.AnalogInput
                          | IOSignalTypes.AnalogOutput
                          | IOSignalTypes.GroupInput;

                    return ((_types & type & signal.Type) == (_types & type));
                }

                return false;
            }

            // Without Unit, every requested flag must be present in the signal's type.
            return ((_types & signal.Type) == _types);
        }
    }
}
