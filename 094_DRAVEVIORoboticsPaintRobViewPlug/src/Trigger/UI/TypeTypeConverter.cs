using System;
using System.ComponentModel;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI
{
    /// <summary>
    /// Converts a <see cref="System.Type"/> to its assembly-qualified name and back.
    /// </summary>
    public class TypeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return System.Type.GetType(text, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            System.Type type = value as System.Type;
            if (destinationType == typeof(string) && type != null)
            {
                return type.AssemblyQualifiedName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
