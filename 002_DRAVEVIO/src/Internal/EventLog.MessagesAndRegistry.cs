/*
 * Turns event log data into readable text. EventLogCategory ties a numeric category id to its
 * owning log and to a URL made from the log URL plus that id, and passes clearing and message
 * updates on to the log. EventLogMessage wraps an adapter message and fills its title,
 * description, consequences, causes and actions on demand from a descriptor that the log supplies,
 * formatting each template with the message arguments. EventLogRegistry parses a registry XML
 * stream into inclusive number ranges per domain and culture-specific paths, and
 * EventLogDescriptor reads the five text templates for one message number from an XML stream.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using System.Security.Permissions;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Configuration;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;

namespace Internal
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	internal class EventLogCategory : NamedObject, IUrlBoundObject
	{
		public EventLogCategory( int id, string name, string localizedName, EventLog log )
			: base( name )
		{
			this._log = log;
			this._id = id;
			// The id is formatted with the controller's system culture, so id 12 appends "/12" to
			// the log URL.
			this._url = log.Url + ( "/" + id.ToString( log.Controller.SystemCulture ) );
			this._localName = localizedName;
		}

		public int Id
		{
			get { return this._id; }
		}

		public Internal.EventLog Log
		{
			get { return this._log; }
		}

		public string LocalizedName
		{
			get { return _localName; }
		}

		public DRAVEVIO.Robotics.Url Url
		{
			get { return this._url; }
		}

		public void Clear()
		{
			// The adapter bound to this category's URL clears the entries first and is disposed
			// straight after; if it throws, the log's local copy for this id is left as it was.
			using ( Adapters.EventLog adapter = new Internal.Adapters.EventLog( this._url ) )
			{
				adapter.Clear();
			}

			this._log.Clear( this._id );
		}

		/// <summary>
		/// Passes this category's id along, so the log works only on the messages of this category.
		/// </summary>
		public Stack<EventLogMessage> UpdateMessages( LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> messages )
		{
			return this._log.UpdateMessages( this._id, messages );
		}

		EventLog _log;
		int _id;
		string _localName;
		Url _url;
	}

	/// <summary>
	/// Wraps one adapter message with lazily formatted text fields; Next and Previous let messages
	/// be chained in either direction.
	/// </summary>
	internal class EventLogMessage
	{
		public EventLogMessage( EventLog log, Adapters.EventLogMessage message )
		{
			this._log = log;
			this._message = message;
		}

		public string Actions
		{
			get { return this.GetActionDescription(); }
		}

		public string Causes
		{
			get { return this.GetCausesDescription(); }
		}

		public string Consequences
		{
			get { return this.GetConsequencesDescription(); }
		}

		public string Description
		{
			get { return this.GetDescription(); }
		}

		public int DomainId
		{
			get { return this._message.Id; }
		}

		public EventLogMessage Next
		{
			get { return this._next; }
			set { this._next = value; }
		}

		public int Number
		{
			get { return this._message.Number; }
		}

		public EventLogMessage Previous
		{
			get { return this._previous; }
			set { this._previous = value; }
		}

		public int SequenceNumber
		{
			get { return this._message.SequenceNumber; }
		}

		public DateTime Timestamp
		{
			get { return this._message.Timestamp; }
		}

		public string Title
		{
			get { return this.GetTitle(); }
		}

		public EventLogEntryType Type
		{
			get { return MapToPublicType( this._message.MessageType ); }
		}

		private string GetActionDescription()
		{
			this.UpdateDescriptionFields();

			return this._actions;
		}

		public List<Adapters.EventLogMessageArgument> GetArguments()
		{
			return this._message.Arguments;
		}

		/// <summary>
		/// The body is built from the description fields, so they are refreshed first.
		/// </summary>
		public string GetBody()
		{
			this.UpdateDescriptionFields();

			if ( this._body == null )
			{
				this.GenerateBody();
			}

			return this._body;
		}

		private string GetCausesDescription()
		{
			this.UpdateDescriptionFields();

			return this._causes;
		}

		private string GetConsequencesDescription()
		{
			this.UpdateDescriptionFields();

			return this._consequences;
		}

		private string GetDescription()
		{
			this.UpdateDescriptionFields();

			return this._description;
		}

		public string GetTitle()
		{
			this.UpdateDescriptionFields();

			return this._title;
		}

		/// <summary>
		/// Maps the adapter's numeric message type to the public enum: 1 gives Warning, 2 gives
		/// Error, and any other value, such as 0 or 7, gives Information.
		/// </summary>
		private static EventLogEntryType MapToPublicType( int Internal )
		{
			EventLogEntryType returnValue;

			switch ( Internal )
			{
				case 1:
					returnValue = EventLogEntryType.Warning;
					break;

				case 2:
					returnValue = EventLogEntryType.Error;
					break;

				default:
					returnValue = EventLogEntryType.Information;
					break;
			}

			return returnValue;
		}

		/// <summary>
		/// Writes a Body element with one child per text field, in the order title, description,
		/// consequences, causes, actions.
		/// </summary>
		private void GenerateBody()
		{
			StringBuilder b = new StringBuilder();
			StringWriter sw = new StringWriter( b );
			XmlTextWriter w = new XmlTextWriter( sw );

			w.WriteStartElement( "Body" );
			w.WriteElementString( "Title", this.GetTitle() );
			w.WriteElementString( "Description", this._description );
			w.WriteElementString( "Consequences", this._consequences );
			w.WriteElementString( "Causes", this._causes );
			w.WriteElementString( "Actions", this._actions );
			w.WriteEndElement();
			w.Flush();

			string b2 = b.ToString();

			// Stores the body only if none is set yet, so when two threads race, the first stored
			// string is kept and the later one is dropped.
			Interlocked.CompareExchange( ref this._body, b2, null );
		}

		/// <summary>
		/// If formatting throws, the exception is traced and text keeps its previous value, which
		/// is null before the first update; a missing template gives an empty string instead.
		/// </summary>
		private static void SetValue( CompositeString compositeString, object[] args, ref string text )
		{
			try
			{
				if ( compositeString != null )
				{
					text = compositeString.ToString( args );
				}
				else
				{
					text = string.Empty;
				}
			}
			catch ( Exception e )
			{
				CapiDebug.TraceException( e, "[Internal.EventLogMessage.SetValue]" );
			}
		}

		private void UpdateDescriptionFields()
		{
			if ( this._upToDate )
			{
				return;
			}

			// Looks up the templates by the message's domain id and number on every call unless
			// _upToDate is set.
			this.UpdateDescriptionFields( this._log.GetDescriptors( this._message.Id, this._message.Number ) );
		}

		private void UpdateDescriptionFields( EventLogDescriptor descriptor )
		{
			// Copies the argument list into an object array, because CompositeString.ToString
			// takes the arguments as objects.
			object[] args = new object[this._message.Arguments.Count];
			for ( int i = 0; i < args.Length; i++ )
			{
				args[i] = this._message.Arguments[i];
			}

			// Protect fields while updating (long ops, parsing).
			lock ( this )
			{
				// All five fields are set while the lock is held, so two threads updating at once
				// cannot mix their results field by field.
				SetValue( descriptor.Title, args, ref this._title );
				SetValue( descriptor.Description, args, ref this._description );
				SetValue( descriptor.Consequences, args, ref this._consequences );
				SetValue( descriptor.Causes, args, ref this._causes );
				SetValue( descriptor.Actions, args, ref this._actions );
			}
		}

		EventLog _log;
		Adapters.EventLogMessage _message;
		string _actions;
		string _causes;
		string _consequences;
		string _description;
		string _title;

		EventLogMessage _next;
		EventLogMessage _previous;
		bool _upToDate;
		string _body;
	}

	/// <summary>
	/// Holds the paths read from an event log text registry: number ranges per domain that resolve
	/// to text files, plus lists of title and domain source paths.
	/// </summary>
	internal class EventLogRegistry
	{
		private delegate void ExpressionCallback( CultureInfo info, XPathNavigator current );

		private class Domain
		{
			private int _domain;
			private int _min;
			private int _max;
			private string _path;

			public Domain( int domain, int min, int max, string path )
			{
				this._domain = domain;
				this._max = max;
				this._min = min;
				this._path = path;
			}

			/// <summary>
			/// The range is inclusive at both ends: with domain 1, min 0 and max 99, number 99
			/// matches but 100 gives null.
			/// </summary>
			public string GetPath( int domain, int number )
			{
				string localizedPath = domain == this._domain
					 && number >= this._min
					 && number <= this._max ? this._path : null;

				return localizedPath;
			}
		}

		/// <summary>
		/// Entries are kept in document order, and GetTextPath returns the first one whose range
		/// matches.
		/// </summary>
		private List<Domain> _entries = new List<Domain>();

		private List<string> _titles = new List<string>();

		private List<string> _domainSources = new List<string>();

		private EventLogRegistry()
		{
		}

		public string GetTextPath( int domain, int number )
		{
			foreach ( Domain db in this._entries )
			{
				string path = db.GetPath( domain, number );
				if ( path != null )
				{
					return path;
				}
			}

			// No entry covers the pair, which is reported as a corrupt system directory.
			throw new SystemDirectoryCorruptException();
		}

		public List<string> GetTitlePaths()
		{
			return this._titles;
		}

		public List<string> GetDomainSources()
		{
			return this._domainSources;
		}

		/// <summary>
		/// Each expression fills its own list, so the order of the three runs only sets the order
		/// of items within each list.
		/// </summary>
		public static EventLogRegistry Parse( CultureInfo culture, Stream registry )
		{
			EventLogRegistry instance = new EventLogRegistry();

			XPathDocument doc = new XPathDocument( registry );
			XPathNavigator nav = doc.CreateNavigator();

			RunExpression( "//reg:elogtext_registry/reg:domains", nav, culture, new ExpressionCallback( instance.AddDomainSources ) );
			RunExpression( "//reg:elogtext_registry/reg:entry", nav, culture, new ExpressionCallback( instance.AddEntries ) );
			RunExpression( "//reg:elogtext_registry/reg:titles", nav, culture, new ExpressionCallback( instance.AddTitles ) );

			return instance;
		}

		private void AddDomainSources( CultureInfo culture, XPathNavigator current )
		{
			this._domainSources.Add( CombineLocalizedPath( culture, current ) );
		}

		private void AddEntries( CultureInfo culture, XPathNavigator current )
		{
			Domain entry = CreateDomain( culture, current );
			this._entries.Add( entry );
		}

		private void AddTitles( CultureInfo culture, XPathNavigator current )
		{
			this._titles.Add( CombineLocalizedPath( culture, current ) );
		}

		/// <summary>
		/// A null part throws FormatException. For example, pre "text/", an English culture and
		/// post "/elog.xml" give "text/en/elog.xml".
		/// </summary>
		private static string CombinePath( string pre, CultureInfo culture, string post )
		{
			if ( pre == null
				 || post == null )
			{
				throw new FormatException();
			}

			return pre + culture.TwoLetterISOLanguageName + post;
		}

		private static Domain CreateDomain( CultureInfo culture, XPathNavigator nav )
		{
			string min = null;
			string max = null;
			string domain = null;
			string prePath = null;
			string postPath = null;
			// The loop stops at the last attribute or as soon as all five values are found; an
			// attribute that is missing leaves its value null, so int.Parse or CombinePath then
			// throws.
			for ( bool moved = nav.MoveToFirstAttribute(); moved && ( min == null || max == null || domain == null || prePath == null || postPath == null ); moved = nav.MoveToNextAttribute() )
			{
				MapAttributeToValue( nav, ref min, ref max, ref domain, ref prePath, ref postPath );
			}

			return new Domain( int.Parse( domain ), int.Parse( min ), int.Parse( max ), CombinePath( prePath, culture, postPath ) );
		}

		/// <summary>
		/// Needs at least two attributes and reads only the first two. An attribute named prepath
		/// is taken as the prefix and any other name as the suffix, so both orders work.
		/// </summary>
		private string CombineLocalizedPath( CultureInfo culture, XPathNavigator nav )
		{
			string pre = null;
			string post = null;

			// Value of first attribute
			if ( !nav.MoveToFirstAttribute() )
			{
				throw new FormatException();
			}

			if ( nav.Name == "prepath" )
			{
				pre = nav.Value;
			}
			else
			{
				post = nav.Value;
			}

			// Value of second attribute
			if ( !nav.MoveToNextAttribute() )
			{
				throw new FormatException();
			}

			if ( nav.Name == "postpath" )
			{
				post = nav.Value;
			}
			else
			{
				pre = nav.Value;
			}

			// Translated path
			return CombinePath( pre, culture, post );
		}

		private static void MapAttributeToValue( XPathNavigator nav, ref string min, ref string max, ref string domain, ref string prePath, ref string postPath )
		{
			string val = nav.Value;
			string name = nav.Name;

			// Attributes with other names are ignored.
			if ( name == "min" )
			{
				min = val;
			}
			else if ( name == "max" )
			{
				max = val;
			}
			else if ( name == "domain_no" )
			{
				domain = val;
			}
			else if ( name == "prepath" )
			{
				prePath = val;
			}
			else if ( name == "postpath" )
			{
				postPath = val;
			}
		}

		private static void RunExpression( string expression, XPathNavigator nav, CultureInfo culture, ExpressionCallback callback )
		{
			try
			{
				XPathExpression expr = nav.Compile( expression );
				XmlNamespaceManager nsmgr = new XmlNamespaceManager( new NameTable() );
				// The registry expressions use the reg prefix, so it must be bound to the
				// namespace before the expression is selected.
				nsmgr.AddNamespace( "reg", "urn:dravevio-robotics-registry-elog-text" );
				expr.SetContext( nsmgr );

				XPathNodeIterator iter = nav.Select( expr );
				while ( iter.MoveNext() )
				{
					callback( culture, iter.Current );
				}
			}
			finally
			{
				// Puts the shared navigator back at the root, even when an expression or callback
				// throws, so the next expression in Parse starts from the document root.
				nav.MoveToRoot();
			}
		}
	}

	internal class EventLogDescriptor
	{
		CompositeString _description;
		CompositeString _title;
		CompositeString _consequences;
		CompositeString _causes;
		CompositeString _actions;

		internal CompositeString Description
		{
			get { return this._description; }
			set { this._description = value; }
		}

		internal CompositeString Title
		{
			get { return this._title; }
			set { this._title = value; }
		}

		internal CompositeString Consequences
		{
			get { return this._consequences; }
			set { this._consequences = value; }
		}

		internal CompositeString Causes
		{
			get { return this._causes; }
			set { this._causes = value; }
		}

		internal CompositeString Actions
		{
			get { return this._actions; }
			set { this._actions = value; }
		}

		/// <summary>
		/// Scans forward to the first Domain element and then to the matching message; if either is
		/// missing, FormatException is thrown.
		/// </summary>
		public static EventLogDescriptor Parse( Stream stream, int domain, int number )
		{
			XmlTextReader reader = new XmlTextReader( stream );

			EventLogDescriptor descriptor = new EventLogDescriptor();
			if ( reader.ReadToDescendant( "Domain" ) )
			{
				ReadDomain( reader, descriptor, number );

				return descriptor;
			}

			throw new FormatException();
		}

		private static void ReadDomain( XmlTextReader reader, EventLogDescriptor desc, int number )
		{
			// The number is formatted with the invariant culture, so 42 must appear exactly as
			// "42" in the number attribute.
			if ( ReadToMessage( reader, number.ToString( CultureInfo.InvariantCulture ) ) )
			{
				while ( reader.Read() )
				{
					if ( reader.NodeType == XmlNodeType.Element )
					{
						// Any other element name is skipped; an element that does not appear
						// leaves its template null.
						switch ( reader.Name )
						{
							case "Title":
								desc.Title = CompositeString.Parse( reader );
								break;

							case "Description":
								desc.Description = CompositeString.Parse( reader );
								break;

							case "Consequences":
								desc.Consequences = CompositeString.Parse( reader );
								break;

							case "Causes":
								desc.Causes = CompositeString.Parse( reader );
								break;

							case "Actions":
								desc.Actions = CompositeString.Parse( reader );
								break;
						}
					}

					// Reading stops at the closing Message tag, so the text elements of later
					// messages are never read.
					if ( reader.NodeType == XmlNodeType.EndElement && reader.Name == "Message" )
					{
						break;
					}
				}
			}
			else
			{
				throw new FormatException();
			}
		}

		private static bool ReadToMessage( XmlTextReader reader, string number )
		{
			while ( reader.Read() )
			{
				if ( reader.NodeType == XmlNodeType.Element )
				{
					// The element name is matched without regard to case but the number attribute
					// is compared with case; a Message element without the attribute gives null
					// and does not match.
					if ( string.Compare( reader.Name, "Message", true ) == 0 && string.Compare( reader.GetAttribute( "number" ), number ) == 0 )
					{
						reader.MoveToElement();

						return true;
					}
				}
			}

			return false;
		}
	}
}
#pragma warning restore 1591
