/*
 * Turns a CavityState enum value into display text for a WPF binding, using the text of the
 * member's Description attribute when it has one and otherwise the member's name; conversion is
 * one-way.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Converters
{
    /// <summary>
    /// Convert the integer value to the corresponding text.
    /// </summary>
    public class CavityStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is CavityState)
                {
                    CavityState Type = (CavityState)value;
                    // Looks up the enum field whose name matches the value; a value that matches
                    // no named member makes GetField return null, the chained call throws, and the
                    // catch sends it on to the integer cast below.
                    DescriptionAttribute[] ValueSet = (DescriptionAttribute[])Type.GetType().GetField(Type.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (ValueSet != null && ValueSet.Length > 0)
                        return ValueSet[0].Description;
                    else
                        return Type.ToString();
                }
            }
            catch { /* Just skip to last line */ }

            return (int)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
