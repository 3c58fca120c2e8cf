/*
 * Turns a bound bool into a background brush: true gives a transparent brush and false gives a red
 * shade fading to transparent. Only the bool-to-brush direction is converted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    public class BoolToColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws when value is null or not a bool.
            bool myBool = (bool)value;

            if (myBool)
                return Brushes.Transparent;

            return ShadedRedBackground();
        }

        LinearGradientBrush ShadedRedBackground()
        {
            // The red stop sits at offset -1, before the start point, so the top-left corner is
            // already halfway to transparent and the fade runs on past the bottom-right.
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1.5, 1.5),
                GradientStops = { new GradientStop(Colors.Red, -1), new GradientStop(Colors.Transparent, 1) }
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
