/*
 * Exposes the controller's I/O system through the IRobIO interface. Part of it sends requests over
 * the RWS client to resources under /rw/iosystem (networks, devices, signals) and turns the string
 * fields of the returned items into the library's enums and values. The rest passes straight
 * through to RobApi1Connection.IO. Subscriptions register a resource path ending in ";state"
 * through _conn.Subscribe and run each event item through the same parse helpers that the direct
 * reads use. Signal writes first ask an IOWriteBlocker, built in the constructor from the same
 * connection, and post nothing when it reports that writes are blocked.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
  internal class RobIORWS : IRobIO
  {
    /// <summary>
    /// Supplies both the RWS client used for direct requests and the RobApi1Connection that many
    /// methods delegate to. It is assigned only in the constructor.
    /// </summary>
    private RobControllerConnectionRWS _conn;
    /// <summary>
    /// Checked at the start of TryWriteIOSignal and WriteIOSignal, before any write parameters are
    /// built. A blocked result ends the write without a request.
    /// </summary>
    private IOWriteBlocker _ioWriteBlocker;

    public RobIORWS(RobControllerConnectionRWS conn)
    {
      _conn = conn;
      // The blocker shares the connection passed in, so its check runs against the same controller
      // these I/O calls address.
      _ioWriteBlocker = new IOWriteBlocker(conn);
    }

    /// <summary>
    /// Returns the RWS connection, typed as its RobControllerConnection base.
    /// </summary>
    public RobControllerConnection Connection
    {
      get
      {
        return _conn;
      }
    }

    /// <summary>
    /// Passes the request unchanged to the RobApi1 I/O layer and returns that layer's task. No RWS
    /// path is built here.
    /// </summary>
    public Task<string> AddRuntimeDevice(string busName, string identification)
    {
      return _conn.RobApi1Connection.IO.AddRuntimeDevice(busName, identification);
    }

    public async Task<RobIOBusAutoConfigurationResult> AutoConfigureIOBus(string busName, RobIOBusAutoConfigurationType configType)
    {
      return await _conn.RobApi1Connection.IO.AutoConfigureIOBus(busName, configType).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns null without sending anything when the bus, device or command name is null or empty.
    /// A null value is still accepted.
    /// </summary>
    public async Task<string> DcpExecuteSetCommand(string busName, string logicalDeviceName, string command, string value)
    {
      if (String.IsNullOrEmpty(busName) || String.IsNullOrEmpty(logicalDeviceName) || String.IsNullOrEmpty(command))
        return null;

      // Both value and valueLength fall back to "0" when value is null. For example, command "X"
      // with value "12" gives "commandName=X&value=12&valueLength=2&timeout=3000".
      string param = string.Format("commandName={0}&value={1}&valueLength={2}&timeout={3}",
        command, value ?? "0", value?.Length.ToString() ?? "0", 3000);
      var response = await _conn.RwsClient.TryPostAsync("/rw/iosystem/devices/" + busName + "/" + logicalDeviceName + "/command", param).ConfigureAwait(false);
      // The result is only a success flag: an empty string when the post reported no error, and
      // null otherwise. No response content is returned.
      return response.Error == null ? String.Empty : null;
    }

    public Task<RobIOUnit[]> GetBusScanResults(string busName)
    {
      return _conn.RobApi1Connection.IO.GetBusScanResults(busName);
    }

    public async Task<string[]> GetIOBuses()
    {
      // Bus names are the network names, kept in the order the networks resource lists them.
      return (await GetIONetworks().ConfigureAwait(false)).Select(o => o.Name).ToArray();
    }

    /// <summary>
    /// Reads every network in one request and builds one RobIONetwork per item, from its "name"
    /// field and from the state decoded by ParseIONetworkState.
    /// </summary>
    private async Task<RobIONetwork[]> GetIONetworks()
    {
      var response = await _conn.RwsClient.GetAsync("/rw/iosystem/networks").ConfigureAwait(false);
      var results = new List<RobIONetwork>();
      foreach (var item in response.Items)
      {
        var props = ParseIONetworkState(item);
        results.Add(new RobIONetwork(item["name"], props));
      }
      return results.ToArray();
    }

    public async Task<RobIOBusProperties> GetIOBusProperties(string busName)
    {
      // The bus name is appended directly to the path, so it must already be a valid path segment.
      var item = await _conn.RwsClient.GetSingleAsync("/rw/iosystem/networks/" + busName).ConfigureAwait(false);
      return ParseIONetworkState(item);
    }

    /// <summary>
    /// Decodes "lstate" and "pstate" independently. Any string not listed, including null, maps to
    /// Unknown rather than throwing, so a new controller state still yields a result.
    /// </summary>
    private RobIOBusProperties ParseIONetworkState(IRwsResponseItem item)
    {
      var properties = new RobIOBusProperties();
      switch (item["lstate"])
      {
        case "started":
          properties.LogicalState = RobIOBusLogicalState.Started;
          break;
        case "stopped":
          properties.LogicalState = RobIOBusLogicalState.Stopped;
          break;
        case "unknown":
          properties.LogicalState = RobIOBusLogicalState.Unknown;
          break;
        default: //unknown
          properties.LogicalState = RobIOBusLogicalState.Unknown;
          break;
      }
      switch (item["pstate"])
      {
        case "halted":
          properties.PhysicalState = RobIOBusPhysicalState.Halted;
          break;
        case "running":
          properties.PhysicalState = RobIOBusPhysicalState.Running;
          break;
        case "error":
          properties.PhysicalState = RobIOBusPhysicalState.Error;
          break;
        case "startup":
          properties.PhysicalState = RobIOBusPhysicalState.Startup;
          break;
        case "init":
          properties.PhysicalState = RobIOBusPhysicalState.Init;
          break;
        case "unknown":
          properties.PhysicalState = RobIOBusPhysicalState.Unknown;
          break;
        default: //unknown
          properties.PhysicalState = RobIOBusPhysicalState.Unknown;
          break;
      }
      return properties;
    }

    public async Task<RobIOSignalProperties> GetIOSignalProperties(string signalName)
    {
      var item = await _conn.RwsClient.GetSingleAsync("/rw/iosystem/signals/" + signalName).ConfigureAwait(false);
      return UnpackIOSignalProperties(item);
    }

    /// <summary>
    /// The "type" field chooses how both values are parsed. DO, DI, GO and GI take the digital
    /// path, where "lvalue" and "pvalue" are unsigned 32-bit integers, so a group value such as 255
    /// is stored as DigitalValue. AI and AO take the analog path as floats. Both paths parse with
    /// the invariant culture. Any other type throws ArgumentException before the state, times or
    /// quality are read.
    /// </summary>
    private static RobIOSignalProperties UnpackIOSignalProperties(IRwsResponseItem item)
    {
      var properties = new RobIOSignalProperties();
      properties.LogicalValue = new RobIOSignalValue();
      properties.PhysicalValue = new RobIOSignalValue();
      string itemType = item["type"];
      switch (itemType)
      {
        case "DO":
        case "DI":
        case "GO":
        case "GI":
          properties.LogicalValue.IsDigital = properties.PhysicalValue.IsDigital = true;
          properties.LogicalValue.DigitalValue = UInt32.Parse(item["lvalue"], CultureInfo.InvariantCulture);
          properties.PhysicalValue.DigitalValue = UInt32.Parse(item["pvalue"], CultureInfo.InvariantCulture);
          break;
        case "AO":
        case "AI":
          properties.LogicalValue.IsDigital = properties.PhysicalValue.IsDigital = false;
          properties.LogicalValue.AnalogValue = float.Parse(item["lvalue"], CultureInfo.InvariantCulture);
          properties.PhysicalValue.AnalogValue = float.Parse(item["pvalue"], CultureInfo.InvariantCulture);
          break;
        default:
          throw new ArgumentException();
      }
      // The local variable is reused to hold the logical-state string. "simulated" is reported as
      // Blocked and "not simulated" as Unblocked.
      itemType = item["lstate"];
      switch (itemType)
      {
        case "not simulated": //not simulated
          properties.LogicalState = RobIOSignalLogicalState.Unblocked;
          break;
        case "simulated": //simulated
          properties.LogicalState = RobIOSignalLogicalState.Blocked;
          break;
        default:
          properties.LogicalState = RobIOSignalLogicalState.Unknown;
          break;
      }

      // Each timestamp combines a seconds field and a microseconds field through ParseTime.
      properties.LogicalValue.Time = ParseTime(item["ltime-sec"], item["ltime-microsec"]);
      properties.PhysicalValue.Time = ParseTime(item["ptime-sec"], item["ptime-microsec"]);

      // The item carries a single quality, which is shared by both the logical and the physical
      // value.
      properties.LogicalValue.Quality = properties.PhysicalValue.Quality = ParseSignalValueQuality(item["quality"]);
      return properties;
    }

    /// <summary>
    /// Packs the seconds into the upper 32 bits and the microseconds into the lower 32. Each part
    /// is read as base 16 when it contains an 'x' and as base 10 otherwise, and a value outside the
    /// UInt32 range throws. Example: hi "2", low "0x10" gives 16 + (2 &lt;&lt; 32) = 8589934608.
    /// </summary>
    private static UInt64 ParseTime(string hi, string low)
    {
      int hex = 10;
      int hex2 = 10;
      if (low.IndexOf('x') != -1)
        hex = 16;
      if (hi.IndexOf('x') != -1)
        hex2 = 16;
      // The seconds are widened to UInt64 before the shift. A 32-bit shift count of 32 is masked
      // to 0 in C#, so without the cast the seconds would be added unshifted.
      return Convert.ToUInt32(low, hex) + ((UInt64)Convert.ToUInt32(hi, hex2) << 32);
    }

    public async Task<RobIOUnitProperties> GetIOUnitProperties(string busName, string unitName)
    {
      var item = await _conn.RwsClient.GetSingleAsync("/rw/iosystem/devices/" + busName + "/" + unitName).ConfigureAwait(false);
      return ParseIODeviceState(item);
    }

    /// <summary>
    /// Returns null when the item is null, has no Data, or has fewer than two data entries. Callers
    /// such as GetIOUnitProperties, ParseGetIODevices and the unit-state subscription can therefore
    /// pass null on. The state strings are the controller's abbreviations ("deact", "unconnect",
    /// "unconfg"), and anything unlisted maps to Unknown.
    /// </summary>
    private RobIOUnitProperties ParseIODeviceState(IRwsResponseItem item)
    {
      if (item?.Data == null || item.Data.Count < 2)
        return null;
      var properties = new RobIOUnitProperties();
      switch (item["lstate"])
      {
        case "enabled":
          properties.LogicalState = RobIOUnitLogicalState.Enabled;
          break;
        case "disabled":
          properties.LogicalState = RobIOUnitLogicalState.Disabled;
          break;
        case "unknown":
          properties.LogicalState = RobIOUnitLogicalState.Unknown;
          break;
        default:
          properties.LogicalState = RobIOUnitLogicalState.Unknown;
          break;
      }
      switch (item["pstate"])
      {
        case "deact":
          properties.PhysicalState = RobIOUnitPhysicalState.Deactivated;
          break;
        case "running":
          properties.PhysicalState = RobIOUnitPhysicalState.Running;
          break;
        case "error":
          properties.PhysicalState = RobIOUnitPhysicalState.Error;
          break;
        case "unconnect":
          properties.PhysicalState = RobIOUnitPhysicalState.Unconnected;
          break;
        case "unconfg":
          properties.PhysicalState = RobIOUnitPhysicalState.Unconfigured;
          break;
        case "startup":
          properties.PhysicalState = RobIOUnitPhysicalState.Startup;
          break;
        case "init":
          properties.PhysicalState = RobIOUnitPhysicalState.Init;
          break;
        case "unknown":
          properties.PhysicalState = RobIOUnitPhysicalState.Unknown;
          break;
        default:
          properties.PhysicalState = RobIOUnitPhysicalState.Unknown;
          break;
      }
      return properties;
    }

    public async Task<RobIOSignalConfiguration> GetIOSignalConfiguration(string signal, RobIOConfigurationType type)
    {
      // The configuration type is sent as its integer value. The "signalbits" field is parsed with
      // the current culture, and a missing or non-numeric value throws.
      var item = await _conn.RwsClient.GetSingleAsync(string.Format("/rw/iosystem/signals/{0}/config?configtype={1}", signal, (int)type));
      return new RobIOSignalConfiguration { SignalBits = int.Parse(item["signalbits"]) };
    }

    /// <summary>
    /// Reads every device, then keeps those whose network matches busName ignoring case, so "local"
    /// matches "Local". An unknown bus gives an empty array.
    /// </summary>
    public async Task<string[]> GetIOUnits(string busName)
    {
      var response = await _conn.RwsClient.GetAsync("/rw/iosystem/devices").ConfigureAwait(false);
      var devices = ParseGetIODevices(response);
      return devices.Where(o => string.Equals(o.Network, busName, StringComparison.OrdinalIgnoreCase)).Select(o => o.Name).ToArray();
    }

    /// <summary>
    /// Returns an empty array when the response has an error or no items. Otherwise there is one
    /// device per item, in response order.
    /// </summary>
    private RobIODevice[] ParseGetIODevices(IRwsResponse response)
    {
      List<RobIODevice> returnValue = new List<RobIODevice>();
      if (response.Error == null && 0 < response.Items.Count)
      {
        foreach (var item in response.Items)
        {
          // The bus name is the first '/'-separated segment of the title, taken only when the
          // title has at least two segments. Example: "N1/D1" gives bus "N1", while a title with a
          // single segment gives "".
          var names = item.Title.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
          string busName = names.Length >= 2 ? names[0] : "";

          // The state may be null when the item carries fewer than two data entries.
          var state = ParseIODeviceState(item);
          returnValue.Add(new RobIODevice(busName, item["name"], state, item["address"]));
        }
      }
      return returnValue.ToArray();
    }


    public Task<RobIOUnitData[]> ReadInputData(string unitUrl)
    {
      // Empty segments are dropped, and the third and fourth remaining segments are taken as bus
      // and unit. Example: "/a/b/Bus1/Unit1" gives bus "Bus1" and unit "Unit1". Fewer than four
      // segments throws ArgumentException.
      var splits = unitUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (splits.Length < 4)
        throw new ArgumentException("unitUrl");
      return ReadInputData(splits[2], splits[3]);
    }

    public async Task<RobIOUnitData[]> ReadInputData(string bus, string unit)
    {
      // The request path addresses the device by both bus and unit name.
      var item = await _conn.RwsClient.GetSingleAsync("/rw/iosystem/devices/" + bus + "/" + unit).ConfigureAwait(false);
      // Input data and its mask come from the "indata" and "inmask" hex fields of the device item.
      return ParseIOUnitData(item, "indata", "inmask");
    }

    public Task<RobIOUnitData[]> ReadOutputData(string unitUrl)
    {
      var splits = unitUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (splits.Length < 4)
        throw new ArgumentException("unitUrl");
      return ReadOutputData(splits[2], splits[3]);
    }

    public async Task<RobIOUnitData[]> ReadOutputData(string bus, string unit)
    {
      var item = await _conn.RwsClient.GetSingleAsync("/rw/iosystem/devices/" + bus + "/" + unit).ConfigureAwait(false);
      // Same device request as ReadInputData; only the field names differ ("outdata" and
      // "outmask").
      return ParseIOUnitData(item, "outdata", "outmask");
    }

    /// <summary>
    /// Turns two hex strings into one RobIOUnitData per byte, pairing each data byte with the mask
    /// byte at the same position. Element 0 holds the rightmost two characters, so the least
    /// significant byte comes first.
    /// </summary>
    private RobIOUnitData[] ParseIOUnitData(IRwsResponseItem item, string dataStr, string maskStr)
    {
      var data = item[dataStr];
      var mask = item[maskStr];
      // Left-pads the shorter of data and mask with zeros so both strings have equal length.
      // Zero padding keeps every padded pair a valid hex byte.
      if (data.Length < mask.Length)
        data = new string('0', mask.Length - data.Length) + data;
      if (mask.Length < data.Length)
        mask = new string('0', data.Length - mask.Length) + mask;
      // Each two hex characters make one byte.
      int memoryUnits = data.Length / 2;
      var unitDatas = new RobIOUnitData[memoryUnits];
      for (int i = 0; i < memoryUnits; i++)
      {
        // The position counts from the end of the string. Example: data "1A2B" with mask "FF"
        // (padded to "00FF") gives element 0 = {0x2B, 0xFF} and element 1 = {0x1A, 0x00}.
        int pos = (memoryUnits - 1 - i) * 2;
        unitDatas[i].Data = Convert.ToByte(data.Substring(pos, 2), 16);
        unitDatas[i].Mask = Convert.ToByte(mask.Substring(pos, 2), 16);
      }
      return unitDatas;
    }

    public Task RecoverIOBus(string busName)
    {
      return _conn.RobApi1Connection.IO.RecoverIOBus(busName);
    }

    public Task<Dictionary<string, string>> GetReadRecordDataForDevice(string deviceId, string slotNumber, string subSlotNumber, string index, string dataLength, string cmdType)
    {
      return _conn.RobApi1Connection.IO.GetReadRecordDataForDevice(deviceId, slotNumber, subSlotNumber,
        index, dataLength, cmdType);
    }

    public Task<Dictionary<string, string>> GetReadRecordDataForDeviceImplicit(string ipAddress, string slotNumber, string subSlotNumber,
      string index, string dataLength, string vendorID, string deviceID, string cmdType)
    {
      return _conn.RobApi1Connection.IO.GetReadRecordDataForDeviceImplicit(ipAddress, slotNumber, subSlotNumber,
        index, dataLength, vendorID, deviceID, cmdType);
    }

    public Task<RobIOAlarmData[]> GetAlarmsForDevice(string busName, string deviceId)
    {
      return _conn.RobApi1Connection.IO.GetAlarmsForDevice(busName, deviceId);
    }

    public Task<bool> ClearAlarmsForDevice(string busName, string deviceId)
    {
      return _conn.RobApi1Connection.IO.ClearAlarmsForDevice(busName, deviceId);
    }

    public Task<uint> SubscribeOnAlarmStateForDevice(string busName, string deviceId, Action callback)
    {
      return _conn.RobApi1Connection.IO.SubscribeOnAlarmStateForDevice(busName, deviceId, callback);
    }

    public Task<RobIOUnitNetStatData> GetNetworkStatisticsForDevice(string busName, string ipAddress)
    {
      return _conn.RobApi1Connection.IO.GetNetworkStatisticsForDevice(busName, ipAddress);
    }

    public Task<RobIOUnitTopologyData> GetTopologyForDevice(string busName, string ipAddress)
    {
      return _conn.RobApi1Connection.IO.GetTopologyForDevice(busName, ipAddress);
    }

    public Task<bool> RequestBusScan(string busName)
    {
      return _conn.RobApi1Connection.IO.RequestBusScan(busName);
    }

    public Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props)
    {
      // Pairs the caller's filter with a second filter whose method is NoFilter, so single-filter
      // searches use the same two-filter endpoint.
      RobIOSignalSearchProperties dummySecondProps = new RobIOSignalSearchProperties() { Method = RobIOSignalSearchMethod.NoFilter };
      return SearchIOSignals(props, dummySecondProps);
    }

    public async Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props1, RobIOSignalSearchProperties props2)
    {
      // The first filter uses plain keys and the second uses keys with a "2" suffix. Both sets are
      // joined with '&' into one form body.
      var postBody = BuildSignalSearchParams(props1, false);
      var postBody2 = BuildSignalSearchParams(props2, true);

      var response = await _conn.RwsClient.PostAsync("/rw/iosystem/signals/signal-search-ex", postBody + "&" + postBody2)
          .ConfigureAwait(false);

      var results = new List<RobIOSignalObject>();
      foreach (var item in response.Items)
      {
        var result = new RobIOSignalObject();
        result.Name = item["name"];
        // An unrecognised type becomes NotDefined and then takes the digital branch below.
        result.Type = ParseSignalType(item["type"]);
        result.LogicalValue = new RobIOSignalValue();
        result.PhysicalValue = new RobIOSignalValue();

        result.LogicalState = ParseLogicalSignalState(item["lstate"]);
        result.LogicalValue.Quality = ParseSignalValueQuality(item["quality"]);
        result.PhysicalValue.Quality = result.LogicalValue.Quality;

        result.LogicalValue.Time = ParseTime(item["ltime-sec"], item["ltime-microsec"]);
        result.PhysicalValue.Time = ParseTime(item["ptime-sec"], item["ptime-microsec"]);

        // Analog values parse with the invariant culture. Digital values use UInt32.Parse without
        // a culture, so they follow the current culture.
        if (result.Type == RobIOSignalType.AI || result.Type == RobIOSignalType.AO)
        {
          result.LogicalValue.IsDigital = result.PhysicalValue.IsDigital = false;
          result.LogicalValue.AnalogValue = float.Parse(item["lvalue"], CultureInfo.InvariantCulture);
          result.PhysicalValue.AnalogValue = float.Parse(item["pvalue"], CultureInfo.InvariantCulture);
        }
        else
        {
          result.LogicalValue.IsDigital = result.PhysicalValue.IsDigital = true;
          result.LogicalValue.DigitalValue = UInt32.Parse(item["lvalue"]);
          result.PhysicalValue.DigitalValue = UInt32.Parse(item["pvalue"]);
        }
        // The title is split on '/' with empty entries kept. The unit is the middle segment only
        // when there are exactly three segments; otherwise it is "". Example: "N/U/S" gives unit
        // "U".
        var names = item.Title.Split('/');
        result.Unit = names.Length == 3 ? names[1] : "";
        result.AccessLevel = ParseAccessLevel(item["write-access-level"]);
        results.Add(result);
      }
      return results.ToArray();
    }

    /// <summary>
    /// Splits the string on '|', trims each part and ORs the matching flags together. For example,
    /// "Rapid | LocalManual" gives Rapid | LocalManual. Any unrecognised part throws
    /// ArgumentException carrying that part's text. This includes the empty part produced by an
    /// empty input or a trailing '|'.
    /// </summary>
    static RobIOAccessLevel ParseAccessLevel(string str)
    {
      IEnumerable<string> layers = str.Split('|').Select(s => s.Trim());

      RobIOAccessLevel value = RobIOAccessLevel.None;

      foreach (var layer in layers)
      {
        switch (layer)
        {
          case "None":
            value |= RobIOAccessLevel.None;
            break;
          case "Rapid":
            value |= RobIOAccessLevel.Rapid;
            break;
          case "LocalManual":
            value |= RobIOAccessLevel.LocalManual;
            break;
          case "LocalAuto":
            value |= RobIOAccessLevel.LocalAuto;
            break;
          case "RemoteManual":
            value |= RobIOAccessLevel.RemoteManual;
            break;

          case "RemoteAuto":
            value |= RobIOAccessLevel.RemoteAuto;
            break;

          default:
            throw new ArgumentException(layer);
        }
      }

      return value;
    }

    /// <summary>
    /// Unlike UnpackIOSignalProperties, an unknown type string here yields NotDefined instead of an
    /// exception.
    /// </summary>
    private static RobIOSignalType ParseSignalType(string str)
    {
      switch (str)
      {
        case "DI": return RobIOSignalType.DI;
        case "DO": return RobIOSignalType.DO;
        case "GI": return RobIOSignalType.GI;
        case "GO": return RobIOSignalType.GO;
        case "AI": return RobIOSignalType.AI;
        case "AO": return RobIOSignalType.AO;
        default: return RobIOSignalType.NotDefined;
      }
    }

    /// <summary>
    /// Uses the same mapping as UnpackIOSignalProperties: "simulated" is Blocked and "not
    /// simulated" is Unblocked. Anything else, including null, is Unknown.
    /// </summary>
    private static RobIOSignalLogicalState ParseLogicalSignalState(string str)
    {
      switch (str)
      {
        case "simulated": return RobIOSignalLogicalState.Blocked;
        case "not simulated": return RobIOSignalLogicalState.Unblocked;
      }
      return RobIOSignalLogicalState.Unknown;
    }

    /// <summary>
    /// Any string other than "good", "bad" or "unknown" is reported as Unknown.
    /// </summary>
    private static RobIOSignalValueQuality ParseSignalValueQuality(string str)
    {
      switch (str)
      {
        case "good": return RobIOSignalValueQuality.Good;
        case "bad": return RobIOSignalValueQuality.Bad;
        case "unknown": return RobIOSignalValueQuality.Unknown;
      }
      return RobIOSignalValueQuality.Unknown;
    }

    /// <summary>
    /// The invert key is always written. Every other key is added only when its flag is set in
    /// Method. Example: Method ByName|ByType with Name "s1", Type DO and second = true gives
    /// "invert2=false&amp;name2=s1&amp;type2=DO".
    /// </summary>
    private static string BuildSignalSearchParams(RobIOSignalSearchProperties props, bool second)
    {
      string param2 = second ? "2" : "";
      List<string> parameters = new List<string>();
      parameters.Add("invert" + param2 + "=" + (props.InvertedSearch ? "true" : "false"));
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByName))
        parameters.Add("name" + param2 + "=" + props.Name);
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByType))
        parameters.Add("type" + param2 + "=" + ConvertSignalTypeToString(props.Type));
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByUnit))
        parameters.Add("device" + param2 + "=" + props.Unit);
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByBus))
        parameters.Add("network" + param2 + "=" + props.Bus);
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByCategory))
        parameters.Add("category" + param2 + "=" + props.Category);
      // ByCategoryPON takes the same Category value as ByCategory but sends it under the
      // "category-pon" key.
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByCategoryPON))
        parameters.Add("category-pon" + param2 + "=" + props.Category);
      if (props.Method.HasFlag(RobIOSignalSearchMethod.ByBlockedStatus))
        parameters.Add("blocked" + param2 + "=" + (props.Blocked ? "true" : "false"));
      return String.Join("&", parameters);
    }

    /// <summary>
    /// Any type other than the six listed, NotDefined for example, throws ArgumentException. A
    /// ByType search on such a type therefore fails before anything is posted.
    /// </summary>
    private static string ConvertSignalTypeToString(RobIOSignalType type)
    {
      switch (type)
      {
        case RobIOSignalType.AI: return "AI";
        case RobIOSignalType.AO: return "AO";
        case RobIOSignalType.DI: return "DI";
        case RobIOSignalType.DO: return "DO";
        case RobIOSignalType.GI: return "GI";
        case RobIOSignalType.GO: return "GO";
      }
      throw new ArgumentException("type");
    }

    /// <summary>
    /// Only Stopped and Started can be sent. Any other state returns a faulted task instead of
    /// throwing, so the caller sees the error when it awaits, just as it would from the async
    /// SetIOUnitLogicalState.
    /// </summary>
    public Task SetIOBusLogicalState(string busName, RobIOBusLogicalState state)
    {
      string param;
      switch (state)
      {
        case RobIOBusLogicalState.Stopped:
          param = "lstate=stop";
          break;
        case RobIOBusLogicalState.Started:
          param = "lstate=start";
          break;
        default:
          return TaskUtils.Fail(new ArgumentException("state"));
      }

      // The request is posted to the network's "set-lstate" action with "lstate=stop" or
      // "lstate=start".
      return _conn.RwsClient.PostAsync("/rw/iosystem/networks/" + busName + "/set-lstate", param);
    }

    /// <summary>
    /// Blocked and Unblocked become "block" and "unblock", posted to the signal's "set" action. Any
    /// other state fails the returned task.
    /// </summary>
    public Task SetIOSignalLogicalState(string signalName, RobIOSignalLogicalState state)
    {
      string param;
      switch (state)
      {
        case RobIOSignalLogicalState.Blocked:
          param = "lstate=block";
          break;
        case RobIOSignalLogicalState.Unblocked:
          param = "lstate=unblock";
          break;
        default:
          return TaskUtils.Fail(new ArgumentException("state"));
      }

      return _conn.RwsClient.PostAsync("/rw/iosystem/signals/" + signalName + "/set", param);
    }

    /// <summary>
    /// Only Disabled and Enabled are accepted. Because the method is async, the ArgumentException
    /// for any other state arrives through the returned task.
    /// </summary>
    public async Task SetIOUnitLogicalState(string busName, string unitName, RobIOUnitLogicalState state)
    {
      string param;
      switch (state)
      {
        case RobIOUnitLogicalState.Disabled:
          param = "lstate=disable";
          break;
        case RobIOUnitLogicalState.Enabled:
          param = "lstate=enable";
          break;
        default:
          throw new ArgumentException("state");
      }
      await _conn.RwsClient.PostAsync("/rw/iosystem/devices/" + busName + "/" + unitName + "/set-lstate", param).ConfigureAwait(false);
    }

    public Task<uint> SubscribeOnIOBusState(string busName, Action<RobIOBusProperties> callback)
    {
      // Each event item is decoded the same way as a direct network read and handed to the
      // callback.
      return _conn.Subscribe("/rw/iosystem/networks/" + busName + ";state", (item) =>
      {
        var state = ParseIONetworkState(item);
        callback(state);
      });
    }

    /// <summary>
    /// Reads the signal's properties once, before subscribing, to learn whether it is digital. That
    /// answer is captured for every later event and is not checked again. If the properties read
    /// fails, for example on an unsupported type, no subscription is made.
    /// </summary>
    public async Task<uint> SubscribeOnIOSignal(string signalName, bool highPriority, Action<string, RobIOSignalValue, RobIOSignalLogicalState> callback)
    {
      var signalProperties = await GetIOSignalProperties(signalName).ConfigureAwait(false);
      bool isDigital = signalProperties.LogicalValue.IsDigital;
      return await _conn.Subscribe("/rw/iosystem/signals/" + signalName + ";state", (item) =>
      {
        var state = ParseLogicalSignalState(item["lstate"]);
        var value = new RobIOSignalValue();
        // Event values always carry time 0 and Good quality. Neither is read from the event item.
        value.Time = 0;
        value.Quality = RobIOSignalValueQuality.Good;
        if (isDigital)
        {
          value.IsDigital = true;
          // Digital event values parse with the current culture, unlike the properties read above.
          value.DigitalValue = uint.Parse(item["lvalue"]);
        }
        else
        {
          value.IsDigital = false;
          value.AnalogValue = float.Parse(item["lvalue"], CultureInfo.InvariantCulture);
        }
        callback(signalName, value, state);
      }, priority: (highPriority ? RwsEventPriority.High : RwsEventPriority.Medium)).ConfigureAwait(false);
    }

    public Task<uint> SubscribeOnIOSystemState(Action callback)
    {
      return _conn.RobApi1Connection.IO.SubscribeOnIOSystemState(callback);
    }

    public Task<uint> SubscribeOnIOUnitState(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback)
    {
      // The callback receives null whenever the event item carries fewer than two data entries
      // (see ParseIODeviceState).
      return _conn.Subscribe("/rw/iosystem/devices/" + busName + "/" + unitName + ";state", (item) =>
      {
        var state = ParseIODeviceState(item);
        callback(state);
      });
    }

    public Task<uint> SubscribeOnIOUnitStateAndBitValues(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback)
    {
      return _conn.RobApi1Connection.IO.SubscribeOnIOUnitStateAndBitValues(busName, unitName, highPriority, callback);
    }

    /// <summary>
    /// Returns null instead of failing when the request reports an error or does not return exactly
    /// one item.
    /// </summary>
    public async Task<RobIOBusProperties> TryGetIOBusProperties(string busName)
    {
      var response = await _conn.RwsClient.TryGetAsync("/rw/iosystem/networks/" + busName).ConfigureAwait(false);
      if (response.Error != null || response.Items.Count != 1)
        return null;
      var state = ParseIONetworkState(response.Items[0]);
      return state;
    }

    public Task<string> TryGetIOUnitConfigurationXml(string busName, string unitName, RobIOConfigurationType type)
    {
      return _conn.RobApi1Connection.IO.TryGetIOUnitConfigurationXml(busName, unitName, type);
    }

    /// <summary>
    /// Uses the same null-on-error or item-count rule as TryGetIOBusProperties, applied to the
    /// device resource.
    /// </summary>
    public async Task<RobIOUnitProperties> TryGetIOUnitProperties(string busName, string unitName)
    {
      var response = await _conn.RwsClient.TryGetAsync("/rw/iosystem/devices/" + busName + "/" + unitName).ConfigureAwait(false);
      if (response.Error != null || response.Items.Count != 1)
        return null;
      var state = ParseIODeviceState(response.Items[0]);
      return state;
    }

    public async Task<string[]> TryGetIOUnits(string busName)
    {
      // ParseGetIODevices returns an empty array for an error response, so a failed request gives
      // no units rather than an exception.
      var response = await _conn.RwsClient.TryGetAsync("/rw/iosystem/devices").ConfigureAwait(false);
      var devices = ParseGetIODevices(response);
      return devices.Where(o => string.Equals(o.Network, busName, StringComparison.OrdinalIgnoreCase)).Select(o => o.Name).ToArray();
    }

    public async Task<RobIOFirmwareUpgradeInfo> TryGetIOUnitStatusXml(string busName, string unitName)
    {
      // When VerifyVersion(6, 7, 0) reports an error, that error is raised through the returned
      // task and no request is made.
      var robStudioVersionError = _conn.VerifyVersion(6, 7, 0);
      if (robStudioVersionError != null)
        return await TaskUtils.Fail<RobIOFirmwareUpgradeInfo>(robStudioVersionError).ConfigureAwait(false);

      var response = await _conn.RwsClient.TryGetAsync("/rw/iosystem/devices/" + busName + "/" + unitName + "/upgradeinfo").ConfigureAwait(false);
      // A request error gives null. Otherwise the status and the module info are both parsed from
      // the same item list.
      if (response.Error != null)
        return null;
      var status = TryParseIOUnitStatus(response);
      var info = TryParseIOUnitInfo(response);
      return new RobIOFirmwareUpgradeInfo(status, info);
    }

    /// <summary>
    /// Reads the item's title as an integer. Any parse failure, including a null title, gives -1.
    /// </summary>
    internal static int TryParseModuleIndex(IRwsResponseItem item)
    {
      try
      {
        return int.Parse(item.Title);
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Without an item of type "eio-fw-upgrade-status", First throws and the whole status becomes
    /// null. The resulting RobIOFirmwareUpgradeInfo then carries a null status.
    /// </summary>
    private static RobIOFirmwareUpgradeDeviceStatus TryParseIOUnitStatus(IRwsResponse response)
    {
      try
      {
        var statusItem = response.Items.First(i => i.Type == "eio-fw-upgrade-status");
        var state = TryParseUpgradeState(statusItem);
        var status = TryParseUpgradeStatus(statusItem);
        var modules = TryGetUpgradeStatusForModules(response);
        return new RobIOFirmwareUpgradeDeviceStatus(state, status, modules);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Enum.Parse matches the "state" text against the member names case-sensitively. A missing or
    /// unmatched value gives Unknown.
    /// </summary>
    internal static RobIOFirmwareUpgradeState TryParseUpgradeState(IRwsResponseItem item)
    {
      try
      {
        return (RobIOFirmwareUpgradeState)Enum.Parse(typeof(RobIOFirmwareUpgradeState), item["state"]);
      }
      catch (Exception)
      {
        return RobIOFirmwareUpgradeState.Unknown;
      }
    }

    /// <summary>
    /// When the "status" text is missing or matches no member name, the result falls back to OK.
    /// </summary>
    internal static RobIOFirmwareUpgradeStatus TryParseUpgradeStatus(IRwsResponseItem item)
    {
      try
      {
        return (RobIOFirmwareUpgradeStatus)Enum.Parse(typeof(RobIOFirmwareUpgradeStatus), item["status"]);
      }
      catch (Exception)
      {
        return RobIOFirmwareUpgradeStatus.OK;
      }
    }

    /// <summary>
    /// Builds one module status per item of type "eio-fwmodule-upgrade-status-data", in response
    /// order. ToList runs the query inside the try, so any failure is caught here and gives an
    /// empty sequence instead of surfacing during later enumeration.
    /// </summary>
    private static IEnumerable<RobIOFirmwareUpgradeModuleStatus> TryGetUpgradeStatusForModules(IRwsResponse response)
    {
      try
      {
        return response.Items
          .Where(i => i.Type == "eio-fwmodule-upgrade-status-data")
          .Select(i => new RobIOFirmwareUpgradeModuleStatus(TryParseModuleIndex(i), TryParseUpgradeState(i), TryParseUpgradeStatus(i)))
          .ToList();
      }
      catch (Exception)
      {
        return Enumerable.Empty<RobIOFirmwareUpgradeModuleStatus>();
      }
    }

    /// <summary>
    /// Reads the same module items as TryGetUpgradeStatusForModules. A missing program name, serial
    /// number or hardware revision becomes an empty string.
    /// </summary>
    private static IEnumerable<RobIOFirmwareUpgradeModuleInfo> TryParseIOUnitInfo(IRwsResponse response)
    {
      try
      {
        return response.Items
          .Where(i => i.Type == "eio-fwmodule-upgrade-status-data")
          .Select(i => new RobIOFirmwareUpgradeModuleInfo(
            TryParseModuleIndex(i),
            TryParsePropertyValue(i, "program-name"),
            TryParsePropertyValue(i, "latest-program-name-available"),
            TryParsePropertyValue(i, "serial-no"),
            TryParsePropertyValue(i, "hw-revision")))
          .ToList();
      }
      catch (Exception)
      {
        return Enumerable.Empty<RobIOFirmwareUpgradeModuleInfo>();
      }
    }

    /// <summary>
    /// A null value, or any exception from the indexer, gives an empty string.
    /// </summary>
    internal static string TryParsePropertyValue(IRwsResponseItem item, string s)
    {
      try
      {
        return item[s] ?? string.Empty;
      }
      catch (Exception)
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Reports a blocked write or a controller error as a RobApiResult instead of an exception. An
    /// unsupported write mode still throws ArgumentException.
    /// </summary>
    public async Task<RobApiResult> TryWriteIOSignal(
      string signalName, RobIOSignalWriteMode mode,
      RobIOSignalValue value, RobIOSignalWriteArguments arguments,
      bool inputAsPhysical, bool log)
    {
      if (await _ioWriteBlocker.IsIOWriteBlocked().ConfigureAwait(false))
        return new RobApiResult(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE);

      string writeParams;
      if (!GetWriteParams(mode, value, arguments, inputAsPhysical, log, out writeParams))
        throw new ArgumentException();

      var response = await _conn.RwsClient.TryPostAsync("/rw/iosystem/signals/" + signalName + "/set-value", writeParams)
        .ConfigureAwait(false);
      // The controller's own error code and message are passed through in the result.
      if (response.Error != null)
        return new RobApiResult(response.Error.ErrorCode, response.Error.Message);
      return new RobApiResult(RobHResult.SYS_CTRL_S_OK);
    }

    public Task WriteInputData(string unitUrl, int startByte, uint signalData, uint dataMask)
    {
      // Splits the URL with the same rule as ReadInputData: the third and fourth non-empty
      // segments are bus and unit.
      var splits = unitUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (splits.Length < 4)
        throw new ArgumentException("unitUrl");
      return WriteInputData(splits[2], splits[3], startByte, signalData, dataMask);
    }

    public Task WriteInputData(string bus, string unit, int startByte, uint signalData, uint dataMask)
    {
      return _conn.RobApi1Connection.IO.WriteInputData(bus, unit, startByte, signalData, dataMask);
    }
    public Task WriteInputData(string unitUrl, RobIOUnitData[] unitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteInputData(unitUrl, unitDatas);
    }

    public Task WriteInputData(string bus, string unit, RobIOUnitData[] unitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteInputData(bus, unit, unitDatas);
    }

    public Task WriteInputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteInputData(unitUrl, addressedUnitDatas);
    }

    public Task WriteInputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteInputData(bus, unit, addressedUnitDatas);
    }

    public Task WriteOutputData(string unitUrl, RobIOUnitData[] unitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteOutputData(unitUrl, unitDatas);
    }

    public Task WriteOutputData(string bus, string unit, RobIOUnitData[] unitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteOutputData(bus, unit, unitDatas);
    }

    public Task WriteOutputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteOutputData(unitUrl, addressedUnitDatas);
    }

    public Task WriteOutputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return _conn.RobApi1Connection.IO.WriteOutputData(bus, unit, addressedUnitDatas);
    }

    /// <summary>
    /// Passes false for both inputAsPhysical and log.
    /// </summary>
    [Obsolete("Use WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log) instead")]
    public Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments)
    {
      return WriteIOSignal(signalName, mode, value, arguments, false, false);
    }

    /// <summary>
    /// The throwing counterpart of TryWriteIOSignal. A blocked write raises RobApiException with
    /// the manual-mode code, and any failure of the post is left to PostAsync.
    /// </summary>
    public async Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode,
      RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log)
    {
      if (await _ioWriteBlocker.IsIOWriteBlocked().ConfigureAwait(false))
      {
        throw new RobApiException(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE);
      }

      string writeParams;
      if (!GetWriteParams(mode, value, arguments, inputAsPhysical, log, out writeParams))
        throw new ArgumentException();

      await _conn.RwsClient.PostAsync("/rw/iosystem/signals/" + signalName + "/set-value", writeParams).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns false, leaving writeParams null, for any mode that is not listed. PulseToggle is
    /// sent as "toggle" and QueueDelay as "delay".
    /// </summary>
    private bool GetWriteParams(RobIOSignalWriteMode mode, RobIOSignalValue value,
      RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log, out string writeParams)
    {
      writeParams = null;
      string modeStr;
      switch (mode)
      {
        case RobIOSignalWriteMode.Invert:
          modeStr = "invert";
          break;
        case RobIOSignalWriteMode.Pulse:
          modeStr = "pulse";
          break;
        case RobIOSignalWriteMode.PulseToggle:
          modeStr = "toggle";
          break;
        case RobIOSignalWriteMode.QueueDelay:
          modeStr = "delay";
          break;
        case RobIOSignalWriteMode.Value:
          modeStr = "value";
          break;
        default:
          return false;
      }
      // An analog value is written with up to eight significant digits in the invariant culture,
      // so 0.1f is sent as "0.1". A digital value uses plain ToString.
      string val = value.IsDigital ? value.DigitalValue.ToString() : value.AnalogValue.ToString("G8", CultureInfo.InvariantCulture);
      // userlog is "true" only when log is set and inputAsPhysical is not. Example: digital 1,
      // Value mode, log on and all-zero arguments give
      // "lvalue=1&mode=value&InputAsPhysical=false&Delay=0&Pulses=0&ActivePulse=0&PassivePulse=0&userlog=true".
      writeParams = String.Format("lvalue={0}&mode={1}&InputAsPhysical={2}&Delay={3}&Pulses={4}&ActivePulse={5}&PassivePulse={6}&userlog={7}",
        val, modeStr, inputAsPhysical ? "true" : "false",
        arguments.Delay, arguments.PulseNo, arguments.ActivePulseLength, arguments.PassivePulseLength, log && !inputAsPhysical ? "true" : "false");
      return true;
    }

    public Task WriteOutputData(string unitUrl, int startByte, uint signalData, uint dataMask)
    {
      // Uses the same URL split as WriteInputData. Fewer than four non-empty segments throws
      // ArgumentException.
      var splits = unitUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (splits.Length < 4)
        throw new ArgumentException("unitUrl");
      return WriteOutputData(splits[2], splits[3], startByte, signalData, dataMask);
    }

    public Task WriteOutputData(string bus, string unit, int startByte, uint signalData, uint dataMask)
    {
      return _conn.RobApi1Connection.IO.WriteOutputData(bus, unit, startByte, signalData, dataMask);
    }
  }
}
