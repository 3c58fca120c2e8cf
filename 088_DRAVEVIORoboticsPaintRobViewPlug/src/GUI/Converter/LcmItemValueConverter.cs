/*
 * A one-way WPF converter that renders an LCM grid cell as text. It picks the format from the
 * runtime type of the value and falls back to a question mark.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI.Converter
{
    /// <summary>
    /// Defines how to convert value to string displayed in LCM datagrid.
    /// </summary>
    public class LcmItemValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Doubles and ints use the invariant N0 pattern, which adds group separators and
                // no decimals. For example, 1234.6 becomes "1,235" and 42 becomes "42".
                if (value is double)
                    return ((double)value).ToString("N0", CultureInfo.InvariantCulture);
                else if (value is int)
                    return ((int)value).ToString("N0", CultureInfo.InvariantCulture);
                else if (value is string)
                    return value as string;
                else if (value is bool)
                    return (bool)value == false ? "False" : "True";
                else if (value is Robot)
                {
                    var robot = value as Robot;

                    // A Robot is shown by its Name, and this returns null rather than "?" when
                    // that name is null.
                    if (robot != null)
                        return robot.Name;
                }
            }

            // This is reached for null and for any other type, such as long, float or decimal.
            return "?";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
