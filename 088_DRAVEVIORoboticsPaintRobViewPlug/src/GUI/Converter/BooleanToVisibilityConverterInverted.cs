/*
 * A one-way WPF converter that shows an element when the bound boolean is false and collapses it
 * when the boolean is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI.Converter
{
    /// <summary>
    /// Converts true to collapsed and false to visible.
    /// </summary>
    public class BooleanToVisibilityConverterInverted
        : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on null or on any value that is not a bool, so the binding
            // source must always supply a bool.
            if ((bool)value)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
