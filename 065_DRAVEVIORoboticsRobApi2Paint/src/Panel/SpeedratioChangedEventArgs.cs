/*
 * Carries the speed ratio that Speedratio had cached when it raised the change event, for its
 * handlers to read.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel {
    public class SpeedratioChangedEventArgs : EventArgs {
       
       private uint _speedratio;

        public SpeedratioChangedEventArgs(uint speedratio) {
            _speedratio = speedratio;
        }

        public uint Speedratio {
            get { return _speedratio; }
        }

    }
}
