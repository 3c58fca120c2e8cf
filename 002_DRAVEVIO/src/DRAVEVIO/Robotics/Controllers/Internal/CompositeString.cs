using System;
using System.Text;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// A formattable string.
    /// </summary>
    internal class CompositeString
    {
        /// <summary>
        /// Prevents external creation of instances.
        /// </summary>
        private CompositeString()
        {

        }
        /// <summary>
        /// Parses the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        public static CompositeString Parse(XmlReader reader)
        {
            CompositeString cs = null;
            DemandElement(reader);
            // An empty element yields null rather than an empty format string, so callers must
            // check for null before calling ToString.
            if (!reader.IsEmptyElement)
            {
                StringBuilder builder = new StringBuilder();
                ParseElement(reader, builder);
                cs = new CompositeString();
                cs._format = builder.ToString();
            }
            return cs;
        }
        /// <summary>
        /// Returns a string representation.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>A string.</returns>
        public string ToString(object[] args)
        {
            // Throws FormatException if an argument index in the format is not less than
            // args.Length.
            return string.Format(_format, args);
        }

        /// <summary>
        /// Demands the element..
        /// </summary>
        /// <param name="reader">The reader.</param>
        private static void DemandElement(XmlReader reader)
        {
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new FormatException();
            }
        }
        /// <summary>
        /// Dispatches the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="builder">The builder.</param>
        private static void DispatchReader(XmlReader reader, StringBuilder builder)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Attribute:
                    break;

                case XmlNodeType.Element:
                    // Element names are compared without regard to case. An arg element becomes a
                    // format placeholder, a p element becomes a line break, and any other element
                    // is rejected.
                    if (String.Compare(reader.Name, "arg", true) == 0)
                    {
                        ParseArg(reader, builder);
                        break;
                    }
                    else if (String.Compare(reader.Name, "p", true) == 0)
                    {
                        builder.AppendLine();
                        break;
                    }
                    else
                    {
                        throw new FormatException();
                    }

                case XmlNodeType.Text:
                case XmlNodeType.Whitespace:
                    builder.Append(reader.Value.Replace("{", "{{").Replace("}", "}}"));
                    break;
            }
        }

        /// <summary>
        /// Parses the arg.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="builder">The builder.</param>
        private static void ParseArg(XmlReader reader, StringBuilder builder)
        {
            int ordinal = Int32.Parse(reader.GetAttribute("ordinal"));
            // Ordinals in the XML start at 1, while format indexes start at 0; for example,
            // ordinal 2 becomes "{1}". An ordinal below 1 is rejected.
            int n = ordinal - 1;
            if (n < 0)
            {
                throw new FormatException();
            }
            // Braces that occur in plain text are appended unescaped, so string.Format treats them
            // as placeholders.
            builder.Append("{" + n.ToString(CultureInfo.InvariantCulture) + "}");
        }

        /// <summary>
        /// Parses the element.
       /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="builder">The builder.</param>
        private static void ParseElement(XmlReader reader, StringBuilder builder)
        {
            string s = reader.Name;
            while (reader.Read())
            {
                DispatchReader(reader, builder);
                // Reading stops at the end tag that has the name of the starting element.
                if (reader.Name == s && reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
            }
        }

        // Member variables.
        private string _format;
    }
}
