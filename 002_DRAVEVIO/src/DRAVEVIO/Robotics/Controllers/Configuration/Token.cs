namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Globalization;

    /// <summary>Represents a small meaningful token in the configuration stream</summary>
    public struct Token
    {
        const int _unitializedHash = -1;

        int _hash;
        readonly TokenType _type;
        string _text;
        readonly char _c;
        int _row;
        int _column;


        /// <summary>Initializes a new instance of the Token class</summary>
        /// <param name="text">Token text</param>
        /// <param name="type">Token type</param>
        public Token(string text, TokenType type)
        {
            _type = type;
            _text = text;
            _hash = _unitializedHash;
            _c = (char)0;
            _row = 0;
            _column = 0;
        }

        /// <summary>Initializes a new instance of the Token class</summary>
        /// <param name="c">Token character</param>
        /// <param name="type">Token type</param>
        public Token(char c, TokenType type)
        {
            _type = type;
            _c = c;
            _text = null;
            _hash = _unitializedHash;
            _row = 0;
            _column = 0;
        }

        /// <summary>Gets token character value</summary>
        public char Char
        {
            get { return _c; }
        }

        /// <summary>Gets token text column</summary>
        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }

        /// <summary>Gets a value indicating whether this is a continue token</summary>
        /// <remarks>
        /// A continue token is a certain type of token in the parser
        /// </remarks>
        public bool IsContinue
        {
            get
            {
                return _type == TokenType.Continue;
            }
        }

        /// <summary>Gets a value indicating whether this is an end of stream token</summary>
        /// <remarks>
        /// An end of stream token is a certain type of token in the parser
        /// </remarks>
        public bool IsEndOfStream
        {
            get
            {
                return _type == TokenType.EndOfStream;
            }
        }

        /// <summary>Gets a value indicating whether this is a linefeed token</summary>
        /// <remarks>
        /// A linefeed token is a certain type of token in the parser
        /// </remarks>
        public bool IsLineFeed
        {
            get
            {
                return _type == TokenType.LineFeed;
            }
        }

        /// <summary>Gets a value indicating whether this is a token token</summary>
        /// <remarks>
        /// A token token is a certain type of token in the parser
        /// </remarks>
        public bool IsText
        {
            get
            {
                return _type == TokenType.Text;
            }
        }

        /// <summary>Gets a value indicating whether this is a separator token</summary>
        /// <remarks>
        /// A separator token is a certain type of token in the parser
        /// </remarks>
        public bool IsSeparator
        {
            get
            {
                return _type == TokenType.Separator;
            }
        }

        /// <summary>Gets token text row</summary>
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        /// <summary>Gets token text</summary>
        public string Text
        {
            get
            {
                if (_text == null)
                {
                    // The single-character text is created lazily and stored in this copy of the
                    // struct only.
                    _text = _c.ToString(CultureInfo.InvariantCulture);
                }
                return _text;
            }
        }

        /// <summary>Gets token type</summary>
        public TokenType Type
        {
            get { return _type; }
        }


        /// <summary>
        /// Indicates whether the token is equal to another object.
        /// </summary>
        /// <param name="obj">
        /// Another token to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            try
            {
                // Casting null or any other type throws, and the exception is turned into a false
                // result.
                return Equals((Token)obj);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the token is equal to another token.
        /// </summary>
        /// <param name="obj">
        /// Another token to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(Token obj)
        {
            // Character tokens are compared through their lazily created text, so '-' as a
            // separator equals a separator token whose text is "-".
            return Type == obj.Type && Text == obj.Text;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer hash code</returns>
        /// <remarks>
        /// The standard GetHachCode returns reference hash codes which is not good since a Token
        /// instance is considered equal to another if tokens have identical type and text.
        /// </remarks>
        public override int GetHashCode()
        {
            // The cached hash lives in a struct, so a copy that computes it does not update the
            // original.
            if (_hash == -1)
            {
                _hash = Text != null ?
                        Text.GetHashCode() : String.Empty.GetHashCode();
            }
            return _hash;
        }

        /// <summary>
        /// Converts the token to its equivalent string representation.
        /// </summary>
        /// <returns>A string representing the token.</returns>
        public override string ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "{0}[{1}]", Type, Text);
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
