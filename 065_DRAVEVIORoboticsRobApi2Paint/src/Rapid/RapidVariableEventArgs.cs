/*
 * Event data carrying the value a RAPID variable held when its changed event was raised.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid
{
    public class RapidVariableEventArgs : EventArgs
    {
        private RapidVariable _rapidVariable;
        private string _value;

        public RapidVariableEventArgs(RapidVariable rapidVariable, string _value)
        {
            this._rapidVariable = rapidVariable;
            Value = _value;
        }

        public string Value { get => _value; set => _value = value; }
    }
}
