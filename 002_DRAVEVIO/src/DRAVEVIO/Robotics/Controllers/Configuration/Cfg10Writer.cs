namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>Serializer writing in RobotStudio CFG in RobotWare version 1.0</summary>
    /// <remarks>
    /// This implementation of IWriter uses the following standards:-
    /// - Only Windows-1252 encoding.
    /// - Fixed length attribute separator is " \" (space, backslash) and the length is defined in property
    /// - Values are embedded with "" (quotes) if the exist in the string.
    /// </remarks>
    public class Cfg10Writer : Writer
    {
        bool _disposed;
        readonly StringBuilder _lineBuilder = new StringBuilder();
        const int MaxChar = 255;
        readonly int _MaxChar;
        const string SpacesNewRow = "     ";
        const char StringStart = '"';
        const string EndOfLine = " \\";
        int _charCount;
        readonly StreamWriter _writer;

        /// <summary>Initializes a new instance of the Cfg10Writer class</summary>
        /// <param name="stream">Stream to write to</param>
        /// <exception cref="System.ArgumentNullException">
        /// If stream is null.
        /// </exception>
        public Cfg10Writer(Stream stream) : this(stream, MaxChar)
        { }


        /// <summary>Initializes a new instance of the Cfg10Writer class</summary>
        /// <param name="stream">Stream to write to</param>
        /// <param name="MaxCharRow">Max characters of FC-separator</param>
        /// <exception cref="System.ArgumentNullException">
        /// If stream is null.
        /// </exception>
        public Cfg10Writer(Stream stream, int MaxCharRow)
        {
            _writer = new StreamWriter(stream, Encoding.GetEncoding("Windows-1252"));
            _MaxChar = MaxCharRow;
        }


        public override void Flush()
        {
            base.Flush();
            _writer.Flush();
        }

        /// <summary>Writes an attribute</summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Attribute value, or null for an attribute without a value</param>
        public override void WriteAttribute(string name, string value)
        {
            base.WriteAttribute(name, value);
            // +1 comma, +2 bracket, +2 space, +2 brackes, + 1 space = 8 for WriteAttributeValue
            // +1 comma, +1 bracket, +2 space, +2 brackes, + 1 space = 7 for WriteAttributeValueNoq
            // +1 comma, +2 bracket, +2 space, +1 bracket, + 1 space = 7 for WriteAttributeValueNob

            string format = value != null ? @" -{0} {1}" : @" -{0}";
            // Predicts the width of the line once this attribute is added, including the trailing
            // " \" mark. If that width exceeds the limit, the attribute starts a new continuation
            // row. For example, name "Name", value "abc" and 20 characters already on the row give
            // 8+4+3+20+2 = 37.
            int maxZwAttributeWithFC = value != null ? 8 + name.Length + value.Length + _charCount + EndOfLine.Length :
                                                    7 + name.Length + _charCount + EndOfLine.Length;
            // A single attribute longer than the limit still gets written, on its own continuation
            // row, so rows are not hard-capped.
            if (maxZwAttributeWithFC > _MaxChar)
            {
                _lineBuilder.AppendLine(EndOfLine);
                _lineBuilder.Append(SpacesNewRow);
                _charCount = SpacesNewRow.Length;
            }

            int index = _lineBuilder.Length;
            _lineBuilder.AppendFormat(CultureInfo.CurrentCulture, format, name, InsertEscape(value));
            // Counts the characters actually appended, so the doubled quotes added by InsertEscape
            // are included in the row width.
            _charCount += _lineBuilder.Length - index;
        }

        /// <summary>Writes a header</summary>
        /// <param name="cfgVersion">Configuration version</param>
        /// <param name="ctrlHighVersion">Controller software higher version</param>
        /// <param name="ctrlLowVersion">Controller software lower version</param>
        public override void WriteHeader(string domain, string cfgVersion,
                string ctrlHighVersion, string ctrlLowVersion)
        {
            base.WriteHeader(domain, cfgVersion, ctrlHighVersion, ctrlLowVersion);

            // Both controller versions must be given together; one without the other throws
            // ArgumentException after the base class has already changed state.
            if (ctrlHighVersion != null && ctrlLowVersion != null)
            {
                WriteLine("{0}:{1}:{2}:{3}::", domain, cfgVersion,
                          ctrlHighVersion, ctrlLowVersion);
            }
            else if (ctrlHighVersion == null && ctrlLowVersion == null)
            {
                WriteLine("{0}:{1}::", domain, cfgVersion);
            }
            else
            {
                throw new ArgumentException();
            }
            WriteLine(); // Empty line after header
        }

        /// <summary>Writes the unit properties</summary>
        /// <param name="properties">Unit properties</param>
        public override void WriteProperties(string properties)
        {
            base.WriteProperties(properties);

            if (!String.IsNullOrEmpty(properties))
            {
                // Insert '#' at start of new line
                StringBuilder sb = new StringBuilder();
                sb.Append('#');
                sb.Append(properties);
                sb.Replace("\r", String.Empty);
                // Trailing line breaks are removed so the text does not end in an empty "#"
                // comment line. This assumes properties still holds at least one character after
                // the carriage returns are removed; a value made only of carriage returns leaves
                // the builder empty and indexing it throws.
                while (sb[sb.Length - 1] == '\n')
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                // Every inner line gets its own "#" prefix, which is the form ParseComment(true)
                // reads back.
                sb.Replace("\n", "\r\n#");

                WriteLine("{0}", sb.ToString());
                WriteLine(); // Empty line after comments
            }
        }

        public override void WriteStartInstance()
        {
            base.WriteStartInstance();

            // The instance text is buffered so the row layout can be decided per attribute, and it
            // is written in one piece by WriteEndInstance.
            _lineBuilder.Length = 0;
            _lineBuilder.AppendLine();
            _lineBuilder.Append(SpacesNewRow);
        }

        /// <summary>Ends the current instance</summary>
        /// <exception cref="System.InvalidOperationException">
        /// If the current state is not instance
        /// </exception>
        public override void WriteEndInstance()
        {
            base.WriteEndInstance();
            WriteLine("{0}", _lineBuilder.ToString());
        }

        /// <summary>Starts a new type with an optional alias</summary>
        /// <param name="name">Type name</param>
        /// <param name="alias">Type alias</param>
        public override void WriteStartType(string name, string alias)
        {
            base.WriteStartType(name, alias);
            string format = alias != null ? "{0} = {1}:" : "{0}:";
            WriteLine(format, name, alias);
        }

        /// <summary>Ends the current type</summary>
        /// <exception cref="System.InvalidOperationException">
        /// If the current state is not type.
        /// </exception>
        public override void WriteEndType()
        {
            base.WriteEndType();
            WriteLine(); // Type separation
        }


        /// <summary>Releasees resources</summary>
        /// <param name="disposing">
        /// true if resources must be released
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            base.Dispose(disposing);

            if (disposing)
            {
                _writer.Dispose();
            }
            _disposed = true;
        }


        /// <summary>Inserts a string in the correct format</summary>
        /// <param name="value">A string to be inserted in its correct form</param>
        /// <remarks>
        /// <para>
        /// Strings not starting with a quotation mark <c>"</c> are inserted as they are.
        /// </para>
        /// <para>
        /// Inserted strings starting with a quotation mark <c>"</c> is inserted as
        /// such and any internal quotation mark is doubled, that is changed into
        /// two subsequent quotation marks.
        /// </para>
        /// </remarks>
        string InsertEscape(string value)
        {
            // Only values that begin with a quote are treated as quoted strings; any other value
            // is written exactly as given.
            if (!String.IsNullOrEmpty(value) && value[0] == StringStart)
            {
                value = InsertQuoteEsc(value);
            }
            return value;
        }

        /// <summary>Inserts a qouted string</summary>
        /// <param name="value">A qouted string to be inserted in its correct form</param>
        /// <remarks>
        /// This method does not leverage StringBuilder.Replace which is not efficient since
        /// multiple quotation marks builds up a length value per occurrence instead of upon
        /// completion.
        /// </remarks>
        static string InsertQuoteEsc(string value)
        {
            // Assumes the value ends with the closing quote. The first and last characters are
            // copied unchanged, and only inner quotes are doubled, so "a"b" becomes "a""b". A
            // value made of a single quote comes out as two quotes.
            int length = value.Length - 1;
            StringBuilder sb = new StringBuilder(value[0].ToString(CultureInfo.CurrentCulture), value.Length);
            for (int n = 1; n < length; n++)
            {
                sb.Append(value[n]);
                if (value[n] == StringStart)
                {
                    sb.Append(StringStart);
                }
            }
            sb.Append(value[length]); // Closing string quotation mark
            return sb.ToString();
        }

        /// <summary>Writes a line</summary>
        /// <param name="format">Format string</param>
        /// <param name="args">List of arguments</param>
        void WriteLine(string format, params object[] args)
        {
            _writer.WriteLine(format, args);
            // Any write through the stream writer ends a line, so the row width counter restarts
            // at zero.
            _charCount = 0;
        }

        /// <summary>Writes an empty line line</summary>
        void WriteLine()
        {
            _writer.WriteLine();
            _charCount = 0;
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
