/*!================================================================================================
Header
================================================================================================*/
namespace RapidProfiling
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using DRAVEVIO.Robotics.Paint.Rapid;

/*!***********************************************************************************************
 *	Program
 *************************************************************************************************/
class Program
{
	//
	//	M A I N
	//
	static void Main( string[] args )
	{
		Document doc;

		// TickCount is in milliseconds and wraps, so only the difference of two readings is used
		// for the load time.
		int ms = Environment.TickCount;
		doc = new Document();
		// The path is relative, so it resolves against the current working directory, not the
		// executable's folder.
		doc.Load( "Resources\\M399.mod" );
		Console.WriteLine( "Loading took " + (Environment.TickCount - ms).ToString() + " ms" );
	}

//	E N D   C L A S S
}
}

namespace DRAVEVIO.Robotics.Paint.Rapid
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Xml;
	using DRAVEVIO.Robotics.Paint.Collections;
	using DRAVEVIO.Robotics.Paint.Logging;

/*!***********************************************************************************************
 *	Rapid
 *************************************************************************************************/
public class Rapid
{
	//
	//	I N T E R F A C E   P R O P E R T I E S
	//
	public virtual System.Collections.Generic.Dictionary<string, DataType> DataTypes
	{
		get
		{
			return(m_lstData);
		}
	}
	public virtual System.Collections.Generic.Dictionary<string, InstructionType> InstructionTypes
	{
		get
		{
			return(m_lstInstructions);
		}
	}
	public System.Collections.Generic.List<string> Keywords
	{
		get
		{
			return(m_lstKeywords);
		}
	}

	//
	//	C O N S T R U C T I O N
	//
	public Rapid( Document document )
	{
		//
		//	load code intellisense from the definition file
		//
		m_Document = document;

		m_lstData = new Dictionary<string, DataType>();
		m_lstInstructions = new Dictionary<string, InstructionType>();
		m_lstKeywords = new List<string>();

		InitializeRapid();
	}

	//
	//	I N T E R F A C E   F U N C T I O N S
	//
	public bool FromFile( string path )
	{
		// A missing or unreadable file still goes on with an empty XmlDocument. That clears the
		// lists and seeds only the built-in data types, so the method returns true even with no
		// definitions loaded.
		try
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				if ( File.Exists( path ) )
				{
					doc.Load( path );
				}
			}
			catch ( Exception ex )
			{
				Log.Exception( ex );
			}

			// Each Initialize method clears its own list first, so calling FromFile again replaces
			// earlier definitions instead of merging with them.
			InitializeInstructions( doc );
			InitializeData( doc );
			InitializeKeywords( doc );
			return(true);
		}
		catch ( Exception ex )
		{
			Log.Exception( ex );
			return(false);
		}
	}

	//
	//	I M P L E M E N T A T I O N
	//
	protected virtual bool InitializeRapid()
	{
		//
		//	path to currenty executing assembly
		//
		string path = Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
		path = Path.GetDirectoryName( path );
		try
		{
			return(FromFile( Path.Combine( path, "Resources", "Rapid.xml" ) ));
		}
		catch ( Exception ex )
		{
			Log.Exception( ex );
		}
		return(false);
	}
	//*******************************************************************************************
	protected virtual void InitializeData( XmlDocument xmlDocument )
	{
		try
		{
			// The three built-in types are added before the XML ones, so an XML entry with the
			// same lower-cased name is skipped and the built-in version is kept.
			m_lstData.Clear();
			if ( !(m_lstData.ContainsKey( "num" )) )
			{
				m_lstData.Add( "num", new DataType( this, "num" ) );
			}
			if ( !(m_lstData.ContainsKey( "bool" )) )
			{
				m_lstData.Add( "bool", new DataType( this, "bool" ) );
			}
			if ( !(m_lstData.ContainsKey( "string" )) )
			{
				m_lstData.Add( "string", new DataType( this, "string" ) );
			}
			if ( xmlDocument == null ) return;

			// select all data type definitions
			XmlNodeList types = xmlDocument.SelectNodes( "/Rapid/Data/Data" );

			DataType datatype;
			foreach ( XmlNode node in types )
			{
				try
				{
					datatype = new DataType( this, node );
					// Keys are lower-cased, so lookups must lower-case the name; on a duplicate,
					// the first definition wins.
					if ( !(m_lstData.ContainsKey( datatype.Name.ToLower() )) )
					{
						m_lstData.Add( datatype.Name.ToLower(), datatype );
					}
				}
				catch ( Exception ex )
				{
					// A bad node is logged and skipped so the remaining types still load.
					Log.Exception( ex );
				}
			}
		}
		catch ( Exception ex )
		{
			Log.Exception( ex );
		}
	}
	//*******************************************************************************************
	protected virtual void InitializeInstructions( XmlDocument xmlDocument )
	{
		try
		{
			m_lstInstructions.Clear();
			if ( xmlDocument == null ) return;

			// select all instruction definitions
			XmlNodeList instructions = xmlDocument.SelectNodes( "/Rapid/Instructions/Instruction" );

			InstructionType instructiontype;
			foreach ( XmlNode node in instructions )
			{
				try
				{
					instructiontype = new InstructionType( node );
					if ( !(m_lstInstructions.ContainsKey( instructiontype.Name.ToLower() )) )
					{
						m_lstInstructions.Add( instructiontype.Name.ToLower(), instructiontype );
					}
				}
				catch ( Exception ex )
				{
					Log.Exception( ex );
				}
			}
		}
		catch ( Exception ex )
		{
			Log.Exception( ex );
		}
	}
	//*******************************************************************************************
	protected virtual void InitializeKeywords( XmlDocument xmlDocument )
	{
		m_lstKeywords.Clear();
		if ( xmlDocument == null ) return;

		//
		//	select all keyword definitions
		//
		XmlNodeList nodes = xmlDocument.SelectNodes( "/Rapid/Keywords/Keyword" );

		foreach ( XmlNode node in nodes )
		{
			// A keyword node without a "name" attribute throws here. Nothing in this method
			// catches it, so FromFile logs it and returns false, and the keywords read so far are
			// kept.
			m_lstKeywords.Add( node.Attributes["name"].Value.ToLower() );
		}
	}
	//*******************************************************************************************
	public virtual bool SaveRapidDefinitionFile()
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			string path = Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
			path = Path.GetDirectoryName( path );

			XmlElement root = doc.CreateElement( "Rapid" );
			doc.AppendChild( root );

			//
			//	save instructions
			//
			XmlElement xmlInstructions = doc.CreateElement( "Instructions" );
			root.AppendChild( xmlInstructions );
			foreach ( KeyValuePair<string, InstructionType> pair in m_lstInstructions )
			{
				InstructionType instructiontype = pair.Value;
				XmlElement elem = doc.CreateElement( "Instruction" );
				// Each definition writes its own content into the element it is given; the element
				// is attached only afterwards.
				instructiontype.SetXmlDefinition( doc, ref(elem) );
				xmlInstructions.AppendChild( elem );
			}

			//
			//	save data
			//
			xmlInstructions = doc.CreateElement( "Data" );
			root.AppendChild( xmlInstructions );
			foreach ( KeyValuePair<string, DataType> pair in m_lstData )
			{
				try
				{
					DataType instructiontype = pair.Value;
					// Types named "ANYTYPE#" are left out of the saved file.
					if ( instructiontype.Name != "ANYTYPE#" )
					{
						DataType type = pair.Value;
						XmlElement elem = doc.CreateElement( "Data" );
						type.SetXmlDefinition( doc, ref(elem) );
						xmlInstructions.AppendChild( elem );
					}
				}
				catch ( Exception ex )
				{
					Log.Exception( ex );
				}
			}

			//
			//	save keywords
			//
			xmlInstructions = doc.CreateElement( "Keywords" );
			root.AppendChild( xmlInstructions );
			foreach ( string keyword in m_lstKeywords )
			{
				try
				{
					XmlElement elem = doc.CreateElement( "Keyword" );
					elem.Attributes.Append( doc.CreateAttribute( "name" ) );
					elem.Attributes["name"].Value = keyword;
					xmlInstructions.AppendChild( elem );
				}
				catch ( Exception ex )
				{
					Log.Exception( ex );
				}
			}

			if ( !(Directory.Exists( path + "\\Resources" )) )
			{
				Directory.CreateDirectory( path + "\\Resources" );
			}
			// Always writes to the Resources folder beside the assembly, creating it if needed;
			// this is the same path InitializeRapid reads.
			doc.Save( path + "\\Resources\\Rapid.xml" );
		}
		catch ( Exception ex )
		{
			Log.Exception( ex );
			return(false);
		}
		return(true);
	}
	//*******************************************************************************************
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public virtual void Loaded( string path ) { }
	//*******************************************************************************************

	//
	//	D A T A
	//
	protected Dictionary<string, DataType> m_lstData;
	protected Dictionary<string, InstructionType> m_lstInstructions;
	protected List<string> m_lstKeywords;
	private Document m_Document;
}

/*!***********************************************************************************************
 *	RapidText
 *************************************************************************************************/
public class RapidText : RapidItem
{
	//
	//	C O N S T R U C T
	//
	internal RapidText( Document document, RapidItem parent, TextRange range ) : base( document, parent )
	{
		Range = range;
	}

	//
	//	I N T E R F A C E   O P E R A T O R S
	//
	public override string ToString()
	{
		return(Text);
	}

	//
	//	I M P L E M E N T A T I O N
	//
	internal override bool Parse( Parser parser, ref TextRange range )
	{
		//
		//	fetch next token
		//
		parser.NextToken( Document, ref(range) );
		// A zero character means the parser found no token.
		Char ch = parser.GetFirstChar();
		if ( ch == 0 )						{ return(false); }
		// A token is accepted as text only if it starts with a word character or a quote; any
		// other delimiter makes the parse fail.
		if ( Parser.Characters.IndexOf( ch ) == -1 )
		{
			if ( !(ch.Equals( Parser.StringIndicator )) )
			{
				return(false);
			}
		}
		Range = range;
		return(true);
	}

	//
	//	I N T E R F A C E   P R O P E R T I E S
	//
	public string Text
	{
		get
		{
			return(Document.GetText( Range ));
		}
		set
		{
			TextRange range = new TextRange( Range );
			Document.Replace( range, value );
		}
	}

	//
	//	I N T E R N A L    F U N C T I O N S
	//
	internal override bool OnDeleted( TextRange range )
	{
		if ( !(base.OnDeleted( range )) )
		{
			return(false);
		}

		// Only a change that starts inside this text raises Changed. Range shifting is left to the
		// base class.
		if ( Range.Contains( range.Start ) ) { Fire_Changed( this ); }
		return(true);
	}
	//*******************************************************************************************
	internal override bool OnInserted( TextRange range )
	{
		if ( !(base.OnInserted( range )) )
		{
			return(false);
		}

		if ( Range.Contains( range.Start ) ) { Fire_Changed( this ); }

		return(true);
	}

	//
	//	E N D   C L A S S
	//
}

/*!***********************************************************************************************
 *	RapidValue
 *************************************************************************************************/
public class RapidValue : RapidItem
{

	//
	//	C O N S T R U C T
	//
	internal RapidValue( Document document, RapidItem parent, DataType dataType ) : base( document, parent )
	{
		m_Value = new RapidText( document, this, TextRange.None );
		m_lstChildren = new List<RapidValue>();
		m_DataType = dataType;
	}

	//
	//	I N T E R F A C E   F U N C T I O N S
	//
	internal override bool Parse( Parser parser, ref TextRange rangeValue )
	{
		//----------------------------------------
		//	clear
		//----------------------------------------
		m_lstChildren.Clear();

		//----------------------------------------
		//	remember start
		//----------------------------------------
		TextRange rangeStart = new TextRange( rangeValue );

		//----------------------------------------
		//	next character is a group indicator?
		//----------------------------------------
		parser.NextToken( Document, ref(rangeStart) );
		// A leading '[' means a structured value. Each child is parsed in turn, and its type is
		// the field type at the same index when the parent type has one.
		if ( parser.StartsWith( Parser.OpenGroup ) )
		{
			//
			//	set start
			//
			Range.Start = rangeStart.Start;

			//
			//	parse all children
			//
			RapidValue child_value;
			int index = 0;
			do
			{
				//
				//	check if value is typed
				//
				if ( m_DataType != null )
				{
					//
					//	check if index in type is available
					//
					if ( m_DataType.Count > index )
					{
						//
						//	create typed value
						//
						string par_type = m_DataType.GetTypeName(index).ToLower();
						// The dictionary indexer throws if the field's type name is not a known
						// data type.
						DataType type_child = this.Document.Rapid.DataTypes[par_type];
						child_value = new RapidValue( this.Document, this, type_child );
					}
					else
					{
						child_value = new RapidValue( this.Document, this, null );
					}
				}
				else
				{
					child_value = new RapidValue( this.Document, this, null );
				}

				//
				//	parse reference
				//
				++rangeStart.Start.Column;
				rangeStart.End = rangeStart.Start;
				if ( !(child_value.Parse( parser, ref(rangeStart) )) ) { return(false); }

				//
				//	add to values
				//
				m_lstChildren.Add( child_value );

				//
				//	end of this level
				//
				parser.NextToken( Document, ref(rangeStart) );
				++index;
			}
			while ( (parser.Length > 0) && (!(parser.StartsWith( Parser.CloseGroup ))) );

			//
			//	exhausted?
			//
			if ( parser.Length == 0 ) { return(false); }

			//
			//	setup text range
			//
			rangeValue = rangeStart;
			Range.End = rangeStart.End;
			m_Value.Range = Range;
			return(true);
		}

		//----------------------------------------
		//	no, only parse value
		//----------------------------------------

		if ( !(m_Value.Parse( parser, ref(rangeValue) )) ) { return(false); }

		//
		//	get range
		//
		Range = rangeValue;

		//
		//	here 4U
		//
		return(true);
	}

	//
	//	I N T E R F A C E   O P E R A T O R S
	//
	public override string ToString()
	{
		if ( m_lstChildren.Count == 0 ) { return(m_Value.Text); }

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		bool first = true;
		// Rebuilds the structure as text, e.g. children 1, 2 and 3 give "[1,2,3]" with no spaces,
		// whatever the source spacing was.
		sb.Append( _StructStartIdentifier );
		foreach ( RapidValue child in m_lstChildren )
		{
			if ( !(first) )
			{
				sb.Append( _ValueElementSepearator );
			}
			else
			{
				first = false;
			}
			sb.Append( child.ToString() );
		}
		sb.Append( _StructEndIndentifier );
		return(sb.ToString());
	}

	//
	//	I N T E R F A C E   P R O P E R T I E S
	//
	public string Value
	{
		get
		{
			return(ToString());
		}
		set
		{
			TextRange range = new TextRange( Range );
			Document.Replace( range, value );
		}
	}
	//*******************************************************************************************
	public bool Inline
	{
		get
		{
			//
			//	has any other values?
			//
			if ( m_lstChildren.Count > 0 ) { return(true); }
			string Value = m_Value.Text;

			//
			//	check if empty
			//
			if ( Value.Length < 1 ) { return(true); }

			//
			//	check for numeric value
			//
			if ( "[1234567890+-".IndexOf( Value[0] ) != -1 ) { return(true); }

			//
			//	check if inline with ""
			//
			if ( (Value.Length > 1) && (Value[0] == '\"') && (Value[Value.Length - 1] == '\"') ) { return(true); }

			//
			//	check if true/false
			//
			if ( (Value.Equals( "true", StringComparison.OrdinalIgnoreCase )) || (Value.Equals( "false", StringComparison.OrdinalIgnoreCase )) ) { return(true); }

			//
			//	check if variable argument
			//
			if ( (m_Value.Text.Equals( "<exp>", StringComparison.OrdinalIgnoreCase )) || (m_Value.Text.Equals( "<arg>", StringComparison.OrdinalIgnoreCase )) ) { return(true); }

			//
			//	here 4U
			//
			return(false);
		}
	}
	//*******************************************************************************************
	public DataType DataType
	{
		get
		{
			return(m_DataType);
		}
	}
	//*******************************************************************************************
	public Collection<RapidValue> Children
	{
		get
		{
			// Returns a new collection over the list, so the caller cannot swap out the list.
			return(new Collection<RapidValue>( m_lstChildren ));
		}
	}
	//*******************************************************************************************
	public RapidValue this[string subitem]
	{
		get
		{
			if ( this.DataType == null ) { return(null); }
			for ( int index = 0; index < this.DataType.Count; ++index )
			{
				if ( this.DataType[index].Equals( subitem, StringComparison.OrdinalIgnoreCase ) )
				{
					// Matches the field name by position, so it assumes the children are in the
					// same order as the data type's fields.
					return(this.Children[index]);
				}
			}
			return(null);
		}
	}

	//
	//	I N T E R N A L    F U N C T I O N S
	//
	internal override bool OnDeleted( TextRange range )
	{
		if ( !(base.OnDeleted( range )) )
		{
			return(false);
		}

		//
		//	invalidate all children
		//
		if ( m_Value.Range.Equals( range ) )
		{
			foreach ( RapidValue child in m_lstChildren )
			{
				child.OnDeleted( range );
				child.SetValid( false );
			}
		}
		else
		{
			foreach ( RapidValue child in m_lstChildren )
			{
				child.OnDeleted( range );
			}
		}
		//
		//	trigger value
		//
		m_Value.OnDeleted( range );
		return(true);
	}
	//*******************************************************************************************
	internal override bool OnInserted( TextRange range )
	{
		if ( !(base.OnInserted( range )) )
		{
			return(false);
		}

		//
		//	update ranges
		//
		if ( Range.Contains( range.Start ) )
		{
			m_Value.OnInserted( range );
			Parser parser = new Parser();
			TextRange r = new TextRange( Range.Start, Range.Start );
			UpdateReferences( parser, ref(r) );
			return(true);
		}

		//
		//	trigger value
		//
		m_Value.OnInserted( range );

		//
		//	update all children
		//
		foreach ( RapidValue child in m_lstChildren )
		{
			child.OnInserted( range );
		}
		return(true);
	}

	//
	//	H E L P E R   F U N C T I O N S
	//
	private void UpdateReferences( Parser parser, ref TextRange range )
	{
		//----------------------------------------
		//	no children?
		//----------------------------------------
		if ( m_lstChildren.Count == 0 )
		{
			if ( parser.NextToken( Document, ref(range) ) )
			{
				Range = range;
				m_Value.Range = range;
				SetValid( true );
			}
			return;
		}

		//----------------------------------------
		//	there are children
		//----------------------------------------
		int index = 0;
		bool first = true;
		do
		{
			// Saves the position before reading, so a plain child token can be reparsed by the
			// child from the same point.
			TextRange ran = range;
			if ( !(parser.NextToken( Document, ref(range) )) ) { break; }

			//
			//	next item is a group?
			//
			if ( parser.StartsWith( Parser.OpenGroup ) )
			{
				//
				//	first?
				//
				if ( first )
				{
					first = false;
					Range.Start = range.Start;
					m_Value.Range.Start = range.Start;
					++range.Start.Column;
				}

				//
				//	update child reference
				//
				range.End = range.Start;
				m_lstChildren[index].UpdateReferences( parser, ref(range) );
				continue;
			}

			//
			//	end of group?
			//
			if ( parser.TokenEquals( Parser.CloseGroup ) )
			{
				m_Value.Range.End = range.End;
				Range.End = range.End;
				break;
			}

			//
			//	next item ?
			//
			if ( parser.TokenEquals( _ValueElementSepearator ) )
			{
				Document.GetText( range );
				string str = Document.GetText( ran );
				// A comma moves on to the next child slot. The loop stops once every child has
				// been visited or the input runs out.
				++index;
				continue;
			}

			//
			//	get child reference
			//
			range = ran;
			m_lstChildren[index].UpdateReferences( parser, ref(range) );
		}
		while ( (index < m_lstChildren.Count) && (parser.Length > 0) );
	}
	//*******************************************************************************************

	//
	//	D A T A
	//
	private const char _StructStartIdentifier = Parser.OpenGroup;
	private const char _StructEndIndentifier = Parser.CloseGroup;
	private const string _ValueElementSepearator = ",";

	private RapidText m_Value;
	private DataType m_DataType;
	private List<RapidValue> m_lstChildren;

	//
	//	E N D   C L A S S
	//
}
}
