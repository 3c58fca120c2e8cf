/*
 * Carries the operating mode string passed with Opmode change events and does not change it
 * afterwards.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel {
    
    public class OpmodeChangedEventArgs : EventArgs {
        private string _opmode;

        public OpmodeChangedEventArgs(string opmode) {
            _opmode = opmode;
        }

        public string Opmode {
            get { return _opmode; }
        }

    }
}
