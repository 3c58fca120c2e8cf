/*
 * Holds one named signal shown on a conveyor object and its latest value as text. Value changes go
 * through SetProperty, and Update reads the value from a data-source update by matching
 * SignalName.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
    public class DataObjects : BindableBase
    {
        public string Name { get; set; }


        private string _value;
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                SetProperty(ref _value, value);
            }
        }

        /// <summary>
        /// Returns Hidden rather than Collapsed, so WPF still reserves the label's space when Name
        /// is blank.
        /// </summary>
        public System.Windows.Visibility ShowName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name))
                    return System.Windows.Visibility.Hidden;
                else return System.Windows.Visibility.Visible;
            }
        }

        public string SignalName { get; internal set; }

        internal void Update(IDataSource sender, IDataServerTag[] newValue)
        {
            if (newValue != null && sender != null && sender.MetaData != null)
            {
                // The tag array is indexed by the position of SignalName in MetaData.Tags, so the
                // array must follow that order. A missing signal or a null value keeps the
                // previous text.
                var index = sender.MetaData.Tags.IndexOf(SignalName);

                if(index >= 0)
                {
                    var adtsDataServerTag = newValue[index];

                    if(adtsDataServerTag != null && adtsDataServerTag.Value != null)
                    {
                        Value = adtsDataServerTag.Value + "";
                    }
                }
            }
        }
    }
}
