using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
  /// <summary>
  /// Defines the interface that represents an RWS error
  /// </summary>
  public interface IRwsError
  {
    /// <summary>
    /// The HTTP status code associated with the error
    /// </summary>
    /// 
    HttpStatusCode HttpStatusCode { get; }

    /// <summary>
    /// The error code (RobHResult enum code)
    /// </summary>
    /// 
    RobHResult ErrorCode { get; }

    /// <summary>
    /// The error message
    /// </summary>
    string Message { get; }
  }

  /// <summary>
  /// Defines the interface that represents an RWS response
  /// </summary>
  public interface IRwsResponse
  {
    /// <summary>
    /// Gets the response items
    /// </summary>
    IReadOnlyList<IRwsResponseItem> Items { get; }

    /// <summary>
		/// Gets any error associated with the response
		/// </summary>
    IRwsError Error { get; }

    /// <summary>
		/// Gets the HTTP location.
		/// </summary>
    string Location { get; }

  }

  /// <summary>
  /// Defines the interface that represents an RWS response item
  /// </summary>
  public interface IRwsResponseItem
  {
    /// <summary>
    /// The response data
    /// </summary>
    IReadOnlyDictionary<string, object> Data { get; }

    /// <summary>
    /// Gets the data value corresponding to the specified key
    /// </summary>
    /// <param name="key">The key</param>
    /// <returns>The data value</returns>
    string this[string key] { get; }

    /// <summary>
    /// The title
    /// </summary>
    string Title { get; }

    /// <summary>
    /// The type
    /// </summary>
    string Type { get; }

    /// <summary>
    /// Sub items to the current element 
    /// </summary>
    IList<IRwsResponseItem> SubItems { get; }
    /// <summary>
    /// The response links
    /// </summary>
    IEnumerable<RwsResponseLink> Links { get; }

    /// <summary>
    /// Get or set the interpretation of missing parameters, i.e. parameters that are present in the request
    /// but missing in the response. An exception is thrown if true.
    /// </summary>
    bool ThrowForMissingData { get; set; }

  }

  /// <summary>
  /// Defines the interface that represents an RWS response exposed as a stream
  /// </summary>
  public interface IRwsResponseRaw
  {
    /// <summary>
    /// Gets the response as a stream
    /// </summary>
    /// <returns>The stream</returns>
    Task<Stream> GetStreamAsync();

    /// <summary>
    /// Gets the response as bytes
    /// </summary>
    /// <param name="numBytes">The number of bytes to read, or -1 for all</param>
    /// <returns>The bytes</returns>
    Task<byte[]> GetBytesAsync(int numBytes = -1);

    /// <summary>
    /// Gets the response as text
    /// </summary>
    /// <returns>The text</returns>
    Task<string> GetTextAsync();

    /// <summary>
    /// Gets the associated error
    /// </summary>
    IRwsError Error { get; }
  }

  /// <summary>
  /// Defines the interface that represents a RWS web socket for handling subscriptions
  /// </summary>
  public interface IRwsWebSocket
  {
    /// <summary>
    /// Event to handle data changes
    /// </summary>
    event EventHandler<RwsDataReceivedEventArgs> DataReceived;

    /// <summary>
    /// Event to handle binary data changes
    /// </summary>
    event EventHandler<RwsBinaryDataReceivedEventArgs> BinaryDataReceived;

    /// <summary>
    /// Event to notify that websocket has been closed
    /// </summary>
    event EventHandler WebSocketClosed;

    /// <summary>
    /// Subscribes to a resource for updates
    /// </summary>
    /// <param name="resource">The resource</param>
    /// <param name="prio">The event priority</param>
    /// <param name="suppressInitialEvent">Controls whether an initial event shall be posted at subscription time or not</param>
    /// <returns>An asynchronous action</returns>
    Task Subscribe(string resource, RwsEventPriority prio, bool suppressInitialEvent);

    /// <summary>
    /// Unsubscribes from a resource for updates
    /// </summary>
    /// <param name="resource"></param>
    /// <returns>An asynchronous action</returns>
    Task Unsubscribe(string resource);

    /// <summary>
    /// Disconnects the web socket
    /// </summary>
    /// <returns>An asynchronous action</returns>
    Task Disconnect();
  }

  /// <summary>
  /// Defines possible values for the axis activation mode.
  /// </summary>
  public enum ModPosExternalAxis
  {
    /// <summary>
    /// Always is 0 and the default. Both values come from position only.
    /// </summary>
    Always,
    IfActive
  }

  /// <summary>
  /// Values are explicit and not in declaration order: 7 is listed before 3, and no member has 8.
  /// Casting 8 gives an unnamed value whose ToString is the number.
  /// </summary>
  public enum NetScanEventReason
  {
    /// <summary>
    /// CtrlNew is 0, so an unset reason reads as CtrlNew.
    /// </summary>
    CtrlNew = 0,
    CtrlUpdated = 1,
    CtrlLostConnection = 2,

    /// <summary>
    /// Identical IP addresses detected
    /// </summary>
    CtrlLostIPAddressCollision = 7,

    /// <summary>
    /// Lost contact with the controller
    /// </summary>
    CtrlLostLAN = 3,

    /// <summary>
    /// The virtual controller has been removed by power down of the RobotStudio PC
    /// </summary>
    CtrlLostPowerDown = 5,

    /// <summary>
    /// Restart of controller program
    /// </summary>
    CtrlLostRestart = 4,

    /// <summary>
    /// Identical Controller ID Numbers detected
    /// </summary>
    CtrlLostSystemIdCollision = 6,

    /// <summary>
    /// Controller reestablished
    /// </summary>
    CtrlReconnected = 9
  }

  /// <summary>
  /// Defines the error types of path.
  /// </summary>
  [Flags]
  public enum PathError
  {
    /// <summary>
    /// No Path errors are returned.
    /// </summary>
    None = 0,

    /// <summary>
    /// Path parameter length is too long.
    /// </summary>
    TooLong = 1,

    /// <summary>
    /// Invalid Path parameter is located.
    /// </summary>
    Invalid = 2
  }

  /// <summary>
  /// In a default instance Condition is 0, which is not a RobAutoConditionType member.
  /// </summary>
  public struct RobAutoCondition
  {
    public RobAutoConditionType Condition;
    public bool KeepIsAllowed;
    public uint ConditionID;
  }

  /// <summary>
  /// In a default instance both Condition and Configuration are 0, a value neither enum names.
  /// </summary>
  public struct RobAutoCondition2
  {
    public RobAutoConditionType Condition;
    public RobAutoConditionConfiguration Configuration;
  }

  /// <summary>
  /// No member is 0. Reset is 1 and Keep is 2.
  /// </summary>
  public enum RobAutoConditionConfiguration
  {
    IsAllowed = 1,
    KeepIsAllowed = 2,
  }

  /// <summary>
  /// Members run from 1 to 8 without gaps, and 0 has no name.
  /// </summary>
  public enum RobAutoConditionType
  {
    BlockedSignals = 1,
    DeactivatedTasks = 2,
    CallChain = 3,
    SpeedOverride = 4,
    RunMode = 5,
    StartExecute = 6,
    RapidSpy = 7,
    Eio = 8,
  }

  public struct RobAxisNodeInfo
  {
    public int SafetyId;
    public int NodeNr;
    public RobPduType Type;
  }

  /// <summary>
  /// For one set of measurements, minError &lt;= meanError &lt;= maxError holds.
  /// </summary>
  public struct RobCalibrationData
  {
    public RobTypePose calibrationFrame; ///< pose of the calibration frame
    public float maxError;               ///< maximum error at point of use for all measurements
    public float minError;               ///< minimum error at point of use for all measurements
    public float meanError;              ///< mean error at point of use
  }

  /// <summary>
  /// In a default instance Object1 and Object2 are null and MotionPlanner is 0.
  /// </summary>
  public struct RobCollisionInfo
  {
    public int MotionPlanner;
    public string Object1;
    public string Object2;
  }

  public struct RobCollisionModelInfo
  {
    public string ModelName;
    public bool Initialized;
  }

  public struct RobIOAddressedUnitData
  {
    public uint Address;
    public uint Mask;
    public uint Data;
  }



}
