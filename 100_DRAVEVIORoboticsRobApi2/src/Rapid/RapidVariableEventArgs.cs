/*
 * Event data for a RapidVariable change; Value holds the string cached when the event was raised,
 * and handlers can reassign it.
 */
namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    using System;

    public class RapidVariableEventArgs : EventArgs
    {
        private RapidVariable _rapidVariable;
        private string _value;


        public RapidVariableEventArgs(RapidVariable rapidVariable , string _value)
        {
            _rapidVariable =  rapidVariable;
            Value = _value;
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
