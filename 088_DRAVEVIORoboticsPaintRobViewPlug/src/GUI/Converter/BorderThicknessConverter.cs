/*
 * A one-way WPF converter that turns a bound boolean into a border thickness of 1 when it is true
 * and 0 otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI.Converter
{
    /// <summary>
    /// Converts a boolean to a border thickness of 1 or 0.
    /// </summary>
    public class BorderThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value falls through to 0 instead of throwing. The result is a
            // boxed int, not a Thickness.
            if (value != null && value is bool && (bool)value == true)
                return 1;
            else
                return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
