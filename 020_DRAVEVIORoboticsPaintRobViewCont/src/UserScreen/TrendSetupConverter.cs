using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
    /// <summary>
    /// Converts a trend setup to and from its XML text (how a user screen file keeps it) and lets
    /// the property grid expand it.
    /// </summary>
    public class TrendSetupConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                Control owner = context == null ? null : context.Instance as Control;
                return new TrendSetup(text, owner == null ? string.Empty : owner.Name);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is TrendSetup)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
