/*
 * Parses RAPID value text into a DataNode tree by recursive descent. GetToken reads characters
 * through GetChar, and Parse picks ParseAggregate for a leading '[' and ParseAtom otherwise;
 * ParseAggregate recurses for nested brackets. _data, _dataLength and _index are shared cursor
 * state, and Parse(string) resets them so one instance can be reused. For example, [1,"a,b"] gives
 * an aggregate whose leaves are 1 and "a,b", quotes included.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using System.Collections.Generic;

    public class DataParser
    {
        private struct Token
        {
            public string Text;
            public DataParser.TokenType Type;

            public Token(DataParser.TokenType type)
            {
                this.Type = type;
                this.Text = null;
            }

            public Token(string text)
            {
                this.Type = DataParser.TokenType.String;
                this.Text = text;
            }
        }

        /// <summary>
        /// The punctuation kinds use their own character codes, so GetToken can cast the character
        /// it read straight to the type.
        /// </summary>
        private enum TokenType
        {
            EndOfString = '\0',
            Separator = ',',
            Start = '[',
            Stop = ']',
            String = 45
        }

        private int _index;
        private string _data;
        private int _dataLength;

        /// <summary>
        /// A null string fails here on Length with a NullReferenceException.
        /// </summary>
        public DataParser(string data)
        {
            _data = data;
            _dataLength = data.Length;
            _index = 0;
        }

        public DataNode Parse(string data)
        {
            _data = data;
            _dataLength = data.Length;
            _index = 0;
            return Parse();
        }

        public DataNode Parse()
        {
            try
            {
                Token token = this.GetToken();
                // Empty or blank input yields EndOfString, which ParseAtom rejects with a
                // FormatException.
                return ((token.Type != DataParser.TokenType.Start) ? this.ParseAtom(token) : this.ParseAggregate(token));
            }
            catch (OutOfMemoryException exc)
            {
                // Running out of memory while parsing is reported as a FormatException, which
                // callers treat as bad data.
                throw new FormatException(exc.Message, exc.InnerException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private DataNode ParseAggregate(DataParser.Token token)
        {
            DataNode node = new DataNode(new List<DataNode>());
            if (token.Type == DataParser.TokenType.Start)
            {
                bool readMore = true;
                while (readMore)
                {
                    // Separators are simply skipped, so [] gives an empty child list and [1,,2]
                    // gives two children.
                    token = this.GetToken();
                    readMore = false;
                    // An EndOfString token leaves readMore false, ends the loop and falls through to
                    // the FormatException for an unclosed bracket.
                    switch (token.Type)
                    {
                        case DataParser.TokenType.Separator:
                            readMore = true;
                            break;

                        case DataParser.TokenType.Start:
                            node.Children.Add(this.ParseAggregate(token));
                            readMore = true;
                            break;

                        case DataParser.TokenType.Stop:
                            return node;

                        case DataParser.TokenType.String:
                            node.Children.Add(this.ParseAtom(token));
                            readMore = true;
                            break;
                    }
                }
            }
            throw new FormatException();
        }

        private DataNode ParseAtom(DataParser.Token token)
        {
            if (token.Type == DataParser.TokenType.String)
            {
                return new DataNode(token.Text);
            }
            throw new FormatException();
        }

        private char GetChar()
        {
            if (_index >= _dataLength)
            {
                return '\0';
            }
            return _data[_index++];
        }

        private DataParser.Token GetToken()
        {
            char c = this.GetChar();
            while ((c == ' ') || (c == '\t'))
            {
                c = this.GetChar();
            }
            // Position of the token's first character, since GetChar has already moved past it.
            int index = _index - 1;
            switch (c)
            {
                case ',':
                case '[':
                case ']':
                    return new DataParser.Token((DataParser.TokenType) c);

                case '\0':
                    return new DataParser.Token(DataParser.TokenType.EndOfString);
            }
            string text = null;
            while (true)
            {
                // A quoted RAPID string is skipped whole, so commas and brackets inside the quotes
                // do not end the atom.
                if (c == '"')
                {
                    UntilEndOfRapidString();
                }
                else if (c == '\0')
                {
                    // At end of input the atom runs to the end of the data. Text that opens with
                    // '[' but does not end with ']' is rejected here.
                    text = _data.Substring(index);
                    if ((_data.Length > 0) && (_data[0] == '[') && (_data[_data.Length - 1] != ']'))
                    {
                        throw new FormatException();
                    }
                    break;
                }
                else if ((c == ',') || (c == ']'))
                {
                    // The terminator is pushed back so the next GetToken returns it as Separator
                    // or Stop. Only leading blanks were skipped, so trailing spaces stay in the
                    // atom text.
                    _index--;
                    text = _data.Substring(index, _index - index);
                    break;
                }
                c = this.GetChar();
            }
            return new DataParser.Token(text);
        }

        /// <summary>
        /// Consumes characters up to and including the closing quote; a string with no closing
        /// quote is a FormatException.
        /// </summary>
        private void UntilEndOfRapidString()
        {
            while (true)
            {
                char c = this.GetChar();
                if (c == '"')
                {
                    return;
                }
                if (c == '\0')
                {
                    throw new FormatException();
                }
            }
        }
    }
}
