using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data
{
    /// <summary>
    /// Describes how values of one type are edited in a drop-down: the type's editor (for the
    /// value preview), its standard values and their text.
    /// </summary>
    public class GenericValueEditor
    {
        private readonly Type _valueType;
        private readonly TypeConverter _converter;

        public GenericValueEditor(Type valueType)
        {
            _valueType = valueType;
            _converter = TypeDescriptor.GetConverter(valueType);
            Editor = TypeDescriptor.GetEditor(valueType, typeof(UITypeEditor)) as UITypeEditor;
            paintValueSupported = Editor != null && Editor.GetPaintValueSupported();
        }

        /// <summary>The editor of the value type, which paints the value previews.</summary>
        public UITypeEditor Editor { get; private set; }

        /// <summary>The area of the edited value; the drop-down is at least as wide.</summary>
        public Rectangle Bounds { get; set; }

        /// <summary>Shows only the preview of each value, without its text.</summary>
        public bool ShowPreviewOnly { get; set; }

        /// <summary>True when <see cref="Editor"/> can paint value previews.</summary>
        public bool paintValueSupported;

        public object[] GetStandardValues()
        {
            ICollection values = _converter.GetStandardValuesSupported() ? _converter.GetStandardValues() : null;
            if (values == null)
            {
                return new object[0];
            }
            var result = new object[values.Count];
            values.CopyTo(result, 0);
            return result;
        }

        public string GetValueAsText(object value)
        {
            return _converter.ConvertToString(value);
        }
    }
}
