/*
 * Turns an XML text element into a composite format string, then fills it with arguments. Parse
 * walks the element's children: it escapes literal text, maps arg elements to numbered
 * placeholders, p elements to line breaks, and List elements to bulleted or numbered lines.
 * ToString hands the result and the arguments to SafeFormat.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Text;

namespace DRAVEVIO.Robotics.Controllers.Internal {

	internal class CompositeString {

		private string _format;
		
		private CompositeString() {
		}
		
		public static CompositeString Parse(XmlReader reader) {
			CompositeString cs = null;
			
			DemandElement(reader);

			// An empty element yields null rather than an instance.
			if (!reader.IsEmptyElement) {
				var builder = new StringBuilder();
				ParseElement(reader, builder);
				cs = new CompositeString();
				cs._format = builder.ToString();
			}
			
			return cs;
		}

		public string ToString(string[] args) {
			return RobotStudio.Services.RobApi.Retained.RobElogTexts.SafeFormat(_format, args);
		}

		private static void DemandElement(XmlReader reader) {
			if (reader.NodeType != XmlNodeType.Element)
				throw new FormatException();
		}
		
		private static void DispatchReader(XmlReader reader, StringBuilder builder) {
			switch (reader.NodeType) {
				case XmlNodeType.Text:
				case XmlNodeType.Whitespace:
					// Doubling braces keeps literal text such as {x} from being read as a
					// placeholder.
					builder.Append(reader.Value.Replace("{", "{{").Replace("}", "}}"));
					break;
				case XmlNodeType.Element:
					// Any other child element name rejects the whole text with a FormatException.
					if (String.Equals(reader.Name, "arg", StringComparison.OrdinalIgnoreCase))
						ParseArg(reader, builder);
					else if (String.Equals(reader.Name, "p", StringComparison.OrdinalIgnoreCase))
						builder.AppendLine();
					else if (String.Equals(reader.Name, "List", StringComparison.OrdinalIgnoreCase))
						ParseList(reader, builder);
					else
						throw new FormatException();
					break;
			}
		}
		
		private static void ParseList(XmlReader reader, StringBuilder builder) {
			var type = reader.GetAttribute("type");
			var typeNum = (type == "numbered");
			var lineNum = 1;
			
			if (builder.Length > 0)
				builder.AppendLine();
			
			while (reader.Read()) {
				switch (reader.NodeType) {
					case XmlNodeType.Element:
						builder.Append(' ');
						// Numbered lists give " 1. ", " 2. " and so on; any other type attribute,
						// or none, gives a bullet.
						builder.Append(typeNum ? (lineNum++).ToString() + ". " : "• ");
						reader.Read();
						DispatchReader(reader, builder);
						builder.AppendLine();
						reader.Read();
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}
		
		private static void ParseArg(XmlReader reader, StringBuilder builder) {
			var format = reader.GetAttribute("format");
			// Ordinals are one-based: ordinal="2" becomes {1}, while 0 or below throws
			// FormatException.
			var argIndex = Int32.Parse(reader.GetAttribute("ordinal")) - 1;
			
			if (argIndex < 0)
				throw new FormatException();
			 
			builder.Append("{" + argIndex.ToString(CultureInfo.InvariantCulture) + "}");
		}
		
		private static void ParseElement(XmlReader reader, StringBuilder builder) {
			var name = reader.Name;

			while (reader.Read()) {
				DispatchReader(reader, builder);
				// Stops at the end tag matching the starting element's name; for <T>Hi <arg
				// ordinal="1"/></T> the builder ends as "Hi {0}".
				if (reader.Name == name && reader.NodeType == XmlNodeType.EndElement)
					break;
			}
		}
	}
}
