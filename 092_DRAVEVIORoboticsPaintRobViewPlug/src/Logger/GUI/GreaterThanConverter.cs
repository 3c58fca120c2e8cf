/*
 * Turns a bound number into a boolean that is true only when the number is greater than
 * TriggerValue, for one-way bindings.
 */
using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    public class GreaterThanConverter : IValueConverter

    {
        public int TriggerValue
        { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The boxed value must be a double: with TriggerValue 5, 5.5 gives true and 5.0 gives
            // false.
            return (double)value > TriggerValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Nope.");
        }
    }

    
}
