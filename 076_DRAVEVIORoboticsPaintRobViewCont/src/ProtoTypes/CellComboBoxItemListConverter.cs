using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    /// <summary>
    /// Converts a combo box's item list to and from text, as a user screen file keeps it:
    /// "value:text" entries separated by ';' (a ';' or '\' in a text is escaped with '\').
    /// </summary>
    public class CellComboBoxItemListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            List<CellComboBoxItem> items = value as List<CellComboBoxItem>;
            if (destinationType == typeof(string) && items != null)
            {
                StringBuilder text = new StringBuilder();
                foreach (CellComboBoxItem item in items)
                {
                    if (text.Length > 0)
                    {
                        text.Append(';');
                    }
                    text.Append(item.Value.ToString(CultureInfo.InvariantCulture)).Append(':');
                    text.Append((item.Text ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;"));
                }
                return text.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            List<CellComboBoxItem> items = new List<CellComboBoxItem>();
            StringBuilder entry = new StringBuilder();
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == ';')
                {
                    if (entry.Length > 0)
                    {
                        items.Add(ParseItem(entry.ToString()));
                    }
                    entry.Clear();
                }
                else if (text[i] == '\\' && i + 1 < text.Length)
                {
                    entry.Append(text[++i]);
                }
                else
                {
                    entry.Append(text[i]);
                }
            }
            return items;
        }

        private static CellComboBoxItem ParseItem(string entry)
        {
            int colon = entry.IndexOf(':');
            if (colon < 0)
            {
                throw new FormatException("A combo box item needs the form value:text, not \"" + entry + "\".");
            }
            int value = int.Parse(entry.Substring(0, colon), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return new CellComboBoxItem(entry.Substring(colon + 1), value);
        }
    }
}
