using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Internal
{
	/// <summary>
	/// Represents a string of characters that are to be interpreted by the controller's native language. (Needs 
	/// information on format and serialization of the object).
	/// </summary>
	internal class CompositeString
	{
		private string _format;

		private CompositeString()
		{
		}

		public static CompositeString Parse(XmlReader reader)
		{
			CompositeString result = null;

			DemandElement(reader);
			// An empty element yields null, not an empty string.
			if (!reader.IsEmptyElement)
			{
				StringBuilder sb = new StringBuilder();
				ParseElement(reader, sb);
				result = new CompositeString();
				result._format = sb.ToString();
			}

			return result;
		}

		public string ToString(object[] args)
		{
			// Placeholders are the 0-based indexes made by ParseArg, so args[0] fills ordinal 1.
			return string.Format(_format, args);
		}

		private static void DemandElement(XmlReader reader)
		{
			if (reader.NodeType != XmlNodeType.Element)
				throw new FormatException();
		}

		private static void DispatchReader(XmlReader reader, StringBuilder builder)
		{
			switch (reader.NodeType)
			{
				case XmlNodeType.Text:
				case XmlNodeType.Whitespace:
					builder.Append(reader.Value.Replace("{", "{{").Replace("}", "}}"));
					break;

				case XmlNodeType.Element:
					if (string.Compare(reader.Name, "arg", true) == 0)
					{
						ParseArg(reader, builder);
					}
					else if (string.Compare(reader.Name, "p", true) == 0)
					{
						// A "p" element becomes a line break; any element other than "arg" or "p"
						// is rejected.
						builder.AppendLine();
					}
					else
					{
						throw new FormatException();
					}
					break;
			}
		}

		private static void ParseArg(XmlReader reader, StringBuilder builder)
		{
// ReSharper disable UnusedVariable
			string format = reader.GetAttribute("format");
// ReSharper restore UnusedVariable

			int ordinal = int.Parse(reader.GetAttribute("ordinal"));
			// The ordinals in the markup start at 1, while format placeholders start at 0. For
			// example, ordinal="2" becomes "{1}", and ordinal 0 or less is rejected.
			int index = ordinal - 1;
			if (index < 0)
				throw new FormatException();
            builder.Append("{" + index.ToString(CultureInfo.InvariantCulture) + "}");
		}

		private static void ParseElement(XmlReader reader, StringBuilder builder)
		{
			string position = reader.Name;

			while (reader.Read())
			{
				DispatchReader(reader, builder);

				// Reading stops at the end tag that matches the start element's name. A nested
				// element of the same name would end the read early.
				if (reader.Name == position && reader.NodeType == XmlNodeType.EndElement)
					break;
			}
		}
	}
}
