using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
  /// <summary>
  /// Implementation of IRobConfiguration.
	/// Notes:	There is no validation of parameters or that the connected system supports configuration.
  /// </summary>
  public class RobConfiguration : IRobConfiguration
  {
    /// <summary>
    /// Timeout for the long-running file inspect, load and instance validation commands; other
    /// commands use the connection's default.
    /// </summary>
    private const int _timeout = 300000;
    private const string CONFIG_URL = "/CONFIG";
    private const string CMD_SET = "Set";
    private const string CMD_GET = "GET";
    private const string CMD_CREATE_DEFAULT_INSTANCE = "CreateDefaultInstance";
    private const string CMD_DELETE_INSTANCE = "DeleteInstance";
    RobControllerConnectionRobApi1 _conn;

    internal RobConfiguration( RobControllerConnectionRobApi1 conn )
    {
      _conn = conn;
    }


    /// <summary>
    /// Returns the connection associated with the object.
    /// </summary>
    public RobControllerConnection Connection
    {
      get { return _conn; }
    }


    /// <summary>
    /// Returns all config domain names available in the connected controller.
    /// </summary>
    /// <returns>All configuration domain names</returns>
    public async Task<string[]> GetConfigDomainNames()
    {
      return ( await _conn.ControllerRobApi1.GetChildren( CONFIG_URL ).ConfigureAwait( false ) ).Select( d => d.Name ).ToArray();
    }


    /// <summary>
    /// Returns all config domain type names available in the connected controller
    /// </summary>
    /// <returns>Valid configuration domain type names</returns>
    public async Task<string[]> GetConfigDomainTypeNames( string cfgDomain )
    {
      return ( await _conn.ControllerRobApi1.GetChildren( CONFIG_URL + "/" + cfgDomain ).ConfigureAwait( false ) ).Select( t => t.Name ).ToArray();
    }


    /// <summary>
    /// Create a new default instance with input instanceName.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">New instance name</param>
    /// <returns>New instance id</returns>
    public Task<ulong> CreateDefaultInstance( string cfgDomain, string type, string instanceName )
    {
      string url = CONFIG_URL + "/" + cfgDomain + "/" + type;
      string xargs = "-Instance \"" + instanceName + "\"";
      // The reply is parsed as the new instance id. A non-numeric reply faults the task with a
      // FormatException.
      return _conn.SendCommand( CMD_SET, url, CMD_CREATE_DEFAULT_INSTANCE, xargs, s => ulong.Parse( s ) );
    }


    /// <summary>
    /// Delete the instance with input instanceName.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name to delete</param>
    /// <returns></returns>
    public Task DeleteInstance( string cfgDomain, string type, string instanceName )
    {
      string attribPath = CONFIG_URL + "/" + cfgDomain + "/" + type + "/" + instanceName;
      // Deleting by name writes an empty value to the instance path itself, not to one of its
      // attributes.
      return _conn.RobData.SetValue( attribPath, "", false );
    }


    /// <summary>
    /// Delete the instance with input instanceName.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceId">Instance ID to delete</param>
    /// <returns></returns>
    public Task DeleteInstance( string cfgDomain, string type, ulong instanceId )
    {
      string url = CONFIG_URL + "/" + cfgDomain + "/" + type;
      // Ids are numeric, so unlike the name form they are not quoted.
      string xargs = "-Instance " + instanceId.ToString();
      return _conn.SendCommand( CMD_SET, url, CMD_DELETE_INSTANCE, xargs );
    }


    /// <summary>
    /// Try to delete the instance with input instanceName.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name to delete</param>
    /// <returns></returns>
    public Task<RobApiResult> TryDeleteInstance( string cfgDomain, string type, string instanceName )
    {
      string attribPath = CONFIG_URL + "/" + cfgDomain + "/" + type + "/" + instanceName;
      // Like DeleteInstance by name, this writes an empty value to the instance path, but reports
      // failure as a result instead of throwing.
      return _conn.RobData.TrySetValue( attribPath, "", false );
    }


    /// <summary>
    /// Returns the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="allowCache">Not used</param>
    /// <returns>The attribute value</returns>
    public Task<string> GetAttributeValue( string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true )
    {
      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      return _conn.RobData.GetValue( attribPath );
    }


    /// <summary>
    /// Returns the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="allowCache">Not used</param>
    /// <returns>The attribute value</returns>
    public Task<string> TryGetAttributeValue( string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true )
    {
      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      return _conn.RobData.TryGetValue( attribPath );
    }


    /// <summary>
    /// Returns the attribute value on the input instance.
    /// </summary>
    /// <typeparam name="T">Type to convert to</typeparam>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="allowCache">Not used</param>
    /// <returns>The attribute value</returns>
    public Task<T> GetAttributeValue<T>( string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true )
    {
      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      // If the read faults, t.Result rethrows inside the continuation, so the returned task faults
      // with an AggregateException wrapping the original error. Conversion uses the invariant
      // culture to match how values are written.
      return _conn.RobData.GetValue( attribPath ).ContinueWith( t => (T)Convert.ChangeType( t.Result, typeof( T ), CultureInfo.InvariantCulture ) );
    }


    /// <summary>
    /// Returns the attribute value on the input instance.
    /// </summary>
    /// <typeparam name="T">Type to convert to</typeparam>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="missingValue">Value to return in case the item is missing on the controller</param>
    /// <param name="allowCache">Not used</param>
    /// <returns>The attribute value</returns>
    public Task<T> TryGetAttributeValue<T>( string cfgDomain, string type, string instanceName, string attrib, T missingValue, bool allowCache = true )
    {
      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      // A null result means the item is missing and yields missingValue without conversion. A
      // present value that cannot be converted still faults the task.
      return _conn.RobData.TryGetValue( attribPath ).ContinueWith( t => t.Result != null ? (T)Convert.ChangeType( t.Result, typeof( T ), CultureInfo.InvariantCulture ) : missingValue );
    }
    
    
    /// <summary>
    /// Set the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="value">String representation of value to set</param>
    /// <returns>An awaitable task</returns>
    public Task SetAttributeValue( string cfgDomain, string type, string instanceName, string attrib, object value )
    {
      // The invariant culture keeps numbers such as 1.5 from being written with a locale decimal
      // comma.
      string v = Convert.ToString( value, CultureInfo.InvariantCulture );
      // bool converts to "True" or "False". It is upper-cased so the controller receives TRUE or
      // FALSE. No other type is changed.
      if ( value is bool )
        v = v.ToUpperInvariant();

      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      return _conn.RobData.SetValue( attribPath, v, false );
    }
    
    
    /// <summary>
    /// Set the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceName">Instance name</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="value">String representation of value to set</param>
    /// <returns>Result of the operation. Zero on success. Non-zero indicates error.</returns>
    public Task<RobApiResult> TrySetAttributeValue( string cfgDomain, string type, string instanceName, string attrib, object value )
    {
      string v = Convert.ToString( value, CultureInfo.InvariantCulture );
      if ( value is bool )
        v = v.ToUpperInvariant();

      string attribPath = string.Format( "{0}/{1}/{2}/{3}/{4}", CONFIG_URL, cfgDomain, type, instanceName, attrib );
      return _conn.RobData.TrySetValue( attribPath, v, false );
    }


    /// <summary>
    /// Set the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceId">Instance ID</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="value">String representation of value to set</param>
    /// <returns>An awaitable task</returns>
    public Task SetAttributeValue( string cfgDomain, string type, ulong instanceId, string attrib, object value )
    {
      // Uses index 1, which is the value for attributes that are not arrays.
      return this.SetAttributeValue( cfgDomain, type, instanceId, attrib, 1, value );
    }


    /// <summary>
    /// Set the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceId">Instance ID</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="number">The index in the array for the attribute. Most attributes are not arrays, in which case 1 should be specified.</param>
    /// <param name="value">String representation of value to set</param>
    /// <returns>An awaitable task</returns>
    public Task SetAttributeValue( string cfgDomain, string type, ulong instanceId, string attrib, int number, object value )
    {
      string v = Convert.ToString( value, CultureInfo.InvariantCulture );
      if ( value is bool )
        v = v.ToUpperInvariant();

      // Note that the value is quoted to keep whitespaces. 
      string xargs = string.Format( "-Instance {0} -Attribute \"{1}\" -Number {2} -Value \"{3}\"", instanceId, attrib, number, v );
      // Set by id goes through the Attribute command on the type URL rather than through a data
      // path as the name-based overloads do.
      return _conn.SendCommand( CMD_SET, $"{CONFIG_URL}/{cfgDomain}/{type}", "Attribute", xargs );
    }


    /// <summary>
    /// Set the attribute value on the input instance.
    /// </summary>
    /// <param name="cfgDomain">Configuration domain.</param>
    /// <param name="type">UI type</param>
    /// <param name="instanceId">Instance ID</param>
    /// <param name="attrib">Attribute name</param>
    /// <param name="number">The index in the array for the attribute. Most attributes are not arrays, in which case 1 should be specified.</param>
    /// <param name="value">String representation of value to set</param>
    /// <returns>Result of the operation. Zero on success. Non-zero indicates error.</returns>
    public Task<RobApiResult> TrySetAttributeValue( string cfgDomain, string type, ulong instanceId, string attrib, int number, object value )
    {
      string v = Convert.ToString( value, CultureInfo.InvariantCulture );
      if ( value is bool )
        v = v.ToUpperInvariant();

      // Same command as SetAttributeValue by id, but failure is returned as a result instead of
      // thrown.
      string xargs = string.Format( "-Instance {0} -Attribute \"{1}\" -Number {2} -Value \"{3}\"", instanceId, attrib, number, v );
      return _conn.TrySendCommand( CMD_SET, $"{CONFIG_URL}/{cfgDomain}/{type}", "Attribute", xargs );
    }


    /// <summary>
    /// Validate a file on the virtual controller. This is an async method so it does not block the whole UI.
    /// </summary>
    /// <param name="ctrlFileName">Virtual path to file</param>
    /// <param name="loadMode">The mode to load or replace configuration in the controller.</param>
    /// <returns>The Task object for this action.</returns>
    public Task<string> ValidateFileOnController( string ctrlFileName, RobCfgLoadMode loadMode )
    {
      string xargs = string.Format( "-File \"{0}\" -FileOp {1}", ctrlFileName, GetFileOp( loadMode ) );
      // The controller's inspection report is returned as is.
      return _conn.SendCommand<string>( CMD_GET, CONFIG_URL, CMD_FILE_INSPECT, xargs, s => s, _timeout );
    }


    /// <summary>
    /// Tell controller to load the config file from the virtual controller. This is an async method so it does not block the whole UI.
    /// </summary>
    /// <param name="ctrlFileName">Virtual path to file</param>
    /// <param name="loadMode">The mode to load or replace configuration in the controller.</param>
    /// <returns>The Task object for this action.</returns>
    public Task LoadFromController( string ctrlFileName, RobCfgLoadMode loadMode )
    {
      // The "ctrl:" prefix is removed (5 characters) before the virtual root is resolved. The
      // match is case-sensitive.
      if ( ctrlFileName.StartsWith( "ctrl:" ) )
        ctrlFileName = ctrlFileName.Substring( 5 );

      ctrlFileName = FileUtils.FixVirtualRootPath( _conn, ctrlFileName );

      string xargs = string.Format( "-File \"{0}\" -FileOp {1}", ctrlFileName, GetFileOp( loadMode ) );
      // The load command is sent as "SET" with the long timeout, since loading a file can take far
      // longer than a normal request.
      return _conn.SendCommand( "SET", CONFIG_URL, CMD_LOAD, xargs, _timeout );
    }


    /// <summary>
    /// Maps a load mode to the controller's -FileOp word. AddWithReset needs controller version 5.7
    /// or later, and the exception from VerifyVersion is thrown here.
    /// </summary>
    private string GetFileOp( RobCfgLoadMode loadMode )
    {
      // This runs before any request is built, and its callers are not async methods. An unknown
      // mode or a version error is therefore thrown at the call, not through the returned task.
      switch ( loadMode )
      {
      case RobCfgLoadMode.Add:
        return "Load";
      case RobCfgLoadMode.Replace:
        return "Replace";
      case RobCfgLoadMode.AddWithReset:
        {
          Exception ex = _conn.VerifyVersion( 5, 7 );
          if ( ex != null ) throw ex;
          return "LoadWReset";
        }
      default:
        throw new ArgumentException( "mode" );
      }
    }


    /// <summary>
    /// Reset the configuration domain on the controller.
    /// </summary>
    /// <param name="domain">Configuration domain.</param>
    /// <returns>The Task object for this action.</returns>
    public Task ResetCfgDomain( string domain )
    {
      string url = CONFIG_URL + "/" + domain;
      // Reset takes no extra arguments and applies to the whole domain.
      return _conn.SendCommand( CMD_SET, url, "Reset", "" );
    }


    /// <summary>
    /// Subscribe to configuration changes.
    /// </summary>
    /// <param name="callback">Callback to be called when configuration is changed.</param>
    /// <returns>Subscription Response if success.</returns>
    public Task<uint> SubscribeOnChange( Action<RobControllerConnection> callback )
    {
      // Watches the ChangeCount of the whole configuration tree. The event data is ignored, and
      // the callback only receives the connection, so a handler must read back whatever it needs.
      return _conn.Subscribe( CONFIG_URL, 0, 0, "ChangeCount", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate( RobEventData data ) {
        callback( _conn );
      } );
    }


    /// <summary>
    /// Validate the add instance operation on the controller.
    /// </summary>
    [Obsolete("Use ValidateInstances instead")]
    public Task<RobApiResult> ValidateInstanceAdd( string domain, string type, string instanceName )
    {
      // The 6.1 version check applies to all instance validation commands.
      _conn.VerifyVersion( 6, 1 );
      string url = CONFIG_URL + "/" + domain + "/" + type;
      string xargs = "-Instance \"" + instanceName + "\"";
      return _conn.TrySendCommand( CMD_GET, url, "ValidateInstanceAdd", xargs, _timeout );
    }


    /// <summary>
    /// Validate the delete instance operation on the controller.
    /// </summary>
    [Obsolete( "Use ValidateInstances instead" )]
    public Task<RobApiResult> ValidateInstanceDelete( string domain, string type, string instanceName )
    {
      _conn.VerifyVersion( 6, 1 );
      string url = CONFIG_URL + "/" + domain + "/" + type;
      string xargs = "-Instance \"" + instanceName + "\"";
      return _conn.TrySendCommand( CMD_GET, url, "ValidateInstanceDelete", xargs, _timeout );
    }


    /// <summary>
    /// Validates instance operations on the controller.
    /// </summary>
    /// <param name="domain">The domain</param>
    /// <param name="type">The type</param>
    /// <param name="instanceNames">Instances to validate</param>
    /// <param name="op">Operation to perform</param>
    /// <returns>The operation result.</returns>
    public async Task<RobApiResult> ValidateInstances( string domain, string type, string[] instanceNames, RobValidateOperation op )
    {
      _conn.VerifyVersion( 6, 1 );
      // Each request's instance list is kept 500 below MaxMessageSize, leaving room for the URL
      // and the other arguments.
      int maxlen = _conn.MaxMessageSize - 500;
      string url = CONFIG_URL + "/" + domain + "/" + type;

      int c = 0;
      var chunk = new StringBuilder();
      // The loop index, not the chunk contents, decides when the final chunk is flushed, so the
      // last names go out even when they are under maxlen.
      for ( int i = 0; i < instanceNames.Length; ++i )
      {
        chunk.Append( instanceNames[i] );
        ++c;
        // A chunk is sent once it grows past maxlen, so it can exceed maxlen by up to one name.
        // With maxlen 1000 and 300-character names, three names make 902 and are kept; the fourth
        // makes 1203 and the four are sent together.
        if ( chunk.Length > maxlen || i == instanceNames.Length - 1 )
        {
          // -No is the number of names in this chunk only, not the total. The operation is sent as
          // its integer value.
          string xargs = string.Format( "-Op {0} -No {1} -Instances {2}", (int)op, c, chunk.ToString() );
          var res = await _conn.TrySendCommand( CMD_GET, url, "ValidateInstances", xargs, _timeout ).ConfigureAwait( false );
          // Only a negative status stops the loop, and the chunks after it are never sent. A
          // non-negative result is not returned, so a caller that gets past this loop always sees
          // status 0.
          if ( res.Status < 0 )
          {
            return res;
          }
          chunk.Clear();
          c = 0;
        }
        else
        {
          // The ';' goes only between names of the same chunk, so a sent list never ends with a
          // separator.
          chunk.Append( ';' );
        }
      }
      // An empty instanceNames array sends no request and returns success.
      return new RobApiResult( 0, "" );
    }

    private const string CMD_FILE_INSPECT = "FileInspect";
    private const string CMD_LOAD = "Load";

    /// <summary>
    /// Save the configuration in the controller to a file on the virtual controller.
    /// </summary>
    /// <param name="domain">Configuration domain.</param>
    /// <param name="ctrlPath">Path end filename to store the configuration in</param>
    /// <param name="mode">Save nmode</param>
    public Task SaveToController( string domain, string ctrlPath, RobCfgSaveMode mode )
    {
      // The "ctrl:" prefix is removed here as in LoadFromController, before the virtual root is
      // resolved.
      if ( ctrlPath.StartsWith( "ctrl:" ) )
        ctrlPath = ctrlPath.Substring( 5 );

      ctrlPath = FileUtils.FixVirtualRootPath( _conn, ctrlPath );

      string xargs;
      // Each save mode is sent as the word of the same name. Any other value throws at the call,
      // before a request is made.
      switch ( mode ) {
      case RobCfgSaveMode.Normal:
        xargs = string.Format( "-File \"{0}\" -Mode {1}", ctrlPath, "Normal" );
        break;
      case RobCfgSaveMode.NormalEx:
        xargs = string.Format( "-File \"{0}\" -Mode {1}", ctrlPath, "NormalEx" );
        break;
      case RobCfgSaveMode.Internals:
        xargs = string.Format( "-File \"{0}\" -Mode {1}", ctrlPath, "Internals" );
        break;
      case RobCfgSaveMode.Types:
        xargs = string.Format( "-File \"{0}\" -Mode {1}", ctrlPath, "Types" );
        break;
      default:
        throw new ArgumentException( "mode" );
      }

      // Saving is issued as a GET command named SaveAs on the domain URL.
      return _conn.SendCommand( CMD_GET, CONFIG_URL + "/" + domain, "SaveAs", xargs );
    }


    /// <summary>
    /// Returns the names of all config instances of specified Types.
    /// </summary>
    /// <param name="domain">Configuration domain.</param>
    /// <param name="type">Configuration Types.</param>
    /// <returns>Names of all config instances.</returns>
    public async Task<string[]> GetInstanceNames( string domain, string type )
    {
      return (await _conn.ControllerRobApi1.GetChildren( CONFIG_URL + "/" + domain + "/" + type ).ConfigureAwait( false )).Select( obj => obj.Name ).ToArray();
    }
    

    /// <summary>
    /// Returns the names of all config instances of specified types.
    /// </summary>
    /// <param name="domain">Configuration domain.</param>
    /// <param name="type">Configuration attribute type.</param>
    /// <returns>Names of all config instances.</returns>
    public async Task<string[]> TryGetInstanceNames( string domain, string type )
    {
      // The Try form of the child listing is used, so a missing domain or type does not throw
      // here.
      return ( await _conn.ControllerRobApi1.TryGetChildren( CONFIG_URL + "/" + domain + "/" + type ).ConfigureAwait( false ) ).Select( obj => obj.Name ).ToArray();
    }


    /// <summary>
    /// Not supported by the RobAPI v1 service.
    /// </summary>
    public Task<RobCfgInstance[]> TryGetInstances( string domain, string type )
    {
      // Thrown directly rather than as a faulted task, so callers see it at the call.
      throw new NotSupportedException();
    }


    /// <summary>
    /// Not supported by the RobAPI v1 service.
    /// </summary>
    public Task<RobCfgAttribute[]> TryGetAttributes( string domain, string type )
    {
      // Thrown directly rather than as a faulted task, so callers see it at the call.
      throw new NotSupportedException();
    }
  }
}
