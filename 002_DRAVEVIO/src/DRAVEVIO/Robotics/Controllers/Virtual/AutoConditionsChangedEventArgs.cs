/*
 * Carries a list of controller auto conditions with an event. List returns the same list instance
 * the constructor received, not a copy.
 */
using System;
using System.Collections.Generic;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Virtual
{
    internal class AutoConditionsChangedEventArgs : EventArgs
    {
        internal AutoConditionsChangedEventArgs(List<ControllerAutoCondition> conditions)
        {
            _conditions = conditions;
        }

        internal List<ControllerAutoCondition> List
        {
            get { return _conditions; }
        }

        #region Members

        private List<ControllerAutoCondition> _conditions;

        #endregion
    }
}
