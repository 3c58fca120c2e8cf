/*
 * Stores per-column grid settings, each a column name and a color, in an XML file. Save and Load
 * log any exception instead of throwing, and Load returns null when the file is missing or can't
 * be read. XmlColor stands in for Color during serialization and writes it as text through its
 * Default property.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    public class AddAColorSettings
    {
        public List<AddAColorColumnSettings> Columns { get; set; } = new List<AddAColorColumnSettings>();

        public static void Save(AddAColorSettings settings, string fullFilePath)
        {
            try
            {
                GenericXmlSerializer<AddAColorSettings> serializer = new GenericXmlSerializer<AddAColorSettings>();
                serializer.Save(fullFilePath, settings);
            }
            catch (System.Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        public static AddAColorSettings Load(string fullFilePath)
        {
            AddAColorSettings settings = null;

            try
            {
                if (File.Exists(fullFilePath))
                {
                    GenericXmlSerializer<AddAColorSettings> serializer = new GenericXmlSerializer<AddAColorSettings>();
                    settings = serializer.Load(fullFilePath);
                }
            }
            catch (System.Exception ex)
            {
                Internal.LogException(ex);
            }
            return settings;
        }
    }

    public class AddAColorColumnSettings
    {
        public string ColumnName { get; set; }

        /// <summary>
        /// The color is written as an XmlColor element rather than as Color's own members.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color ColumnColor { get; set; }
    }
    
    public class XmlColor
    {
        private Color color_ = Color.Black;

        /// <summary>
        /// A parameterless constructor is needed for XML deserialization; the color stays black
        /// until Default is set.
        /// </summary>
        public XmlColor()
        {
        }

        public XmlColor(Color c)
        {
            color_ = c;
        }

        public static implicit operator Color(XmlColor x)
        {
            return x.color_;
        }

        public static implicit operator XmlColor(Color c)
        {
            return new XmlColor(c);
        }

        /// <summary>
        /// Named colors are written by name. Others are written as hex, with the alpha dropped when
        /// fully opaque, e.g. ARGB FF102030 gives "#102030" and 80102030 gives "#80102030".
        /// </summary>
        public static string FromColor(Color color)
        {
            if (color.IsNamedColor)
            {
                return color.Name;
            }

            int argb = color.ToArgb();
            if (((uint)argb >> 24) == 0xff)
            {
                return string.Format("#{0:X6}", (argb & 0xFFFFFF));
            }
            return string.Format("#{0:X8}", argb);
        }

        public static Color ToColor(string value)
        {
            // An empty string, bad hex or any other failure falls through to black.
            try
            {
                if (value[0] == '#')
                {
                    // Six hex digits or fewer get alpha FF added, so "#102030" reads back as
                    // opaque; eight digits carry their own alpha.
                    var apl = value.Length <= 7 ? 0xFF : 0x0;
                    return Color.FromArgb(apl << 24 | int.Parse(value.Substring(1),
                        System.Globalization.NumberStyles.HexNumber));
                }

                return Color.FromName(value);
            }
            catch (System.Exception)
            {
            }
            return Color.Black;
        }

        [XmlText]
        public string Default
        {
            get => FromColor(color_);
            set => color_ = ToColor(value);
        }
    }

}
