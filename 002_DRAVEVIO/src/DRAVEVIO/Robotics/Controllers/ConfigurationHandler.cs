using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using DRAVEVIO.Robotics.Controllers.Properties;

namespace DRAVEVIO.Robotics.Controllers {
    /// <summary>
    /// Defines a configuration handler used for reading custom configuration settings
    /// from controller configuration files.
    /// </summary>
    public sealed class ConfigurationHandler : IConfigurationSectionHandler {
		/// <summary>The category all configuration traces use by default.</summary>
        private const string TraceCategory = "[Config]";
		/// <summary>The SDK configuration object being used.</summary>
		private CapiConfig _config;
		/// <summary>The configuration section used when calling Create.</summary>
		private XmlNode _section;

		/// <summary>A delegate used for parsing each configuration section.</summary>
		delegate void SectionParser();

		/// <summary>A series of SectionParsers defining the order in which sections are parsed.</summary>		
        private SectionParser[] _sectionParsers;
        
        /// <summary>
		/// Initializes a new instance of the ConfigurationHandler class.
		/// </summary>
		public ConfigurationHandler() {
			// Parsers run in this order, and the first exception aborts the ones after it.
			_sectionParsers = new SectionParser[] {
				new SectionParser( GetCtrlMgrCleaupCycle ),
				new SectionParser( GetDefaultUserInfo ),
				new SectionParser( GetDefaultSystem ),
				new SectionParser( GetRemoteControllers ),
				new SectionParser( GetRMMP ),
				new SectionParser( GetNetscan ),
				new SectionParser( GetDebug )
			};
		}

		/// <summary>
		/// Creates and initialises the CapiConfig when encountering a section in the configuration file.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="configContext">Configuration context object.</param>
		/// <param name="section">The XML node with the configuration data.</param>
		/// <returns>The created configuration object</returns>
		public object Create(object parent, object configContext, XmlNode section) {            
			_section = section;
            _config = new CapiConfig();

			// Parsing fills _config. On failure it replaces _config with defaults, so it must run
			// before tracing and before the return.
			ParseSections();
			TraceConfiguration();
			return _config;
		}

        /// <summary>Calls the section parsers and handles expcetions</summary>
        private void ParseSections() {
			// parse known sections - don't abort on unknown sections.
			try {
				foreach( SectionParser parser in _sectionParsers ) {
					parser();
				}
			}
			catch {
				// A failed parser discards values already parsed from earlier sections, not only
				// the failing one.
				_config = new CapiConfig();
				Trace.WriteLine( "Configuration failed, using default values", TraceCategory );
			}
        }

        /// <summary>Traces the contents of the CapiConfig object</summary>
        private void TraceConfiguration() {
			if( CapiConfig.TraceSwitch.TraceVerbose ) {
				System.Text.StringBuilder buffer = new System.Text.StringBuilder();
				System.CodeDom.Compiler.IndentedTextWriter writer = new System.CodeDom.Compiler.IndentedTextWriter( new System.IO.StringWriter( buffer ) );

				writer.WriteLine( "CapiConfig" );
				writer.Indent++;
					writer.Write( "CleanupCycle: "); 
					writer.WriteLine( _config.ControllerManagerCleanupCycle );
						
					writer.Write( "Default System: " );
					writer.WriteLine( _config.DefaultSystemId );

					writer.Write( "Default Application: ");
					writer.WriteLine( _config.DefaultApplicationName );

					writer.Write( "Default UserName: " ); 
					writer.WriteLine( _config.DefaultUserName );
						
					writer.Write( "Default Password: ");
					// The password is masked so that it never reaches the trace output.
					writer.WriteLine( "********" );
						
					writer.Write( "NetworkScannerDelay: " );
					writer.WriteLine( _config.NetworkScannerDelay );
						
					writer.WriteLine( "Remote Controllers" );
					writer.Indent++;
						foreach( string remote in _config.GetRemoteControllers() ) {
							writer.WriteLine( remote );
						}
					writer.Indent--;
						
					writer.Write( "Rmmp Cycle: " );
					writer.WriteLine( _config.RmmpPollCycle );
						
					writer.Write( "Rmmp timeout: " );
					writer.WriteLine( _config.RmmpTimeout );
						
					writer.Write( "Trace RobAPI: " );
					writer.Write( _config.TraceRobAPI );

				writer.Flush();

				// write out
				Trace.WriteLine( buffer.ToString(), TraceCategory );
			}
		}

		/// <summary>Parses controller manager cleanup settings</summary>
		private void GetCtrlMgrCleaupCycle() {
			XmlElement elem = _section["cleanupCycle"];
			if( elem != null ) {
				XmlAttribute timeout = elem.Attributes["timeout"];
				// A missing timeout attribute throws NullReferenceException. This resets the whole
				// configuration to defaults.
				_config.ControllerManagerCleanupCycle = int.Parse( timeout.Value );
			}
			else {
				Trace.WriteLine( "<cleanupCycle> section not found", ConfigurationHandler.TraceCategory );
			}
		}
            
        /// <summary>Parses default system settings</summary>
        private void GetDefaultSystem() {
			// system identification is not required and does not
			// need to throw, instead the missing info is cached
			// for later use.
			XmlElement elem = _section["defaultSystem"];
			if( elem != null ) {
				XmlAttribute id = elem.Attributes["id"];
				if( id != null && id.Value.Length > 0 ) {
					// A malformed id throws FormatException and resets the configuration.
					_config.DefaultSystemId = new Guid( id.Value );
				}
			}
			else Trace.WriteLine( "<defaultSystem> section not found" );
		}

        /// <summary>Parses network scanner settings</summary>
        private void GetNetscan() {
			XmlElement elem = _section["discovery.networkscanner"];
			if( elem != null ) {
				XmlAttribute delay = elem.Attributes["delay"];
				if( delay != null ) {
					// This parse uses the current culture, unlike the rmmp values.
					_config.NetworkScannerDelay = int.Parse( delay.Value );
				}
			}
			else {
				Trace.WriteLine( "<discovery.networkscanner> section not found", ConfigurationHandler.TraceCategory );
			}
		}

        /// <summary>Parses default user settings</summary>
        private void GetDefaultUserInfo() {
				XmlElement elem = _section["defaultUser"];
				if( elem != null ) {
					XmlAttribute name = elem.Attributes["name"];
					XmlAttribute pwd = elem.Attributes["password"];
					XmlAttribute app = elem.Attributes["application"];
					// Both name and password are required once the element exists.
					if( name == null || pwd == null ) {
						throw new ConfigurationErrorsException( Resources.NameOrPwdMissing, _section );
					}
					_config.DefaultUserName = name.Value;
					_config.DefaultPassword = pwd.Value;

					// it is legal to omit the app name, but if so we suppress
					// the element for knowlegde of default app
					_config.DefaultApplicationName = ( app != null && app.Value.Length > 0 ) ? 
						app.Value : null;
				}
				else Trace.WriteLine( "<defaultUser> section not found", ConfigurationHandler.TraceCategory );
			}
            
        /// <summary>Parses controllers to be watched by ControllerWatcher.</summary>
        private void GetRemoteControllers() {
			XmlElement elem = _section["remoteControllers"];
			if( elem != null ) {
				System.Collections.ArrayList controllers = new System.Collections.ArrayList();
				foreach( Object _child in elem.ChildNodes ) {
					XmlElement child = _child as XmlElement;
					// The first attribute is used whatever its name. A controller element with no
					// attributes throws and resets the configuration.
					if( child != null && child.Name == "controller" ) controllers.Add( child.Attributes[0].Value );
				}
				// this returns a new array with elements of the source array type
				_config.SetRemoteControllers( (string[])controllers.ToArray( typeof(string) ) );
			}
			else Trace.WriteLine( "<remoteControllers> section not found", ConfigurationHandler.TraceCategory );
		}

        /// <summary>Parses settings for wating for Rmmp</summary>
        private void GetRMMP() {
			XmlElement elem = _section["rmmp"];
			if( elem != null ) {
				XmlAttribute attr;
				// optional values
				attr = elem.Attributes["cycle"];
				if( attr != null ) {
					// The invariant culture keeps parsing independent of the machine locale.
					_config.RmmpPollCycle = Int32.Parse( attr.Value, CultureInfo.InvariantCulture );
				}
				attr = elem.Attributes["timeout"];
				if( attr != null ) {
					_config.RmmpTimeout = Int32.Parse( attr.Value, CultureInfo.InvariantCulture );
				}
			}
			else {
				Trace.WriteLine( "<rmmp> section not found", ConfigurationHandler.TraceCategory );
			}
		}

        /// <summary>Parses debugging settings.</summary>
        private void GetDebug() {
			XmlElement elem = _section["debug"];
			if( elem != null ) {
				XmlAttribute trace = elem.Attributes["TraceRobApi"];
				if (trace != null) {
					// Boolean.Parse accepts only "true" or "false", case-insensitive. Anything
					// else resets the configuration.
					_config.TraceRobAPI = Boolean.Parse(trace.Value);
				}
			}
			else {
				Trace.WriteLine( "<debug> section not found", ConfigurationHandler.TraceCategory );
			}
        }
    }
}
