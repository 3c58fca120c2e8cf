namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>Scanner class that exposes functionality to scan tokens from a stream</summary>
    /// <remarks>
    /// The scanner class adapts and abstracts access so that it is easier to work with streams.
    /// It reads from buffers and provides one token look ahead functionality.
    /// 
    /// Whenever the peek is true the peek variables are used. When peek is false the corresponding
    /// get variables are used.
    /// </remarks>
    public class Scanner : IDisposable
    {
        const int ChunkSize = 256;

        const string Continue = @"\";
        const string CommentStart = @"#";
        const string Dash = @"-";
        const char EndOfStream = '\0';
        const string LineFeed = "\n";
        const string NewLine = "\r\n";
        const string Separators = ":=";
        const string StringStart = "\"";
        const string Whitespace = " \t\r";

        char _nextChar;
        Token _nextToken;
        readonly StreamReader _reader;
        readonly TraceSource _traceSource = new TraceSource(
                "DRAVEVIO.Robotics.Controllers.Configuration.Scanner");

        int _column = 1;
        bool _peekChar = true;
        bool _peekToken = true;
        int _row = 1;
        readonly StringBuilder _tokenText = new StringBuilder(ChunkSize);


        /// <summary>Initializes a new instance of the Scanner class</summary>
        /// <param name="stream">Stream to scan from</param>
        /// <exception cref="System.ArgumentNullException">
        /// If stream is null
        /// </exception>
        public Scanner(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // Uses the same Windows-1252 encoding as Cfg10Writer so that files round-trip.
            _reader = new StreamReader(new BufferedStream(stream, ChunkSize),
                                        Encoding.GetEncoding("Windows-1252"));
        }


        /// <summary>
        /// Releases resources
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _reader.Dispose();
        }

        /// <summary>
        /// Gets next character from stream. At end of stream returns End of Stream character.
        /// </summary>
        /// <returns>
        /// The next character on the stream
        /// </returns>
        public char GetChar()
        {
            char c;
            if (!_peekChar)
            {
                _peekChar = true; // Reset peek
                c = _nextChar; // Use peeked
            }
            else
            {
                c = InternalGetChar(); // Use new
            }

            // Make an internal row/column bookkeeping
            if (ContainsChar(LineFeed, c))
            {
                ++_row;
                _column = 0; // Starting at 1:st column
            }
            ++_column;

            return c;
        }

        /// <summary>
        /// Gets next token from configuration stream.
        /// </summary>
        /// <returns>
        /// A token
        /// </returns>
        public Token GetToken()
        {
            if (!_peekToken)
            {
                _peekToken = true; // Reset peek
                return _nextToken; // Use peeked
            }
            return InternalGetToken(); // Use new
        }

        /// <summary>
        /// Peeks next character on configuration stream.
        /// </summary>
        /// <returns>
        /// The next character on the stream
        /// </returns>
        public char PeekChar()
        {
            if (_peekChar)
            {
                _peekChar = false; // Enable peek
                _nextChar = InternalGetChar();
            }
            return _nextChar;
        }

        /// <summary>
        /// Peeks next token from configuration stream.
        /// </summary>
        /// <returns>
        /// A token
        /// </returns>
        public Token PeekToken()
        {
            if (_peekToken)
            {
                _peekToken = false; // Enable peek
                _nextToken = InternalGetToken();
            }
            return _nextToken;
        }

        // Clear the internal token text container
        void ClearTokenText()
        {
            _tokenText.Length = 0;
        }

        // Creates a token based on a non simple (=special) character
        Token CreateToken(char c, TokenType type)
        {
            return new Token(c, type) { Column = _column, Row = _row };
        }

        // Creates a token based on token text
        Token CreateToken(string s, TokenType type)
        {
            return new Token(s, type) { Column = _column, Row = _row };
        }

        // Creates a token based on null, token text or a single character
        Token CreateToken(TokenType type)
        {
            if (_tokenText.Length != 0)
            {
                return CreateToken(_tokenText.ToString(), type);
            }
            // A token with no collected text consumes the peeked character itself, as happens for
            // separators, line feeds, continue marks and end of stream.
            return CreateToken(GetChar(), type);
        }

        // query-method to the charset
        static bool ContainsChar(string text, char c)
        {
            return text.IndexOf(c) >= 0;
        }

        // query-method to the charset
        static TokenType GetSimpleTokenType(char c)
        {
            TokenType type = TokenType.Unknown;
            if (ContainsChar(LineFeed, c))
            {
                type = TokenType.LineFeed;
            }
            else if (ContainsChar(Separators, c))
            {
                type = TokenType.Separator;
            }
            else if (ContainsChar(Continue, c))
            {
                type = TokenType.Continue;
            }
            return type;
        }

        // Gets a char from stream, and returns EndOfStream character (as char) when reaching end of stream 
        char InternalGetChar()
        {
            int n = _reader.Read(); // This is really an int when not EndOfStream
            if (n != -1)
            {
                return (char)n;
            }
            // End of stream is reported as a NUL character, so a real NUL in the input is also
            // read as end of stream.
            return EndOfStream;
        }

        // Gets a token from stream
        Token InternalGetToken()
        {
            ClearTokenText();

            char peek;
            // Carriage returns count as whitespace, so a CRLF line ending reaches the parser as a
            // single line-feed token.
            while (IsWhitespace(peek = PeekChar()))
            {
                GetChar(); // Strip whitespaces
            }

            if (IsSeparator(peek))
            {
                return ParseSimpleToken(peek); // Parse separators, line feeds and continue marks
            }
            if (IsStringStart(peek)) // Parse a string
            {
                return ParseStringToken(peek);
            }
            if (IsCommentStart(peek)) // Parse a comment
            {
                return ParseCommentToken(peek);
            }
            if (IsEndOfStream(peek)) // Parse end of stream
            {
                return ParseEndOfStream(peek);
            }
            return ParseToken(peek); // Parse a token string
        }

        static bool IsCommentStart(char c)
        {
            return ContainsChar(CommentStart, c);
        }

        static bool IsDash(char c)
        {
            return ContainsChar(Dash, c);
        }

        static bool IsEndOfStream(char c)
        {
            return c == EndOfStream;
        }

        static bool IsNewLine(char c)
        {
            return ContainsChar(NewLine, c);
        }

        static bool IsSeparator(char c)
        {
            return GetSimpleTokenType(c) != TokenType.Unknown;
        }

        static bool IsStringStart(char c)
        {
            return ContainsChar(StringStart, c);
        }

        static bool IsWhitespace(char c)
        {
            return ContainsChar(Whitespace, c);
        }

        // Parses comment token
        Token ParseCommentToken(char peek)
        {
            TraceParse(peek, "ParseCommentToken");

            do
            {
                _tokenText.Append(GetChar());
                peek = PeekChar();
            } while (!IsNewLine(peek) && !IsEndOfStream(peek));

            return CreateToken(TokenType.Comment);
        }

        Token ParseEndOfStream(char peek)
        {
            TraceParse(peek, "ParseEndOfStream");

            // Eat end of stream char 
            return CreateToken(TokenType.EndOfStream);
        }

        Token ParseSimpleToken(char peek)
        {
            TraceParse(peek, "ParseSimpleToken");

            return CreateToken(GetSimpleTokenType(peek));
        }

        // Parses a string
        // Doubled quotes ("") inside the string become a single quote
        Token ParseStringToken(char peek)
        {
            TraceParse(peek, "ParseStringToken");

            bool more = true;

            // Eat the string start character `"'
            _tokenText.Append(GetChar()); // " character included in string text

            while (more)
            {
                peek = PeekChar();
                if (IsStringStart(peek))
                {
                    // Quote characters stay in the token text. When a quote is followed by a
                    // second quote, the first is kept and the second is dropped, so "" inside a
                    // string becomes a single ".
                    _tokenText.Append(GetChar()); // Closing " char included in string text

                    // Look for continuation of string concatenation format ""
                    if (IsStringStart(PeekChar()))
                    {
                        GetChar(); // Strip continue ' " '
                    }
                    else
                    {
                        more = false;
                    }
                }
                else if (IsNewLine(peek) || IsEndOfStream(peek)) // Check for malformated input
                {
                    // A string that is not closed before the end of the line or stream is a format
                    // error.
                    RaiseFormatException();
                }
                else
                {
                    _tokenText.Append(GetChar());
                }
            }
            return CreateToken(TokenType.Text);
        }

        // Parses various text tokens
        Token ParseToken(char peek)
        {
            TraceParse(peek, "ParseToken");

            if (IsDash(peek))
            {
                _tokenText.Append(GetChar());
                peek = PeekChar();
                // A dash followed by a digit starts a negative number as text; otherwise it is the
                // attribute marker. The dash is already in the token text in that case, but the
                // separator token is built from the character, not from that text.
                if (!Char.IsDigit(peek))
                {
                    return CreateToken('-', TokenType.Separator);
                }
            }

            while (true)
            {
                _tokenText.Append(GetChar());
                peek = PeekChar();
                if (IsSeparator(peek) || IsWhitespace(peek) || IsEndOfStream(peek) ||
                    IsSeparator(peek))
                {
                    break;
                }
                // A quote in the middle of an unquoted word is rejected.
                if (IsStringStart(peek))
                {
                    RaiseFormatException();
                }
            }
            return CreateToken(TokenType.Text);
        }

        /// <exception cref="System.FormatException">
        /// Always thrown as this raises the exception
        /// </exception>
        void RaiseFormatException()
        {
            throw new FormatException(String.Format(CultureInfo.CurrentCulture,
                      "Unhandled 'character': '{0}' at row: {1}:{2}", PeekChar(), _row, _column));
        }

        // Provides basic tracing
        // Verbose scanner tracing output is controlled by the switch of this class's trace source
        void TraceParse(char c, string parser)
        {
            string format = Char.IsControl(c) ? "{0} ctrl: [{2}]" : "{0} <{1}> [{2}]";
            _traceSource.TraceInformation(format, parser, c, (int)c);
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
