/*
 * Carries the controller state string passed with Ctrlstate change events and does not change it
 * afterwards.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel {
    
    public class CtrlstateChangedEventArgs : EventArgs {
        private string _ctrlstate;

        public CtrlstateChangedEventArgs(string ctrlstate) {
            _ctrlstate = ctrlstate;
        }

        public string Ctrlstate {
            get { return _ctrlstate; }
        }

    }
}
