/*
 * Snapshot of a signal's name, value and state, copied when the args are built and kept next to
 * the signal itself. The copies do not follow later changes to the signal.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.IoSystem
{
    public class IoSignalChangedEventArgs : EventArgs
    {
        public IoSignalChangedEventArgs(IoSignal ioSignal)
        {
            this.IoSignal = ioSignal;

            Value = ioSignal.Value;
            Name = ioSignal.Name;
            State = ioSignal.State;
        }

        public IoSignal IoSignal { get; private set; }

        //ios_signal properties
        public string Name { get; private set; }

        public string Value { get; private set; }

        public string State { get; private set; }
    }
}
