/*!================================================================================================
Header
================================================================================================*/
namespace DRAVEVIO.Robotics.Paint.Rapid
{
	using System;
	using System.Text;

/*!***********************************************************************************************
 *	Parser
 *************************************************************************************************/
internal sealed class Parser
{
	//
	//	D E F I N I T I O N S
	//
	public const char CommentIndicator	= '!';
	public const char StringIndicator	= '\"';
	public const char OpenGroup			= '[';
	public const char CloseGroup		= ']';
	public const string Whitespaces		= " \n\t\r";
	public const string Delimitors		= ",[];(){}:!=\"|\\";
	public const string Characters		= "01234567890.abcdefghijklmnopqrstuvwxyz+-<>ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	public const string Assignment		= ":=";
	private const char Assignment1		= ':';
	private const char Assignment2		= '=';

	//
	//	C O N S T R U C T
	//
	public Parser()
	{
		m_sb = new Collections.StringBuilder();
	}

	//
	//	I N T E R F A C E   F U N C T I O N S
	//
	public char GetFirstChar()										{ return m_sb.GetFirstChar(); }
	public bool TokenEquals( char ch )								{ return m_sb.TokenEquals( ch ); }
	public bool TokenEquals( string value )							{ return m_sb.TokenEquals( value ); }
	public bool TokenEqualsNoCase( string value )					{ return m_sb.TokenEqualsNoCase( value ); }
	public bool StartsWith( char ch )								{ return m_sb.StartsWith( ch ); }

	//
	//	I N T E R F A C E   P R O P E R T I E S
	//
	public int Length												{ get { return m_sb.Length; } }

	//
	//	I N T E R F A C E   O P E R A T O R S
	//
	public override string ToString()								{ return m_sb.ToString(); }

	//
	//	I M P L E M E N T A T I O N
	//
	public bool NextToken( Document document, ref TextRange range )
	{
		//----------------------------------------
		//	clear value
		//----------------------------------------

		m_sb.Clear();

		//----------------------------------------
		//	check range order
		//----------------------------------------
		TextRange.FixOrder( ref(range) );

		//----------------------------------------
		//	move range after token
		//----------------------------------------

		range.Start = range.End;

		//----------------------------------------
		//	fetch first non whitespace character
		//----------------------------------------
		int lines = document.Lines;
		// A start column of -1 marks a range that ended in a trailing comment, so scanning resumes
		// at column 0 of the following line.
		if ( range.Start.Column == -1 )
		{
			++range.Start.Line;
			range.Start.Column = 0;
		}

		//----------------------------------------
		//	anything more in this document?
		//----------------------------------------
		if ( range.Start.Line >= lines ) return(false);

		//
		//	read first non whitespace character
		//
		int groupdeep = 0;
		// Whitespace is skipped across lines here, so a token can begin on a later line than the
		// one the range started on; false is returned when the document runs out.
		string line = document.GetLine( range.Start.Line );
		int length = line.Length;
		while ( true )
		{
			bool whitespace = false;
			if ( line.Length > range.Start.Column )
			{
				switch ( line[range.Start.Column] )
				{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					{ whitespace = true; break; }
				}
				if ( !(whitespace) ) break;

				++range.Start.Column;
			}
			else
			{
				++range.Start.Line;
				range.Start.Column = 0;
				if ( range.Start.Line >= lines ) return(false);

				line = document.GetLine( range.Start.Line );
				length = line.Length;

				continue;
			}
		}

		//----------------------------------------
		//	setup token parsing
		//----------------------------------------
		range.End.Column = range.Start.Column;
		range.End.Line = range.Start.Line;
		// Tracks whether the previous character was a delimiter, so a delimiter ends a word token
		// and a word ends a delimiter token, unless inside brackets.
		bool delimited = false;

		//----------------------------------------
		//	read token
		//----------------------------------------
		for ( ; range.End.Column < length; )
		{
			//
			//	analyse current character
			//
			Char ch = line[range.End.Column];
			switch ( ch )
			{
			case '\t':
			case '\n':
			case '\r':
			case ' ':
				{ return(true); }
			case ',': case ';':
			case '[': case ']':
			case '(': case ')':
			case ':': case '=':
			case '{': case '}':
			case '|': case '!':
			case '\\':
			case '\"':
				{
					// A delimiter ends a non-empty word token, except inside an open group, where
					// the whole bracketed value is read as one token.
					if ((m_sb.Length > 0) && (!(delimited)) && (groupdeep < 1)) { return(true); }
					delimited = true;
					break;
				}
			default:
				{
					if ( m_sb.Length > 0 )
					{
						if ((delimited) && (groupdeep < 1)) { return(true); }
					}
					delimited = false;
					break;
				}
			}
			m_sb.Append( ch );
			++range.End.Column;

			//
			//	end of line?
			//
			if ( range.End.Column >= length )
			{
				// The column can only pass the length through the string or assignment branches;
				// this moves the end to the start of the next line.
				if ( range.End.Column > length )
				{
					++range.End.Line;
					range.End.Column = 0;
				}
				return(true);
			}

			//
			//	delimited?
			//
			if ( delimited )
			{
				switch ( ch )
				{
				case OpenGroup:						{ ++groupdeep; break; }
				case CloseGroup:					{ --groupdeep; break; }
				}

				// Only a single-character delimiter token gets special handling for comments,
				// strings and assignment; longer tokens simply end outside a group.
				switch ( m_sb.Length )
				{
				case 1:
					{
						switch ( ch )
						{
						case CommentIndicator:								// start of comment
							{
								// The column is at least 1 after the append, so this branch always
								// runs: the rest of the line becomes the comment token and column
								// -1 tells the next call to continue on the following line.
								if ( range.End.Column != 0 )
								{
									range.End.Column = -1;
									m_sb.SetFrom( line.Substring( range.Start.Column ) );
									return(true);
								}
								else
								{
									return(true);
								}
							}
						case StringIndicator:								// string sequence
							{
								// Reads up to and including the closing quote, or to the line end
								// if the string is unterminated; strings never span lines.
								while ( true )
								{
									if ( line[range.End.Column++] == StringIndicator )
									{
										break;
									}
									if ( range.End.Column >= length ) { break; }
								}
								m_sb.SetFrom( line.Substring( range.Start.Column, range.End.Column - range.Start.Column ) );
								return(true);
							}
						case Assignment1:									// assignment	:=
							{
								// Merges ':' followed by '=' into the single token ":=". When it
								// ends the line, the end moves to column 0 of the next line.
								if ( (range.End.Column < length) && (line[range.End.Column] == Assignment2) )
								{
									m_sb.Append( Assignment2 );
									++range.End.Column;
									if ( range.End.Column >= length )
									{
										++range.End.Line;
										range.End.Column = 0;
									}

									return(true);
								}
								break;
							}
						}
						// Outside brackets a one-character delimiter is a complete token; inside,
						// reading continues so the group stays together.
						if ( groupdeep < 1 ) { return(true); }
						break;
					}
				default:
					{
						if ( groupdeep < 1 ) { return(true); }
						break;
					}
				}
			}
		}

		//----------------------------------------
		//	here 4U
		//----------------------------------------

		return(true);
	}
	//*******************************************************************************************
	public string PreviousToken( Document document, ref TextRange range )
	{
		//----------------------------------------
		//	move range before token
		//----------------------------------------

		range.End = range.Start;

		//----------------------------------------
		//	fetch previous non whitespace character
		//----------------------------------------
		_ = document.Lines;
		// Scans backwards. A start at column 0 steps to the end of the previous line, with -1
		// meaning "last column of that line".
		if ( range.Start.Column == 0 )
		{
			--range.Start.Line;
			range.Start.Column = -1;
			range.End = range.Start;
		}
		if ( range.Start.Line < 0 ) { return(""); }
		if ( range.Start.Column == -1 )
		{
			range.Start.Column = document.GetLine( range.Start.Line ).Length - 1;
			range.End = range.Start;
		}

		//
		//	go to previous line if end is reached
		//
		int groupdeep = 0;
		string line;
		line = document.GetLine( range.Start.Line );
		int length = line.Length;
		// Skips trailing whitespace backwards across lines. An empty string is returned when the
		// start of the document is reached.
		while ( (range.Start.Column < 0) || (Whitespaces.IndexOf( line[range.Start.Column] ) != -1) )
		{
			--range.Start.Column;
			if ( range.Start.Column < 0 )
			{
				--range.Start.Line;
				range.Start.Column = -1;
				if ( range.Start.Line < 0 ) { return(""); }

				line = document.GetLine( range.Start.Line );
				length = line.Length - 1;
				range.Start.Column = length;
				continue;
			}
		}

		//----------------------------------------
		//	setup token parsing
		//----------------------------------------
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Char ch;

		range.End.Column = range.Start.Column;
		range.End.Line = range.Start.Line;

		//----------------------------------------
		//	read token
		//----------------------------------------
		while ( true )
		{
			//
			//	analyse current character
			//
			ch = line[range.End.Column];
			if ( Whitespaces.IndexOf( ch ) != -1 ) { return(sb.ToString()); }
			// The check precedes the append, so outside a group a delimiter met after word characters
			// is left for the next backwards call.
			if ( (sb.Length > 0) && (Delimitors.IndexOf( ch ) != -1) && (groupdeep < 1) ) { return(sb.ToString()); }
			sb.Insert( 0, ch );
			--range.End.Column;

			//
			//	line end?
			//
			if ( range.End.Column < 0 )
			{
				--range.End.Line;
				range.End.Column = -1;
				if ( range.End.Line < 0 ) { return(sb.ToString()); }
				line = document.GetLine( range.End.Line );
				length = line.Length - 1;
				range.End.Column = length;
				return(sb.ToString());
			}

			//
			//	delimited?
			//
			switch ( ch )
			{
			// Going backwards, ']' is met before '[', so ']' opens a group and '[' closes it.
			case OpenGroup:						{ --groupdeep; break; }
			case CloseGroup:					{ ++groupdeep; break; }
			}

			if ( sb.Length == 1 )
			{
				if ( Delimitors.IndexOf( ch ) != -1 )
				{
					switch ( ch )
					{
					case StringIndicator:							// string sequence
						{
							// Walks left to the opening quote. The result runs from just after
							// where the loop stopped up to the start column.
							while ( true )
							{
								if ( line[range.End.Column--] == StringIndicator )
								{
									break;
								}
								if ( range.End.Column < 0 ) { break; }
							}
							return(line.Substring( range.End.Column + 1, range.Start.Column - range.End.Column ));
						}
					// Backwards, the '=' of ":=" is read first, so this is reached on '=' and
					// merges a preceding ':'.
					case Assignment2:								// assignment	:=
						{
							if ( (range.End.Column >= 0) && (line[range.End.Column] == Assignment1) )
							{
								sb.Insert( 0, Assignment1 );
								--range.End.Column;
								if ( range.End.Column < 0 )
								{
									--range.End.Line;
									range.End.Column = -1;
								}

								return(sb.ToString());
							}
							break;
						}
					}
					if ( groupdeep < 1 ) { return(sb.ToString()); }
				}
			}
			else
			{
				// Past the first character, any delimiter outside a group ends the token.
				if ((Delimitors.IndexOf( ch ) != -1) && (groupdeep < 1)) { return(sb.ToString()); }
			}
		}
	}

	//
	//	E V E N T   F U N C T I O N S
	//
	internal void ParsedLine( int line )
	{
		if ( OnParsedLine != null ) { OnParsedLine( this, line ); }
	}

	//
	//	E V E N T S
	//
	internal event Handler<Parser, int> OnParsedLine;

	//
	//	D A T A
	//
	private Collections.StringBuilder m_sb;

	//
	//	E N D   C L A S S
	//
}
}
