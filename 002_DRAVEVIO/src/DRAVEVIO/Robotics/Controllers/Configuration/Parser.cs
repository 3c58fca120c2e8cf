/*
 * Parses a configuration stream into a Document by recursive descent, pulling tokens from a
 * Scanner with one token of look-ahead. Parse starts a fresh Document, reads the header line and
 * the comment lines after it, then reads the body type by type. Each type collects instances, and
 * each instance collects attributes until a line ends without continuation. The fields _doc, _type
 * and _instance are set by the outer step and filled by the inner steps, so the parse methods only
 * work in that nesting. Helpers peek to check a token and then consume it, and any mismatch throws
 * a FormatException.
 */
namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Implements a document parser.
    /// </summary>
    public class Parser : IDisposable
    {
        /// <summary>
        /// Non-null only while Parse runs; ParseType adds types to it and header comments are
        /// appended to its UnitProperties.
        /// </summary>
        Document _doc;
        readonly Scanner _scanner;

        /// <summary>
        /// Set by ParseType before ParseInstances runs and cleared once the type is added, so
        /// ParseInstance always has a type to add to.
        /// </summary>
        TypeNode _type;
        InstanceNode _instance;

        /// <summary>Initializes a new instance of the Parser class</summary>
        /// <param name="path">Path to document</param>
        /// <exception cref="System.IO.FileNotFoundException">
        /// If the specified file could not be found
        /// </exception>
        /// <exception cref="System.IO.IOException">
        /// If the file could not be opened
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Caller does not haveread access to the file
        /// </exception>
        public Parser(string path) : this(OpenFile(path))
        { }

        /// <summary>Initializes a new instance of the Parser class</summary>
        /// <param name="stream">Stream with document</param>
        /// <exception cref="System.ArgumentNullException">
        /// If stream is null.
        /// </exception>
        public Parser(Stream stream)
        {
            _scanner = new Scanner(stream);
        }


        /// <summary>Free managed resources.</summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Disposing the scanner disposes its reader, and through it the stream given to the
            // constructor, so the parser owns that stream.
            _scanner.Dispose();
        }


        /// <summary>Parses the document</summary>
        /// <returns>Type with parsed data</returns>
        /// <exception cref="System.FormatException">
        /// If error in stream syntax.
        /// </exception>
        public Document Parse()
        {
            try
            {
                _doc = new Document();
                ParseDocument();
                return _doc;
            }
            finally
            {
                // Cleared even when parsing throws, so a failed parse leaves no partial document
                // behind.
                _doc = null;
            }
        }


        void DemandChar(Token t, char c)
        {
            if (t.Char != c)
            {
                // RaiseSyntaxException peeks again, which returns this same buffered token, so the
                // message reports the offending token.
                RaiseSyntaxException();
            }
        }

        void DemandType(Token t, TokenType type)
        {
            if (t.Type != type)
            {
                RaiseSyntaxException();
            }
        }

        // Opens file and verifies access
        static Stream OpenFile(string path)
        {
            if (!File.Exists(path))
            {
                // Throws with an empty message and the path as FileName.
                throw new FileNotFoundException(String.Empty, path);
            }
            return File.OpenRead(path);
        }

        // Parses attribute lists
        void ParseAttribute()
        {
            // Text such as "-1" is scanned as a text token because a digit follows the dash, so it
            // is never taken for the start of an attribute.
            GetSeparator('-');

            string text = GetText();
            StringBuilder sb = new StringBuilder();

            // Collects text and ':' tokens into one value. "-Pos a, b:c" gives name "Pos" and
            // value "a,b:c": "a," allows one more text, ':' allows another, and "c" ends the
            // value. Whitespace between tokens is dropped.
            bool more = true;
            bool checkForComma = true;
            while (more)
            {
                Token t = _scanner.PeekToken();
                switch (t.Type)
                {
                    case TokenType.Separator:
                        if (t.Char == ':')
                        {
                            sb.Append(GetSeparator(':'));
                            checkForComma = true;
                        }
                        else
                        {
                            // A '-' or '=' ends the value without being consumed, so "-Flag -Next"
                            // stores Flag with an empty value.
                            more = false;
                        }
                        break;

                    case TokenType.Text:
                        if (checkForComma)
                        {
                            string s = GetText();
                            sb.Append(s);
                            checkForComma = s.EndsWith(",");
                        }
                        else
                        {
                            // A second text with no comma before it is left unread. ParseInstance
                            // then sees text and ends the instance there.
                            more = false;
                            checkForComma = false;
                        }
                        break;

                    default:
                        more = false;
                        break;
                }
            }
            _instance.Add(new AttributeNode(text, sb.ToString()));
        }

        // Parses comment lines
        void ParseComment(bool addText)
        {
            StringBuilder sb = new StringBuilder(GetCommentText());
            if (addText)
            {
                // The comment text still starts with '#'. For "# opt" this yields " opt\r\n", and
                // Cfg10Writer.WriteProperties adds the '#' back.
                sb.Remove(0, 1); // Remove the comment start token
                sb.Append("\r\n"); // Restore the writer break
                _doc.UnitProperties += sb.ToString();
            }
        }

        // Parses continue token
        bool ParseContinue()
        {
            // Consumes the '\' token. A comment may follow it, but a line feed must come next, and
            // it is left unread for ParseInstance.
            _scanner.GetToken();

            Token t = _scanner.PeekToken();
            // Continue lines can have comments
            if (t.Type == TokenType.Comment)
            {
                ParseComment(false); // Force discard the comment of continue lines
                t = _scanner.PeekToken();
            }
            DemandType(t, TokenType.LineFeed);
            // Always true, which tells ParseInstance that the next line feed continues the
            // instance and does not end it.
            return true;
        }

        // Parses the document
        void ParseDocument()
        {
            ParseDocumentHeader();
            ParseDocumentBody();
        }

        // Parses the document body, that is all the types
        void ParseDocumentBody()
        {
            bool more = true;
            while (more)
            {
                Token t = _scanner.PeekToken();
                switch (t.Type)
                {
                    case TokenType.Comment:
                        ParseComment(false);
                        break;

                    case TokenType.LineFeed:
                        _scanner.GetToken();
                        break;

                    case TokenType.Text:
                        ParseType();
                        break;

                    case TokenType.EndOfStream:
                        more = false;
                        break;

                    default:
                        RaiseSyntaxException();
                        break;
                }
            }
        }

        // Parses the document header
        void ParseDocumentHeader()
        {
            // Eat old comments and linebreaks until reaching text
            // belonging to the domain name in the header.
            bool more = false;
            // Comments and blank lines before the header are thrown away. Only comments after the
            // header line become unit properties.
            do
            {
                Token t = _scanner.PeekToken();
                switch (t.Type)
                {
                    case TokenType.Comment:
                        break; // Continue;
                    case TokenType.LineFeed:
                        break; // Continue;
                    case TokenType.Text:
                        more = true;
                        // Inside a do-while, continue jumps to the loop test and skips the
                        // GetToken below, so the domain text stays unread and the loop exits.
                        continue; // Leave the text token for the domain name
                    default:
                        RaiseSyntaxException();
                        break;
                }
                _scanner.GetToken();
            } while (!more);

            _doc.Domain = GetText();
            GetSeparator(':');

            _doc.Version = GetText();
            GetSeparator(':');

            // The header is either "DOMAIN:VERSION::" or "DOMAIN:VERSION:HIGH:LOW::". A second ':'
            // right after the version picks the short form and leaves both controller versions
            // empty.
            Token tempToken = _scanner.PeekToken();
            if (tempToken.Type == TokenType.Separator)
            {
                GetSeparator(':');
            }
            else
            {
                _doc.ControllerVersionHigh = GetText();
                GetSeparator(':');

                _doc.ControllerVersionLow = GetText();
                GetSeparator(':');

                GetSeparator(':');
            }

            // Unit properties (options) comes on new lines on header
            more = false;
            while (!more)
            {
                tempToken = _scanner.PeekToken();
                switch (tempToken.Type)
                {
                    case TokenType.LineFeed:
                        _scanner.GetToken();
                        break;

                    case TokenType.Text:
                    case TokenType.EndOfStream:
                        more = true;
                        break;

                    case TokenType.Comment:
                        ParseComment(true);
                        // ParseComment has already consumed the comment, so this discards the
                        // token after it, normally the line feed that ends the comment line.
                        _scanner.GetToken();
                        break;

                    default:
                        RaiseSyntaxException();
                        break;
                }
            }
        }

        // Parses instance elements and its attributes
        void ParseInstance()
        {
            _instance = new InstanceNode();
            bool more = true;
            bool checkForLineBreak = false;
            while (more)
            {
                Token t = _scanner.PeekToken();
                switch (t.Type)
                {
                    // A line feed ends the instance unless a continuation or a trailing comment
                    // came just before it. The ending line feed is left for ParseInstances to
                    // consume.
                    case TokenType.LineFeed:
                        if (checkForLineBreak)
                        {
                            checkForLineBreak = false;
                            GetLineFeed();
                        }
                        else
                        {
                            more = false;
                        }
                        break;

                    case TokenType.Text:
                    case TokenType.EndOfStream:
                        more = false;
                        break;

                    case TokenType.Separator:
                        ParseAttribute();
                        break;

                    case TokenType.Comment:
                        ParseComment(false);
                        // After a trailing comment the next line feed is consumed, so the instance
                        // carries on to the next line.
                        checkForLineBreak = true;
                        break;

                    case TokenType.Continue:
                        checkForLineBreak = ParseContinue();
                        break;

                    default:
                        RaiseSyntaxException();
                        break;
                }
            }

            _type.Add(_instance);
            _instance = null;
        }

        // Parses all instances in a type
        void ParseInstances()
        {
            bool more = true;
            while (more)
            {
                Token t = _scanner.PeekToken();
                switch (t.Type)
                {
                    // Any separator starts an instance, but ParseAttribute demands '-', so a line
                    // that starts with ':' or '=' fails there.
                    case TokenType.Separator:
                        ParseInstance();
                        break;

                    case TokenType.LineFeed:
                        GetLineFeed();
                        break;

                    case TokenType.Comment:
                        ParseComment(false);
                        break;

                    case TokenType.Text:
                    // Text at the start of a line belongs to the next type declaration, so this
                    // type ends here.
                    case TokenType.EndOfStream:
                        more = false;
                        break;

                    default:
                        RaiseSyntaxException();
                        break;
                }
            }
        }

        // Parse type declarations
        void ParseType()
        {
            _type = new TypeNode(GetText());

            Token t = _scanner.PeekToken();
            // "NAME:" or "NAME = ALIAS:" must be followed by a line feed. A type name with no
            // separator after it goes straight to its instances.
            if (t.IsSeparator)
            {
                if (t.Char == ':')
                {
                    GetSeparator(':');
                }
                else if (t.Char == '=')
                {
                    GetSeparator('=');
                    _type.Alias = GetText();
                    GetSeparator(':');
                }
                else
                {
                    RaiseSyntaxException();
                }
                GetLineFeed();
            }

            ParseInstances();
            _doc.Add(_type);
            _type = null;
        }

        string GetCommentText()
        {
            Token t = _scanner.PeekToken();
            DemandType(t, TokenType.Comment);
            return _scanner.GetToken().Text;
        }

        void GetLineFeed()
        {
            Token t = _scanner.PeekToken();
            DemandType(t, TokenType.LineFeed);
            _scanner.GetToken();
        }

        char GetSeparator(char c)
        {
            Token t = _scanner.PeekToken();
            DemandType(t, TokenType.Separator);
            DemandChar(t, c);
            var q = _scanner.GetToken();
            // Returns the consumed character so that ParseAttribute can add ':' to the value it is
            // building.
            return q.Char;
        }

        string GetText()
        {
            Token t = _scanner.PeekToken();
            DemandType(t, TokenType.Text);
            return _scanner.GetToken().Text;
        }

        void RaiseSyntaxException()
        {
            Token t = _scanner.PeekToken();
            // Row and column are the scanner's position when it finished reading the token, so
            // they can point just past the token.
            throw new FormatException(String.Format(CultureInfo.CurrentCulture,
                    "Bad token: {0} at row: {1}:{2}", t, t.Row, t.Column));
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
