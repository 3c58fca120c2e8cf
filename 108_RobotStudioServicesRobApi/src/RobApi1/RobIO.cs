/*
 * Maps controller I/O work (buses, units, signals, device alarms, network diagnostics and raw unit
 * bytes) onto Get and Set commands and subscriptions sent through one
 * RobControllerConnectionRobApi1. Each resource is addressed by a path under /IOSYSTEM. Public
 * methods validate their arguments and build an option string such as "-S blk" or "-Mark 0 -Data 1
 * -Mask 255". They then hand SendCommand, TrySendCommand or Subscribe a delegate that turns the
 * reply text into a result object. Replies are XML, read with XDocument, or slash-, tab- or
 * semicolon-separated text, read by private helpers that polling and subscription paths share.
 * Several calls consult the controller version to fail early or to pick another property name, and
 * signal writes ask an IOWriteBlocker first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
  /// <summary>
  /// Nothing is cached between calls: each method rebuilds its URL by concatenating the caller's
  /// names under /IOSYSTEM/IOBUSES or /IOSYSTEM/IOSIGNALS.
  /// </summary>
  public class RobIO : IRobIO
  {
    /// <summary>
    /// Chooses which unit property a raw byte read or write targets; GetDirectionName maps Input to
    /// InputData and Output to OutputData.
    /// </summary>
    private enum Direction
    {
      Input,
      Output,
    }

    /// <summary>
    /// Every command and subscription goes through this connection, which also answers the version
    /// checks that choose property names or fail calls early.
    /// </summary>
    private RobControllerConnectionRobApi1 _conn;
    /// <summary>
    /// Asked before each WriteIOSignal and TryWriteIOSignal; the raw WriteInputData and
    /// WriteOutputData paths do not consult it.
    /// </summary>
    private IOWriteBlocker _ioWriteBlocker;

    /// <summary>
    /// Both fields are set once here and never reassigned, and the blocker is built on the same
    /// connection that was passed in.
    /// </summary>
    internal RobIO(RobControllerConnectionRobApi1 conn)
    {
      this._conn = conn;
      this._ioWriteBlocker = new IOWriteBlocker(conn);
    }

    /// <inheritdoc/>
    public RobControllerConnection Connection { get { return this._conn; } }

    /// <inheritdoc/>
    public Task<string> DcpExecuteSetCommand(string busName, string logicalDeviceName, string command, string value)
    {
      // Returns a null task, not a faulted one, when bus, device or command is null or empty, so a
      // caller must check for null before awaiting; value alone may be null.
      if (string.IsNullOrEmpty(busName) || string.IsNullOrEmpty(logicalDeviceName) || string.IsNullOrEmpty(command))
        return null;

      // ValueLength is the character count of value, or 0 when value is null. Command "Reset" with
      // value "ab" gives "-CommandName Reset -Value ab -ValueLength 2 -Timeout 3000".
      var prop = string.Format("-CommandName {0} -Value {1} -ValueLength {2} -Timeout {3}", command, value ?? "", value == null ? 0 : value.Length, 3000);

      // The device is addressed as a child of the bus URL, and the reply text is returned
      // unchanged through the identity delegate.
      return _conn.SendCommand("Set", "/IOSYSTEM/IOBUSES/" + busName + "/" + logicalDeviceName, "SendDeviceCommand", prop, s => s, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <inheritdoc/>
    public Task<string> AddRuntimeDevice(string busName, string identification)
    {
      // Like DcpExecuteSetCommand, returns a null task instead of a faulted one when either
      // argument is null or empty.
      if (string.IsNullOrEmpty(busName) || string.IsNullOrEmpty(identification))
        return null;

      // The identification is sent verbatim after -Id and is targeted at the bus, not at a device
      // below it.
      return _conn.SendCommand("Set", "/IOSYSTEM/IOBUSES/" + busName, "AddRuntimeDevice", "-Id " + identification, s => s, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <inheritdoc/>
    public Task<Dictionary<string, string>> GetReadRecordDataForDevice(string deviceId, string slotNumber, string subSlotNumber, string index, string dataLength, string cmdType)
    {
      // The checks throw synchronously, before any task exists, because the method is not async.
      // Each of the six strings only has to be non-empty; none is checked to be numeric before it
      // is sent.
      if (String.IsNullOrEmpty(deviceId))
        throw new ArgumentException("Invalid DeviceID", "deviceId");

      if (String.IsNullOrEmpty(slotNumber))
        throw new ArgumentException("Invalid slotNumber", "slotNumber");

      if (String.IsNullOrEmpty(subSlotNumber))
        throw new ArgumentException("Invalid subSlotNumber", "subSlotNumber");

      if (String.IsNullOrEmpty(index))
        throw new ArgumentException("Invalid index", "index");

      if (String.IsNullOrEmpty(dataLength))
        throw new ArgumentException("Invalid dataLength", "dataLength");

      if (String.IsNullOrEmpty(cmdType))
        throw new ArgumentException("cmdType value", "cmdType");

      // Slot 1, subslot 2, index 100, length 8 and cmdType 0 give "-SlotNumber 1 -SubSlotNumber 2
      // -Index 100 -DataLength 8 -CmdType 0".
      var prop = String.Format("-SlotNumber {0} -SubSlotNumber {1} -Index {2} -DataLength {3} -CmdType {4}", slotNumber, subSlotNumber, index, dataLength, cmdType);
      // The bus segment is fixed to PROFINET, so deviceId names a device under that bus only; the
      // reply goes through UnpackDeviceReadRecordData.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/PROFINET/" + deviceId, "ReadRecordDataGet", prop, s => UnpackDeviceReadRecordData(s));
    }

    /// <inheritdoc/>
    public Task<Dictionary<string, string>> GetReadRecordDataForDeviceImplicit(string ipAddress, string slotNumber, string subSlotNumber, string index, string dataLength, string vendorId, string deviceId, string cmdType)
    {
      // Same synchronous validation as the explicit variant, here over eight strings; the device
      // is identified by IP address, vendor ID and device ID rather than by a configured name.
      if (String.IsNullOrEmpty(ipAddress))
        throw new ArgumentException("Invalid ipAddress", "ipAddress");

      if (String.IsNullOrEmpty(slotNumber))
        throw new ArgumentException("Invalid slotNumber", "slotNumber");

      if (String.IsNullOrEmpty(subSlotNumber))
        throw new ArgumentException("Invalid subSlotNumber", "subSlotNumber");

      if (String.IsNullOrEmpty(index))
        throw new ArgumentException("Invalid index", "index");

      if (String.IsNullOrEmpty(dataLength))
        throw new ArgumentException("Invalid dataLength", "dataLength");

      if (String.IsNullOrEmpty(vendorId))
        throw new ArgumentException("Invalid vendorID value", "vendorId");

      if (String.IsNullOrEmpty(deviceId))
        throw new ArgumentException("Invalid deviceId value", "deviceId");

      if (String.IsNullOrEmpty(cmdType))
        throw new ArgumentException("Invalid cmdType value", "cmdType");

      // The option order differs from the parameter order: VendorID and DeviceID come before Index
      // and DataLength in the string.
      var prop = String.Format("-Ip {0} -SlotNumber {1} -SubSlotNumber {2} -VendorID {3} -DeviceID {4} -Index {5} -DataLength {6} -CmdType {7}", ipAddress, slotNumber, subSlotNumber, vendorId, deviceId, index, dataLength, cmdType);
      // Addressed to the PROFINET bus itself rather than to a device beneath it, and unpacked by
      // the same helper as the explicit read.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/PROFINET", "ReadRecordImplicitDataGet", prop, s => UnpackDeviceReadRecordData(s));
    }

    /// <inheritdoc/>
    public Task<RobIOAlarmData[]> GetAlarmsForDevice(string busName, string deviceId)
    {
      // Empty bus or device names throw ArgumentException synchronously, before any command is
      // sent.
      if (String.IsNullOrEmpty(busName))
        throw new ArgumentException("Invalid Busname", "busName");

      if (String.IsNullOrEmpty(deviceId))
        throw new ArgumentException("Invalid DeviceID", "deviceId");

      // Reading, clearing and subscribing to device alarms all use the AlarmsXML property of the
      // same device URL. They differ only in the -Cmd value: 1 here, 2 in ClearAlarmsForDevice and
      // 3 in SubscribeOnAlarmStateForDevice.
      var prop = String.Format("-Cmd 1");
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + deviceId, "AlarmsXML", prop, s => UnpackDeviceAlarmData(s));
    }

    /// <inheritdoc/>
    public Task<bool> ClearAlarmsForDevice(string busName, string deviceId)
    {
      if (String.IsNullOrEmpty(busName))
        throw new ArgumentException("Invalid Busname", "busName");

      if (String.IsNullOrEmpty(deviceId))
        throw new ArgumentException("Invalid DeviceID", "deviceId");

      var prop = String.Format("-Cmd 2");
      // Same command as the read with -Cmd 2; the boolean result comes from the root text of the
      // reply.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + deviceId, "AlarmsXML", prop, s => UnpackClearAlarmsForDeviceResult(s));
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnAlarmStateForDevice(string busName, string deviceId, Action callback)
    {
      if (String.IsNullOrEmpty(busName))
        throw new ArgumentException("Invalid Busname", "busName");

      if (String.IsNullOrEmpty(deviceId))
        throw new ArgumentException("Invalid DeviceID", "deviceId");

      // Uses the same device URL and AlarmsXML property as the read, with -Cmd 3, and passes 1000
      // in the place where the other subscriptions in this class pass their priority.
      string url = "/IOSYSTEM/IOBUSES/" + busName + "/" + deviceId;
      var filter = ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE;
      var containData = RobContainData.Data;
      // The event data is dropped and the callback takes no arguments, so a subscriber learns the
      // new alarm list by calling GetAlarmsForDevice.
      return _conn.Subscribe(url, 0, 1000, "AlarmsXML", "-Cmd 3", filter, containData, data => { callback(); });
    }

    /// <summary>
    /// Parses the whole reply and compares the root element's text, read as a decimal int, with 0.
    /// A root whose text is 0 gives true, any other number gives false, and non-numeric text throws
    /// FormatException.
    /// </summary>
    private bool UnpackClearAlarmsForDeviceResult(string s)
    {
      var value = XDocument.Parse(s);
      return Int32.Parse(value.Root.Value) == 0;
    }

    /// <summary>
    /// Builds one RobIOAlarmData per Alarm element found at any depth. The root's
    /// NrOfRetrievedAlarms child is parsed once per alarm and copied into every entry, so all
    /// entries carry the same total rather than a position.
    /// </summary>
    private RobIOAlarmData[] UnpackDeviceAlarmData(string s)
    {
      var alarmDatas = new List<RobIOAlarmData>();
      XDocument xDoc = XDocument.Parse(s);
      IEnumerable<XElement> alarmElements = xDoc.Descendants("Alarm");
      XElement val = xDoc.Root.Elements("NrOfRetrievedAlarms").FirstOrDefault();
      foreach (var alarmElement in alarmElements)
      {
        var alarmData = new RobIOAlarmData();
        var alarmType = alarmElement.Elements("AlarmType").FirstOrDefault();
        var moduleId = alarmElement.Elements("ModuleId").FirstOrDefault();
        var subModuleId = alarmElement.Elements("SubModuleId").FirstOrDefault();
        var slotNumber = alarmElement.Elements("SlotNumber").FirstOrDefault();
        var subSlotNumber = alarmElement.Elements("SubSlotNumber").FirstOrDefault();
        var alarmSpecifier = alarmElement.Elements("AlarmSpecifier").FirstOrDefault();
        var userStructureIdentifier = alarmElement.Elements("USI").FirstOrDefault();
        var maintenanceStatus = alarmElement.Elements("MaintenanceStatus").FirstOrDefault();
        var channelNumber = alarmElement.Elements("ChannelNumber").FirstOrDefault();
        var channelProperties = alarmElement.Elements("ChannelProperties").FirstOrDefault();
        var channelErrorType = alarmElement.Elements("ChannelErrorType").FirstOrDefault();
        var extChannelErrorType = alarmElement.Elements("ExtChannelErrorType").FirstOrDefault();
        var extChannelAddValue = alarmElement.Elements("ExtChannelAddValue").FirstOrDefault();
        var qualifiedChannelQualifier = alarmElement.Elements("QualifiedChannelQualifier").FirstOrDefault();
        var lengthOfAlarmPayload = alarmElement.Elements("LengthOfAlarmPayload").FirstOrDefault();
        var timeSeconds = alarmElement.Elements("TimeSeconds").FirstOrDefault();
        var timeMicroseconds = alarmElement.Elements("TimeMicroseconds").FirstOrDefault();
        var manufacturerData = alarmElement.Elements("ManufacturerData").FirstOrDefault();
        alarmData.NumberOfAlarms = Int32.Parse(val.Value);
        // Alarms without an AlarmType or ModuleId child are skipped. For the others, the remaining
        // children are read without further checks.
        if (alarmType != null && moduleId != null)
        {
          alarmData.AlarmType = UInt32.Parse(alarmType.Value);
          alarmData.ModuleId = UInt32.Parse(moduleId.Value);
          alarmData.SubModuleId = UInt32.Parse(subModuleId.Value);
          alarmData.SlotNumber = UInt32.Parse(slotNumber.Value);
          alarmData.SubSlotNumber = UInt32.Parse(subSlotNumber.Value);
          // Specifier, USI, maintenance status, channel number, channel properties, extended add
          // value and qualifier are parsed as hexadecimal, so "1A" gives 26. The IDs, slots, error
          // types, payload length and times are parsed as decimal.
          alarmData.AlarmSpecifier = Convert.ToUInt32(alarmSpecifier.Value, 16);
          alarmData.UserStructureIdentifier = Convert.ToUInt32(userStructureIdentifier.Value, 16);
          alarmData.MaintenanceStatus = Convert.ToUInt32(maintenanceStatus.Value, 16);
          alarmData.ChannelNumber = Convert.ToUInt32(channelNumber.Value, 16);
          alarmData.ChannelProperties = Convert.ToUInt32(channelProperties.Value, 16);
          alarmData.ChannelErrorType = UInt32.Parse(channelErrorType.Value);
          alarmData.ExtChannelErrorType = UInt32.Parse(extChannelErrorType.Value);
          alarmData.ExtChannelAddValue = Convert.ToUInt32(extChannelAddValue.Value, 16);
          alarmData.QualifiedChannelQualifier = Convert.ToUInt32(qualifiedChannelQualifier.Value, 16);
          // Upper-cased with the invariant culture, so the stored text is in upper case whatever
          // the current culture is.
          alarmData.ManufacturerData = manufacturerData.Value.ToUpperInvariant();
          alarmData.LengthOfAlarmPayload = UInt32.Parse(lengthOfAlarmPayload.Value);
          alarmData.TimeSeconds = Int64.Parse(timeSeconds.Value);
          alarmData.TimeMicroseconds = Int64.Parse(timeMicroseconds.Value);
          alarmDatas.Add(alarmData);
        }
      }

      return alarmDatas.ToArray();
    }

    /// <summary>
    /// Returns one of three shapes: one entry per element below the root for an XML reply, a single
    /// ReadRecordString entry with the raw text otherwise, or an empty dictionary when XML parsing
    /// fails.
    /// </summary>
    private Dictionary<string, string> UnpackDeviceReadRecordData(string s)
    {
      var records = new Dictionary<string, string>();
      // The XML test is a case-insensitive substring search, so any reply whose text includes a
      // declaration such as <?xml version="1.0"?> is sent to the parser.
      if (s.ToLowerInvariant().Contains("xml version"))
      {
        // string s is formatted as proper XML
        try
        {
          XDocument xDoc = XDocument.Parse(s);
          // Descendants walks every depth, so a nested element adds its own entry, and its
          // parent's Value is the concatenated text of all its children.
          var valueElements = xDoc.Root.Descendants();
          foreach (var valueElement in valueElements)
          {
            // Dictionary.Add throws on a repeated element name. The empty catch then keeps the
            // entries added before the repeat and drops the ones after it.
            records.Add(valueElement.Name.ToString(), valueElement.Value);
          }
        }
        catch (Exception)
        {
        }
      }
      else
      {
        // Non-XML replies are kept whole under this one fixed key, with no splitting.
        records.Add("ReadRecordString", s);
      }
      return records;
    }

    /// <inheritdoc/>
    public Task<RobIOUnitNetStatData> GetNetworkStatisticsForDevice(string busName, string ipAddress)
    {
      // Both names must be non-empty; the checks throw synchronously, before any task exists.
      if (String.IsNullOrEmpty(busName))
        throw new ArgumentException("Invalid Busname", "busName");

      if (String.IsNullOrEmpty(ipAddress))
        throw new ArgumentException("Invalid IP Address", "ipAddress");

      var prop = String.Format("-Ip " + ipAddress);
      // The IP address selects which device on the bus the controller reports on; the reply is XML
      // read by UnpackGetNetworkStatistics.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName, "NetStatGet", prop, s => UnpackGetNetworkStatistics(s));
    }

    /// <summary>
    /// Fills the result only when the root has IpAddress, IsSnmpDevice and NumInterfaces children.
    /// Otherwise the freshly constructed object is returned with its default values and no
    /// interfaces.
    /// </summary>
    private RobIOUnitNetStatData UnpackGetNetworkStatistics(string s)
    {
      var netStatData = new RobIOUnitNetStatData();
      XDocument xDoc = XDocument.Parse(s);
      IEnumerable<XElement> statsElements = xDoc.Descendants("InterfaceStats");
      var ipAddressElements = xDoc.Root.Elements("IpAddress").FirstOrDefault();
      var isSnmp = xDoc.Root.Elements("IsSnmpDevice").FirstOrDefault();
      var nofInterfaces = xDoc.Root.Elements("NumInterfaces").FirstOrDefault();

      if (ipAddressElements != null && isSnmp != null && nofInterfaces != null)
      {
        netStatData.IpAddress = ipAddressElements.Value.ToString();
        netStatData.IsSnmpDevice = Int32.Parse(isSnmp.Value);
        netStatData.NumberOfInterfaces = Int32.Parse(nofInterfaces.Value);
        // InterfaceStats elements are found at any depth. Each one is added only if all eight
        // counters are present; one with a missing counter is skipped, so InterfaceData can hold
        // fewer entries than NumberOfInterfaces states.
        foreach (var statsElement in statsElements)
        {
          var descriptionElement = statsElement.Elements("Description").FirstOrDefault();
          var ifspeed = statsElement.Elements("IfSpeed").FirstOrDefault();
          var ifoutoct = statsElement.Elements("IfOutOctets").FirstOrDefault();
          var ifouterr = statsElement.Elements("IfOutErrors").FirstOrDefault();
          var ifoutdisc = statsElement.Elements("IfOutDiscards").FirstOrDefault();
          // XML names are case-sensitive, so this lookup matches only an element spelled
          // ifInOctets with a lower-case i, unlike the other counters.
          var ifinoct = statsElement.Elements("ifInOctets").FirstOrDefault();
          var ifinerr = statsElement.Elements("IfInErrors").FirstOrDefault();
          var ifindisc = statsElement.Elements("IfInDiscards").FirstOrDefault();


          if (descriptionElement != null && ifspeed != null && ifoutoct != null && ifouterr != null && ifoutdisc != null && ifinoct != null && ifinerr != null && ifindisc != null)
          {
            var netwS = new RobIOInterfaceNetStatData();
            netwS.Description = descriptionElement.Value.ToString();
            // Counters are parsed as UInt64, so negative or non-numeric text throws instead of
            // skipping the interface.
            netwS.IfSpeed = UInt64.Parse(ifspeed.Value);
            netwS.IfOutOctets = UInt64.Parse(ifoutoct.Value);
            netwS.IfOutErrors = UInt64.Parse(ifouterr.Value);
            netwS.IfOutDiscards = UInt64.Parse(ifoutdisc.Value);
            netwS.IfInOctets = UInt64.Parse(ifinoct.Value);
            netwS.IfInErrors = UInt64.Parse(ifinerr.Value);
            netwS.IfInDiscards = UInt64.Parse(ifindisc.Value);
            netStatData.InterfaceData.Add(netwS);
          }
        }
      }

      return netStatData;
    }

    /// <inheritdoc/>
    public Task<RobIOUnitTopologyData> GetTopologyForDevice(string busName, string ipAddress)
    {
      if (String.IsNullOrEmpty(busName))
        throw new ArgumentException("Invalid Busname", "busName");

      if (String.IsNullOrEmpty(ipAddress))
        throw new ArgumentException("Invalid IP Address", "ipAddress");

      var prop = String.Format("-Ip " + ipAddress);
      // Same addressing as the statistics call, with DeviceTopologyDataGet as the property; the
      // reply goes through UnpackTopologyData.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName, "DeviceTopologyDataGet", prop, s => UnpackTopologyData(s));
    }

    /// <summary>
    /// Returns a default object unless the root carries IpAddress, NumLocalPorts, NumRemotePorts
    /// and ChassisId children. Ports are then collected from LocalPort and RemotePort elements at
    /// any depth into two separate lists.
    /// </summary>
    private RobIOUnitTopologyData UnpackTopologyData(string s)
    {
      var topologyData = new RobIOUnitTopologyData();
      XDocument xDoc = XDocument.Parse(s);
      IEnumerable<XElement> localPortElements = xDoc.Descendants("LocalPort");
      IEnumerable<XElement> remotePortElements = xDoc.Descendants("RemotePort");
      var ipAddressElements = xDoc.Root.Elements("IpAddress").FirstOrDefault();
      var nofLocalPorts = xDoc.Root.Elements("NumLocalPorts").FirstOrDefault();
      var isSnmp = xDoc.Root.Elements("IsSnmpDevice").FirstOrDefault();
      var nofRemotePorts = xDoc.Root.Elements("NumRemotePorts").FirstOrDefault();
      var chassId = xDoc.Root.Elements("ChassisId").FirstOrDefault();

      if (localPortElements != null && remotePortElements != null && ipAddressElements != null && nofLocalPorts != null && nofRemotePorts != null && chassId != null)
      {
        topologyData.IpAddress = ipAddressElements.Value.ToString();
        topologyData.IsSnmpDevice = Int32.Parse(isSnmp.Value);
        topologyData.NumLocalPorts = Int32.Parse(nofLocalPorts.Value);
        topologyData.NumRemotePorts = Int32.Parse(nofRemotePorts.Value);
        topologyData.ChassisId = chassId.Value.ToString();
        // Local ports fill number, name, description, ID and MAU type. The remote ports below fill
        // only number, name and ID, leaving the other RobIOPortTopologyData members at their
        // defaults.
        foreach (var localportElement in localPortElements)
        {
          var localPortNr = localportElement.Elements("LocalPortNr").FirstOrDefault();
          var localPortName = localportElement.Elements("LocalPortName").FirstOrDefault();
          var localPortDesc = localportElement.Elements("LocalPortDesc").FirstOrDefault();
          var localPortId = localportElement.Elements("LocalPortId").FirstOrDefault();
          var mauType = localportElement.Elements("MAUType").FirstOrDefault();

          var lPtD = new RobIOPortTopologyData();
          lPtD.PortName = localPortName.Value;
          lPtD.PortNumber = Int32.Parse(localPortNr.Value);
          lPtD.MauType = UInt32.Parse(mauType.Value);
          lPtD.PortDescription = localPortDesc.Value;
          lPtD.PortID = localPortId.Value;
          topologyData.LocalPortData.Add(lPtD);
        }

        foreach (var remotePortElement in remotePortElements)
        {
          var remotePortNr = remotePortElement.Elements("RemotePortNr").FirstOrDefault();
          var remotePortName = remotePortElement.Elements("RemotePortName").FirstOrDefault();
          var remotePortId = remotePortElement.Elements("RemotePortId").FirstOrDefault();

          var rPtD = new RobIOPortTopologyData();
          rPtD.PortName = remotePortName.Value;
          rPtD.PortNumber = Int32.Parse(remotePortNr.Value);
          rPtD.PortID = remotePortId.Value;
          topologyData.RemotePortData.Add(rPtD);
        }
      }

      return topologyData;
    }

    /// <inheritdoc/>
    public Task<bool> RequestBusScan(string busName)
    {
      // Returns a null task rather than a faulted one for an empty bus name.
      if (String.IsNullOrEmpty(busName))
        return null;

      // BusScan is sent with no options, and the reply is reduced to a success flag. The devices
      // found are read separately with GetBusScanResults.
      return _conn.SendCommand("Set", "/IOSYSTEM/IOBUSES/" + busName, "BusScan", "", UnpackBusScanRequestResult, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <summary>
    /// Returns true only when the root's Status child parses to 0. Malformed XML, a missing Status
    /// or non-numeric text all yield false instead of throwing.
    /// </summary>
    private bool UnpackBusScanRequestResult(string s)
    {
      bool success = false;
      try
      {
        var value = XDocument.Parse(s);
        success = Int32.Parse(value.Root.Element("Status").Value) == 0;
      }
      catch (Exception)
      {

      }
      return success;
    }

    /// <inheritdoc/>
    public Task<RobIOUnit[]> GetBusScanResults(string busName)
    {
      if (String.IsNullOrEmpty(busName))
        return null;

      // Requests ConfigXML with -ConfType 3 on the bus and turns each Device element of the reply
      // into a RobIOUnit.
      return _conn.SendCommand<RobIOUnit[]>("Get", "/IOSYSTEM/IOBUSES/" + busName, "ConfigXML", "-ConfType 3", UnpackIOUnit, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <summary>
    /// Returns null, not an empty array, when no unit was collected, whether the reply had no
    /// Device elements or failed to parse before the first one.
    /// </summary>
    private RobIOUnit[] UnpackIOUnit(string s)
    {
      List<RobIOUnit> units = new List<RobIOUnit>();
      try
      {
        XDocument xDoc = XDocument.Parse(s);

        IEnumerable<XElement> devices = xDoc.Descendants("Device");
        foreach (XElement device in devices)
        {
          RobIOUnit unit = new RobIOUnit();
          // A device without a Name attribute throws here. The catch below ends the loop and keeps
          // only the units collected before it.
          unit.Name = device.Attribute("Name").Value;

          // Each field comes from the first Parameter child that has the matching attribute, so
          // one Parameter may supply several fields, and missing ones stay at their defaults.
          // VendorID and DeviceID are parsed as decimal, and non-numeric text ends the loop the
          // same way a missing Name does.
          var param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("MACAddress") != null);
          if (param != null)
            unit.MACAddress = param.Attribute("MACAddress").Value;

          param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("VendorID") != null);
          if (param != null)
            unit.VendorID = int.Parse(param.Attribute("VendorID").Value);

          param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("DeviceID") != null);
          if (param != null)
            unit.DeviceID = int.Parse(param.Attribute("DeviceID").Value);

          param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("IPAddress") != null);
          if (param != null)
            unit.IPAddress = param.Attribute("IPAddress").Value;

          param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("SubnetMask") != null);
          if (param != null)
            unit.SubnetMask = param.Attribute("SubnetMask").Value;


          param = device.Elements("Parameter").FirstOrDefault(a => a.Attribute("GatewayAddress") != null);
          if (param != null)
            unit.GatewayAddress = param.Attribute("GatewayAddress").Value;

          units.Add(unit);
        }
      }
      catch (Exception)
      {
      }

      if (units?.Count > 0)
        return units.ToArray();
      else
        return null;
    }

    /// <inheritdoc/>
    public async Task<string[]> GetIOBuses()
    {
      // Returns only the child names, in the order GetChildren yields them.
      var objs = await _conn.ControllerRobApi1.GetChildren("/IOSYSTEM/IOBUSES").ConfigureAwait(false);
      return objs.Select(b => b.Name).ToArray();
    }

    /// <inheritdoc/>
    public async Task<string[]> GetIOUnits(string busName)
    {
      // The bus name is appended to the path as given; unit names are returned in the order
      // GetChildren yields them.
      var objs = await _conn.ControllerRobApi1.GetChildren("/IOSYSTEM/IOBUSES/" + busName).ConfigureAwait(false);
      return objs.Select(u => u.Name).ToArray();
    }

    /// <inheritdoc/>
    public Task<string[]> TryGetIOUnits(string busName)
    {
      // Unlike GetIOUnits this uses TryGetChildren and a continuation. Reading t.Result rethrows a
      // fault of that task wrapped in AggregateException, which then faults the returned task.
      return _conn.ControllerRobApi1.TryGetChildren("/IOSYSTEM/IOBUSES/" + busName).ContinueWith(t => t.Result.Select(obj => obj.Name).ToArray());
    }

    /// <inheritdoc/>
    public Task<RobIOBusProperties> GetIOBusProperties(string busName)
    {
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName, "Prop", "", UnpackIOBusProperties);
    }

    /// <inheritdoc/>
    public Task<RobIOBusProperties> TryGetIOBusProperties(string busName)
    {
      // Shares UnpackIOBusProperties with GetIOBusProperties and differs only in handing
      // SendCommand an array holding SYS_CTRL_E_UNRESOLVED_URL.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName, "Prop", "", s => (UnpackIOBusProperties(s)), new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <summary>
    /// Reads the Value property as "logical/physical" letters. "u/r" gives Started and Running,
    /// while "b" alone has no physical part and gives Stopped and Unknown. Without a Value key both
    /// states keep the defaults of a new RobIOBusProperties.
    /// </summary>
    private RobIOBusProperties UnpackIOBusProperties(string s)
    {
      var bp = new RobIOBusProperties();
      var dict = Unpack.UnpackProperties(s);
      if (!dict.ContainsKey("Value"))
        return bp;

      string[] parameters = dict["Value"].Split('/');

      switch (parameters[0])
      {
        case "u": bp.LogicalState = RobIOBusLogicalState.Started; break;
        case "b": bp.LogicalState = RobIOBusLogicalState.Stopped; break;
        default: bp.LogicalState = RobIOBusLogicalState.Unknown; break;
      }

      switch (parameters.Length > 1 ? parameters[1] : "")
      {
        case "h": bp.PhysicalState = RobIOBusPhysicalState.Halted; break;
        case "r": bp.PhysicalState = RobIOBusPhysicalState.Running; break;
        case "e": bp.PhysicalState = RobIOBusPhysicalState.Error; break;
        case "s": bp.PhysicalState = RobIOBusPhysicalState.Startup; break;
        case "i": bp.PhysicalState = RobIOBusPhysicalState.Init; break;
        default: bp.PhysicalState = RobIOBusPhysicalState.Unknown; break;
      }

      return bp;
    }

    /// <inheritdoc/>
    public Task SetIOBusLogicalState(string busName, RobIOBusLogicalState state)
    {
      // Only Stopped and Started map to options, "-S blk" and "-S unblk". Any other state returns
      // a faulted task, and nothing is sent.
      string prop;
      switch (state)
      {
        case RobIOBusLogicalState.Stopped:
          prop = "-S blk";
          break;
        case RobIOBusLogicalState.Started:
          prop = "-S unblk";
          break;
        default:
          return TaskUtils.Fail(new ArgumentException("state"));
      }

      return _conn.SendCommand("Set", "/IOSYSTEM/IOBUSES/" + busName, "State", prop);
    }

    /// <inheritdoc/>
    public Task<RobIOUnitProperties> GetIOUnitProperties(string busName, string unitName)
    {
      // The Try variant below differs only in the array with SYS_CTRL_E_UNRESOLVED_URL that it
      // hands to SendCommand.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + unitName, "Prop", "", UnpackUnitProperties);
    }

    /// <inheritdoc/>
    public Task<RobIOUnitProperties> TryGetIOUnitProperties(string busName, string unitName)
    {
      return _conn.SendCommand("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + unitName, "Prop", "", s => (UnpackUnitProperties(s)), new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <summary>
    /// Uses the same "logical/physical" layout as buses but with the unit enums: "b/d" gives
    /// Disabled and Deactivated. The letter u means Enabled in the first field and Unconnected in
    /// the second. Value must contain a slash, because parameters[1] is read without a length
    /// check.
    /// </summary>
    private RobIOUnitProperties UnpackUnitProperties(string s)
    {
      var up = new RobIOUnitProperties();

      var dict = Unpack.UnpackProperties(s);
      if (!dict.ContainsKey("Value"))
        return up;

      string[] parameters = dict["Value"].Split('/');

      switch (parameters[0])
      {
        case "u": up.LogicalState = RobIOUnitLogicalState.Enabled; break;
        case "b": up.LogicalState = RobIOUnitLogicalState.Disabled; break;
        default: up.LogicalState = RobIOUnitLogicalState.Unknown; break;
      }

      switch (parameters[1])
      {
        case "d": up.PhysicalState = RobIOUnitPhysicalState.Deactivated; break;
        case "r": up.PhysicalState = RobIOUnitPhysicalState.Running; break;
        case "e": up.PhysicalState = RobIOUnitPhysicalState.Error; break;
        case "u": up.PhysicalState = RobIOUnitPhysicalState.Unconnected; break;
        case "f": up.PhysicalState = RobIOUnitPhysicalState.Unconfigured; break;
        case "s": up.PhysicalState = RobIOUnitPhysicalState.Startup; break;
        case "i": up.PhysicalState = RobIOUnitPhysicalState.Init; break;
        default: up.PhysicalState = RobIOUnitPhysicalState.Unknown; break;
      }

      return up;
    }

    /// <summary>
    /// Fails the task with the exception from VerifyVersionIsBelow(6, 3, 0) whenever that returns
    /// one. Otherwise it returns the raw text of the Config property.
    /// </summary>
    internal Task<string> TryGetIOUnitConfiguration(string busName, string unitName, RobIOConfigurationType type)
    {
      {
        var ex = _conn.VerifyVersionIsBelow(6, 3, 0);
        if (ex != null)
          return TaskUtils.Fail<string>(ex);
      }

      // The enum is sent as its integer value, so a type whose value is 3 gives "-ConfType 3".
      return _conn.SendCommand<string>("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + unitName, "Config", "-ConfType " + ((int)type).ToString(), s => s, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
    }

    /// <inheritdoc/>
    public Task<string> TryGetIOUnitConfigurationXml(string busName, string unitName, RobIOConfigurationType type)
    {
      {
        // Gated by VerifyVersion(6, 2, 0) and reads ConfigXML instead of Config. It also passes
        // SYS_CTRL_E_FAIL to SendCommand alongside SYS_CTRL_E_UNRESOLVED_URL.
        var ex = _conn.VerifyVersion(6, 2, 0);
        if (ex != null)
          return TaskUtils.Fail<string>(ex);
      }

      return _conn.SendCommand<string>("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + unitName, "ConfigXML", "-ConfType " + ((int)type).ToString(), s => s, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL, RobHResult.SYS_CTRL_E_FAIL });
    }

    /// <inheritdoc/>
    public async Task<RobIOSignalConfiguration> GetIOSignalConfiguration(string signal, RobIOConfigurationType type)
    {
      var propCommand = "Config";
      // Picks ConfigXML when CheckVersion(6, 3, 0) holds and Config otherwise, the same split as
      // the two unit configuration methods above.
      if (_conn.CheckVersion(6, 3, 0))
        propCommand = "ConfigXML";
      var xmlString = await _conn.SendCommand<string>("Get", "/IOSYSTEM/IOSIGNALS/" + signal, propCommand, "-ConfType " + ((int)type).ToString(), s => s, new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL }).ConfigureAwait(false);

      // A null or empty reply yields a null configuration rather than an object with default
      // values.
      if (String.IsNullOrEmpty(xmlString))
        return null;

      var signalConfig = new RobIOSignalConfiguration();

      // A reply without an XML declaration is wrapped in a DummyRoot element, so a fragment with
      // several top-level elements still parses. SignalBits is then looked up directly below
      // whichever root results.
      if (!xmlString.StartsWith("<?xml"))
        xmlString = "<DummyRoot>" + xmlString + "</DummyRoot>";
      var doc = XDocument.Parse(xmlString);
      var signalBitsElem = doc.Root.Element("SignalBits");
      // SignalBits keeps its default value when the element is absent; present text must be a
      // decimal int.
      if (signalBitsElem != null)
        signalConfig.SignalBits = int.Parse(signalBitsElem.Value);
      return signalConfig;
    }

    /// <inheritdoc/>
    public Task<RobIOFirmwareUpgradeInfo> TryGetIOUnitStatusXml(string busName, string unitName)
    {
      {
        // The call fails early unless VerifyVersion(6, 7, 0) returns null. The StatusXML reply is
        // then turned into firmware upgrade info.
        var ex = _conn.VerifyVersion(6, 7, 0);
        if (ex != null)
          return TaskUtils.Fail<RobIOFirmwareUpgradeInfo>(ex);
      }

      return _conn.SendCommand<RobIOFirmwareUpgradeInfo>("Get", "/IOSYSTEM/IOBUSES/" + busName + "/" + unitName, "StatusXML", "", s => UnpackFirmwareUpgradeInfo(s), new RobHResult[] { RobHResult.SYS_CTRL_E_UNRESOLVED_URL, RobHResult.SYS_CTRL_E_FAIL });
    }

    /// <summary>
    /// Parses s twice, once for each part. The FirmwareUpgrade element under the root gives the
    /// device status with its per-module states, and Module elements directly under the root give
    /// the module details. A failure in one part degrades only that part.
    /// </summary>
    private RobIOFirmwareUpgradeInfo UnpackFirmwareUpgradeInfo(string s)
    {
      // Returns null when s is not XML. A missing FirmwareUpgrade element is passed on as null,
      // and the helpers catch the resulting exceptions, giving state Unknown, status OK and no
      // module statuses.
      RobIOFirmwareUpgradeDeviceStatus GetFirmwareUpgradeStatus(string statusXml)
      {
        try
        {
          var doc = XDocument.Parse(statusXml);
          var upgradeElement = doc.Root.Element("FirmwareUpgrade");
          return new RobIOFirmwareUpgradeDeviceStatus(
            GetState(upgradeElement),
            GetStatus(upgradeElement),
            GetModulesStatus(upgradeElement));
        }
        catch (Exception)
        {
          return null;
        }
      }

      IEnumerable<RobIOFirmwareUpgradeModuleInfo> GetModuleInfos(string statusXml)
      {
        try
        {
          var doc = XDocument.Parse(statusXml);
          // ToList runs the Select inside the try, so an exception from a constructor or helper is
          // caught here and gives an empty list, instead of surfacing later when the caller
          // enumerates.
          return doc.Root.Elements("Module").Select(e =>
            new RobIOFirmwareUpgradeModuleInfo(
              GetModuleInfoId(e),
              GetModuleProgramName(e),
              GetModuleLatestProgramName(e),
              GetModuleSerialNumber(e),
              GetModuleHardwareRevision(e)
            )).ToList();
        }
        catch (Exception)
        {
          return Enumerable.Empty<RobIOFirmwareUpgradeModuleInfo>();
        }
      }

      IEnumerable<RobIOFirmwareUpgradeModuleStatus> GetModulesStatus(XElement element)
      {
        try
        {
          // Uses the same eager ToList as GetModuleInfos. A null element, as when FirmwareUpgrade
          // is missing, throws inside the try and gives an empty list.
          return element.Elements("Module").Select(e =>
            new RobIOFirmwareUpgradeModuleStatus(
              GetModuleId(e),
              GetState(e),
              GetStatus(e)
            )
          ).ToList();
        }
        catch (Exception)
        {
          return Enumerable.Empty<RobIOFirmwareUpgradeModuleStatus>();
        }
      }

      return new RobIOFirmwareUpgradeInfo(
        GetFirmwareUpgradeStatus(s),
        GetModuleInfos(s)
      );
    }

    /// <summary>
    /// Reads the State child's text as a RobIOFirmwareUpgradeState member name with case-sensitive
    /// Enum.Parse. Numeric text is accepted too and converted even if no member has that value. A
    /// missing child, a null element or an unknown name gives Unknown.
    /// </summary>
    internal static RobIOFirmwareUpgradeState GetState(XElement element)
    {
      try
      {
        return (RobIOFirmwareUpgradeState)Enum.Parse(typeof(RobIOFirmwareUpgradeState), element.Element("State").Value);
      }
      catch (Exception)
      {
        return RobIOFirmwareUpgradeState.Unknown;
      }
    }

    /// <summary>
    /// Parses the same way for the Status child, but any failure falls back to OK, so a missing or
    /// unrecognised status reads as OK.
    /// </summary>
    internal static RobIOFirmwareUpgradeStatus GetStatus(XElement element)
    {
      try
      {
        return (RobIOFirmwareUpgradeStatus)Enum.Parse(typeof(RobIOFirmwareUpgradeStatus), element.Element("Status").Value);
      }
      catch (Exception)
      {
        return RobIOFirmwareUpgradeStatus.OK;
      }
    }

    /// <summary>
    /// Reads the Id attribute as a decimal int; -1 stands for a missing or unparsable attribute.
    /// </summary>
    internal static int GetModuleId(XElement element)
    {
      try
      {
        return Int32.Parse(element.Attribute("Id").Value);
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Same logic as GetModuleId, used when building the module info list rather than the status
    /// list.
    /// </summary>
    internal static int GetModuleInfoId(XElement element)
    {
      try
      {
        return Int32.Parse(element.Attribute("Id").Value);
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Returns the ProgramName child's text, or an empty string when the child is absent; the catch
    /// also turns a null element into an empty string.
    /// </summary>
    internal static string GetModuleProgramName(XElement element)
    {
      try
      {
        return element.Element("ProgramName")?.Value ?? "";
      }
      catch (Exception)
      {
        return "";
      }
    }

    /// <summary>
    /// Follows the ProgramName pattern for LatestProgramNameAvailable. SerialNumber and
    /// HardwareRevision below work the same way.
    /// </summary>
    internal static string GetModuleLatestProgramName(XElement element)
    {
      try
      {
        return element.Element("LatestProgramNameAvailable")?.Value ?? "";
      }
      catch (Exception)
      {
        return "";
      }
    }

    internal static string GetModuleSerialNumber(XElement element)
    {
      try
      {
        return element.Element("SerialNumber")?.Value ?? "";
      }
      catch (Exception)
      {
        return "";
      }
    }

    internal static string GetModuleHardwareRevision(XElement element)
    {
      try
      {
        return element.Element("HardwareRevision")?.Value ?? "";
      }
      catch (Exception)
      {
        return "";
      }
    }

    /// <inheritdoc/>
    public Task SetIOUnitLogicalState(string busName, string unitName, RobIOUnitLogicalState state)
    {
      // Disabled maps to "-S blk" and Enabled to "-S unblk", the same options buses use. Any other
      // state faults the task without sending anything.
      string prop;
      switch (state)
      {
        case RobIOUnitLogicalState.Disabled:
          prop = "-S blk";
          break;
        case RobIOUnitLogicalState.Enabled:
          prop = "-S unblk";
          break;
        default:
          return TaskUtils.Fail(new ArgumentException("state"));
      }

      return _conn.SendCommand("Set", GetUnitUrl(busName, unitName), "State", prop);
    }

    /// <inheritdoc/>
    public Task SetIOSignalLogicalState(string signalName, RobIOSignalLogicalState state)
    {
      // Signals live under /IOSYSTEM/IOSIGNALS, not under their bus. Blocked and Unblocked map to
      // the same -S options that units use.
      string url = "/IOSYSTEM/IOSIGNALS/" + signalName;
      string pargs;
      switch (state)
      {
        case RobIOSignalLogicalState.Blocked:
          pargs = "-S blk";
          break;
        case RobIOSignalLogicalState.Unblocked:
          pargs = "-S unblk";
          break;
        default:
          return TaskUtils.Fail(new ArgumentException("state"));
      }

      return _conn.SendCommand("Set", url, "State", pargs);
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnIOSystemState(Action callback)
    {
      {
        // Needs VerifyVersion(6, 4, 0) to pass. The callback receives no data, so the new system
        // state has to be read separately.
        var ex = _conn.VerifyVersion(6, 4, 0);
        if (ex != null)
          return TaskUtils.Fail<uint>(ex);
      }

      var resource = "/IOSYSTEM";
      var priority = 0U;
      var prop = "State";
      return _conn.Subscribe(resource, 0U, priority, prop, "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, data => callback());
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnIOBusState(string busName, Action<RobIOBusProperties> callback)
    {
      var priority = 0U;
      var resource = "/IOSYSTEM/IOBUSES/" + busName;
      var prop = "State";

      // Each event's text is parsed with UnpackIOBusProperties, the parser the Prop query uses, so
      // subscribers and pollers get the same state mapping.
      return _conn.Subscribe(resource, 0U, priority, prop, "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, data => callback(UnpackIOBusProperties(data.Data)));
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnIOUnitState(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback)
    {
      // High priority is uint.MaxValue - 1, that is 4294967294, when CheckVersion(5, 11, 0) holds,
      // and 200 otherwise. Normal priority is 0.
      var priority = 0U;
      if (highPriority)
      {
        if (_conn.CheckVersion(5, 11, 0))
          priority = uint.MaxValue - 1;
        else
          priority = 200;
      }

      var resource = GetUnitUrl(busName, unitName);
      var filter = ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE;
      // Event text goes through UnpackUnitProperties, so it must have the same "logical/physical"
      // form as the Prop reply, including the slash.
      return _conn.Subscribe(resource, 1U, priority, "State", "", filter, RobContainData.Data, data => callback(UnpackUnitProperties(data.Data)));
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnIOUnitStateAndBitValues(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback)
    {
      {
        // Fails the task early unless VerifyVersion(5, 11, 0) returns null.
        var ex = _conn.VerifyVersion(5, 11, 0);
        if (ex != null)
          return TaskUtils.Fail<uint>(ex);
      }

      // Based on off/on state changes for IO signals and not analog values changed.
      var priority = 0U;
      if (highPriority)
      {
        if (_conn.CheckVersion(5, 11, 0))
          priority = uint.MaxValue - 1;
        else
          priority = 200;
      }

      var resource = GetUnitUrl(busName, unitName);
      var filter = ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE;
      // Subscribes to StateAndValue instead of State, but the callback still receives only the
      // unit states that UnpackUnitProperties extracts, not the bit values.
      return _conn.Subscribe(resource, 2U, priority, "StateAndValue", "", filter, RobContainData.Data, data => callback(UnpackUnitProperties(data.Data)));
    }

    /// <inheritdoc/>
    public Task<uint> SubscribeOnIOSignal(string signalName, bool highPriority, Action<string, RobIOSignalValue, RobIOSignalLogicalState> callback)
    {
      // The version gate for the uint.MaxValue - 1 priority is 5.10.0 here, one minor version
      // below the unit subscriptions.
      var priority = 0U;
      if (highPriority)
      {
        if (_conn.CheckVersion(5, 10, 0))
          priority = uint.MaxValue - 1;
        else
          priority = 200;
      }

      // Parses each event before calling back. A reply of exactly "ERROR" is dropped without
      // calling back.
      Action<RobEventData> cb = data =>
      {
        var response = data.Data;
        if (response == "ERROR") return;

        response = Unpack.SkipHeader(response, "-V ");
        // After the "-V " header, the fields are type, logical state, time high, time low, value
        // and quality. "D/u/0/10/1/0" gives Unblocked, digital value 1, time 10 and quality 0.
        var values = response.Split('/');

        /* Logical state */
        var logicalState = this.ParseLogicalSignalState(values[1]);

        /* Value */
        var val = new RobIOSignalValue();

        val.Time = this.ParseTime(values[2], values[3]);
        val.Quality = (RobIOSignalValueQuality)int.Parse(values[5]);

        // An unknown type letter throws ArgumentException inside the event handler, after state
        // and time are parsed and before callback runs.
        switch (values[0])
        {
          case "D":
            val.IsDigital = true;
            val.DigitalValue = UInt32.Parse(values[4], CultureInfo.InvariantCulture);
            break;
          case "A":
            val.IsDigital = false;
            val.AnalogValue = float.Parse(values[4], CultureInfo.InvariantCulture);
            break;
          default:
            throw new ArgumentException();
        }

        callback(signalName, val, logicalState);
      };

      return _conn.Subscribe("/IOSYSTEM/IOSIGNALS/" + signalName, 0U, priority, "StateAndValue", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, cb);
    }

    /// <inheritdoc/>
    public Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props)
    {
      // Forwards to the two-filter overload with a second filter whose Method is NoFilter.
      var props2 = new RobIOSignalSearchProperties();
      props2.Method = RobIOSignalSearchMethod.NoFilter;
      return SearchIOSignals(props, props2);
    }

    /// <inheritdoc/>
    public Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props1, RobIOSignalSearchProperties props2)
    {
      // ByCategoryPON in either filter requires VerifyVersion(5, 7, 0) to pass before anything is
      // sent.
      if (props1.Method.HasFlag(RobIOSignalSearchMethod.ByCategoryPON) || props2.Method.HasFlag(RobIOSignalSearchMethod.ByCategoryPON))
      {
        var ex = _conn.VerifyVersion(5, 7, 0);
        if (ex != null)
          return TaskUtils.Fail<RobIOSignalObject[]>(ex);
      }

      // The first filter gets unsuffixed option names and the second gets the suffix 2, for
      // example -Method2. Both ask for extended search with -Ex 1.
      var propArg1 = BuildSignalSearchPropArg(props1, false, true);
      var propArg2 = BuildSignalSearchPropArg(props2, true, true);

      // For mark 0 this gives "-mark 0 -noelts -1 -cc 0", then a tab, then both filter strings
      // separated by a space.
      Func<uint, string> getPargs = mark => string.Format("-mark {0} -noelts -1 -cc 0\t{1} {2}", mark, propArg1, propArg2);

      // The numbers after the "-noelts,all,mark,cc" prefix are split on commas. The third becomes
      // the next Mark, and More is true when the second is 0, so header numbers 2,0,7,0 give Mark
      // 7 and More true.
      Func<string, EnumResult<RobIOSignalObject>> unpackResponse = s =>
      {
        // BUG: RobAPI returned invalid response if no items match the search parameters.
        if (string.IsNullOrWhiteSpace(s))
          return new EnumResult<RobIOSignalObject> { Items = new RobIOSignalObject[0], More = false };

        // Outer items are separated by ('\t').
        var outerItems = s.Split('\t');

        // Header
        var headerItems = outerItems[0].Substring("-noelts,all,mark,cc".Length).Split(',').Select(x => uint.Parse(x)).ToArray();

        // Signals.
        var signals = new RobIOSignalObject[outerItems.Length - 1];
        for (var i = 0; i < signals.Length; ++i)
        {
          var item = outerItems[i + 1];

          // Items: Name;Type;LogicalState;Quality;LogicalTime1;LogicalTime2;LogicalValue;PhysTime1;PhysTime2;PhysValue;Unit;AccessLevel
          var items = item.Split(';');

          var obj = new RobIOSignalObject();

          obj.Name = items[0];
          obj.Type = this.ParseSignalType(items[1]);

          obj.LogicalValue = new RobIOSignalValue();
          obj.PhysicalValue = new RobIOSignalValue();
          obj.LogicalState = this.ParseLogicalSignalState(items[2]);
          obj.LogicalValue.Quality = (RobIOSignalValueQuality)int.Parse(items[3]);
          // The reply has a single quality field, which is applied to both the logical and the
          // physical value.
          obj.PhysicalValue.Quality = obj.LogicalValue.Quality;
          obj.LogicalValue.Time = this.ParseTime(items[4], items[5]);
          obj.PhysicalValue.Time = this.ParseTime(items[7], items[8]);

          // Only AI and AO are parsed as floats with the invariant culture. Every other type,
          // including NotDefined, is parsed as an unsigned integer.
          if (obj.Type == RobIOSignalType.AI || obj.Type == RobIOSignalType.AO)
          {
            obj.LogicalValue.IsDigital = obj.PhysicalValue.IsDigital = false;
            obj.LogicalValue.AnalogValue = float.Parse(items[6], CultureInfo.InvariantCulture);
            obj.PhysicalValue.AnalogValue = float.Parse(items[9], CultureInfo.InvariantCulture);
          }
          else
          {
            obj.LogicalValue.IsDigital = obj.PhysicalValue.IsDigital = true;
            obj.LogicalValue.DigitalValue = UInt32.Parse(items[6]);
            obj.PhysicalValue.DigitalValue = UInt32.Parse(items[9]);
          }

          obj.Unit = items[10];
          // AccessLevel is cast straight from its integer text, so a value with no matching enum
          // member is kept as it is.
          obj.AccessLevel = (RobIOAccessLevel)int.Parse(items[11]);

          signals[i] = obj;
        }

        return new EnumResult<RobIOSignalObject>
        {
          Items = signals,
          Mark = headerItems[2],
          More = (headerItems[1] == 0)
        };
      };

      // getPargs and unpackResponse are handed to CollectionHelper, which receives each page's
      // Mark and More through the EnumResult built above.
      return CollectionHelper<RobIOSignalObject>.GetItems(_conn, "Get", "/IOSYSTEM", "SignalSearch", 0U, getPargs, unpackResponse);
    }

    /// <summary>
    /// Builds one filter's options. The three base options always appear, and each flag set in
    /// Method appends its own option. ByName with the name di1 gives "-Method n -Invert 0 -Ex 1
    /// -Name di1", where n is Method's integer value; the second filter adds a 2 to each option
    /// name.
    /// </summary>
    private static string BuildSignalSearchPropArg(RobIOSignalSearchProperties props, bool second, bool extendedSearch)
    {
      var s = second ? "2" : "";

      var str = string.Format("-Method{0} {1} -Invert{2} {3} -Ex{4} {5}",
        s, (int)props.Method, s, props.InvertedSearch ? 1 : 0, s, extendedSearch ? 1 : 0);

      if ((props.Method & RobIOSignalSearchMethod.ByName) == RobIOSignalSearchMethod.ByName)
        str += string.Format(" -Name{0} {1}", s, props.Name);

      if ((props.Method & RobIOSignalSearchMethod.ByType) == RobIOSignalSearchMethod.ByType)
        str += string.Format(" -Type{0} {1}", s, (int)props.Type);

      if ((props.Method & RobIOSignalSearchMethod.ByUnit) == RobIOSignalSearchMethod.ByUnit)
        str += string.Format(" -Unit{0} {1}", s, props.Unit);

      if ((props.Method & RobIOSignalSearchMethod.ByBus) == RobIOSignalSearchMethod.ByBus)
        str += string.Format(" -Bus{0} {1}", s, props.Bus);

      if ((props.Method & RobIOSignalSearchMethod.ByCategory) == RobIOSignalSearchMethod.ByCategory)
        str += string.Format(" -Category{0} {1}", s, props.Category);

      // ByCategoryPON reuses the -Category option and the same Category value, so with both
      // category flags set the option appears twice.
      if ((props.Method & RobIOSignalSearchMethod.ByCategoryPON) == RobIOSignalSearchMethod.ByCategoryPON)
        str += string.Format(" -Category{0} {1}", s, props.Category);

      if ((props.Method & RobIOSignalSearchMethod.ByBlockedStatus) == RobIOSignalSearchMethod.ByBlockedStatus)
        str += string.Format(" -Blocked{0} {1}", s, props.Blocked ? 1 : 0);

      return str;
    }

    /// <summary>
    /// b gives Blocked and u gives Unblocked; any other text, including the empty string, gives
    /// Unknown.
    /// </summary>
    private RobIOSignalLogicalState ParseLogicalSignalState(string str)
    {
      switch (str)
      {
        case "b": return RobIOSignalLogicalState.Blocked;
        case "u": return RobIOSignalLogicalState.Unblocked;
        default: return RobIOSignalLogicalState.Unknown;
      }
    }

    /// <summary>
    /// Joins two 32-bit halves into one 64-bit time. Each half is read as hexadecimal when it
    /// contains an x, which Convert.ToUInt32 with base 16 accepts as a 0x prefix, and as decimal
    /// otherwise. hi "0x1" with low "16" gives 4294967296 + 16 = 4294967312.
    /// </summary>
    private UInt64 ParseTime(string hi, string low)
    {
      var _base1 = 10;
      var _base2 = 10;
      if (low.IndexOf('x') != -1)
        _base1 = 16;

      if (hi.IndexOf('x') != -1)
        _base2 = 16;

      return Convert.ToUInt32(low, _base1) + ((UInt64)Convert.ToUInt32(hi, _base2) << 32);
    }

    /// <summary>
    /// An unrecognised type tag becomes NotDefined rather than throwing, and the search parser then
    /// treats such signals as digital.
    /// </summary>
    private RobIOSignalType ParseSignalType(string str)
    {
      switch (str)
      {
        case "IOSigDI":
          return RobIOSignalType.DI;
        case "IOSigDO":
          return RobIOSignalType.DO;
        case "IOSigGI":
          return RobIOSignalType.GI;
        case "IOSigGO":
          return RobIOSignalType.GO;
        case "IOSigAI":
          return RobIOSignalType.AI;
        case "IOSigAO":
          return RobIOSignalType.AO;
        default:
          return RobIOSignalType.NotDefined;
      }
    }

    /// <inheritdoc/>
    public Task<RobIOSignalProperties> GetIOSignalProperties(string signalName)
    {
      // Reads the signal's Prop reply; UnpackSignalProperties splits it into logical and physical
      // values.
      return _conn.SendCommand("Get", "/IOSYSTEM/IOSIGNALS/" + signalName, "Prop", string.Empty, UnpackSignalProperties);
    }

    /// <summary>
    /// Drops the leading "-Value " (7 characters), trims, and splits on slashes into type, logical
    /// state, logical time high and low, logical value, physical time high and low, physical value
    /// and quality. "D/b/0/5/1/0/6/0/2" gives Blocked, logical 1 at time 5, physical 0 at time 6,
    /// and quality 2 for both.
    /// </summary>
    private RobIOSignalProperties UnpackSignalProperties(string s)
    {
      var sp = new RobIOSignalProperties();
      sp.LogicalValue = new RobIOSignalValue();
      sp.PhysicalValue = new RobIOSignalValue();

      /* Values */
      s = s.Substring("-Value ".Length).Trim();
      var values = s.Split('/');

      switch (values[0])
      {
        case "D":
          sp.LogicalValue.IsDigital = sp.PhysicalValue.IsDigital = true;
          sp.LogicalValue.DigitalValue = UInt32.Parse(values[4], CultureInfo.InvariantCulture);
          sp.PhysicalValue.DigitalValue = UInt32.Parse(values[7], CultureInfo.InvariantCulture);
          break;
        case "A":
          sp.LogicalValue.IsDigital = sp.PhysicalValue.IsDigital = false;
          sp.LogicalValue.AnalogValue = float.Parse(values[4], CultureInfo.InvariantCulture);
          sp.PhysicalValue.AnalogValue = float.Parse(values[7], CultureInfo.InvariantCulture);
          break;
        default:
          // A type letter other than D or A throws before any state or time is parsed.
          throw new ArgumentException();
      }

      switch (values[1])
      {
        case "u":
          sp.LogicalState = RobIOSignalLogicalState.Unblocked;
          break;
        case "b":
          sp.LogicalState = RobIOSignalLogicalState.Blocked;
          break;
        default:
          sp.LogicalState = RobIOSignalLogicalState.Unknown;
          break;
      }

      sp.LogicalValue.Time = ParseTime(values[2], values[3]);
      sp.PhysicalValue.Time = ParseTime(values[5], values[6]);
      sp.LogicalValue.Quality = sp.PhysicalValue.Quality = (RobIOSignalValueQuality)int.Parse(values[8]);

      return sp;
    }

    /// <inheritdoc/>
    [Obsolete("Use WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log) instead")]
    public Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments)
    {
      // Calls the full overload with inputAsPhysical and log both false.
      return WriteIOSignal(signalName, mode, value, arguments, false, false); // Same as default behavior.
    }
    /// <inheritdoc/>
    /// <exception cref="RobApiException">If write operations are blocked. I.e. IOWriteBlocker.IsIOWriteBlocked() returns true.</exception>
    public async Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log)
    {
      // The blocker is checked before the arguments are built, so a blocked write fails with
      // SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE even when mode is invalid.
      if (await _ioWriteBlocker.IsIOWriteBlocked().ConfigureAwait(false))
      {
        throw new RobApiException(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE, "", null);
      }
      string prop, args;
      // GetWriteArgs fails only for a mode outside the five it maps, and that case becomes an
      // ArgumentException.
      if (!GetWriteArgs(mode, value, arguments, inputAsPhysical, log, out prop, out args))
        throw new ArgumentException();

      await _conn.SendCommand("Set", "/IOSYSTEM/IOSIGNALS/" + signalName, prop, args).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<RobApiResult> TryWriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log)
    {
      // Reports a blocked write as a RobApiResult instead of throwing, but an unknown mode still
      // throws ArgumentException.
      if (await _ioWriteBlocker.IsIOWriteBlocked().ConfigureAwait(false))
      {
        return new RobApiResult(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE, "");
      }
      string prop, args;
      if (!GetWriteArgs(mode, value, arguments, inputAsPhysical, log, out prop, out args))
        throw new ArgumentException();

      return (await _conn.TrySendCommand("Set", "/IOSYSTEM/IOSIGNALS/" + signalName, prop, args).ConfigureAwait(false));
    }
    /// <summary>
    /// Builds the property name and the option string. Digital values print as integers, and analog
    /// values use G8 with the invariant culture, so 2.5 prints as "2.5" in any locale. Mode Value,
    /// digital 1 and zero delay and pulses give "D -Mode Valu -Delay 0 -ActPulse 0 -PasPulse 0
    /// -PulseNo 0 -Value 1".
    /// </summary>
    private bool GetWriteArgs(RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical, bool log, out string prop, out string args)
    {
      // Both outs stay null when false is returned for an unknown mode.
      prop = args = null;

      /* Mode */
      string StringMode;
      switch (mode)
      {
        case RobIOSignalWriteMode.Invert: StringMode = "InvV"; break;
        case RobIOSignalWriteMode.Pulse: StringMode = "Puls"; break;
        case RobIOSignalWriteMode.PulseToggle: StringMode = "PTog"; break;
        case RobIOSignalWriteMode.QueueDelay: StringMode = "QDel"; break;
        case RobIOSignalWriteMode.Value: StringMode = "Valu"; break;
        default:
          return false;
      }

      var valueString = value.IsDigital ? value.DigitalValue.ToString() : value.AnalogValue.ToString("G8", CultureInfo.InvariantCulture);
      args = string.Format("{0} -Mode {1} -Delay {2} -ActPulse {3} -PasPulse {4} -PulseNo {5} -Value {6}",
        value.IsDigital ? "D" : "A", StringMode, arguments.Delay, arguments.ActivePulseLength, arguments.PassivePulseLength, arguments.PulseNo, valueString);

      // WriteInputAsPhysical takes precedence and never gets -Log. Otherwise Write2 with -Log 1 or
      // -Log 0 is used when CheckVersion(6, 6, 0) holds, and plain Write is used otherwise, in
      // which case log has no effect.
      if (inputAsPhysical)
        prop = "WriteInputAsPhysical";
      else if (_conn.CheckVersion(6, 6, 0))
      {
        prop = "Write2";
        args += string.Format(" -Log {0}", log ? 1 : 0);
      }
      else
        prop = "Write";

      return true;
    }

    /// <summary>
    /// Both enum members are matched; the empty-string start would remain only for a value outside
    /// them.
    /// </summary>
    private string GetDirectionName(Direction direction)
    {
      var directionName = string.Empty;
      if (direction == Direction.Input)
      {
        directionName = "InputData";
      }
      if (direction == Direction.Output)
      {
        directionName = "OutputData";
      }

      return directionName;
    }

    /// <inheritdoc/>
    public Task WriteInputData(string bus, string unit, int startByte, uint signalData, uint dataMask)
    {
      // Every raw write overload ends in one of the three private WriteData methods; bus and unit
      // pairs are first turned into a unit URL by GetUnitUrl.
      return WriteInputData(GetUnitUrl(bus, unit), startByte, signalData, dataMask);
    }

    /// <inheritdoc/>
    public Task WriteInputData(string unitUrl, int startByte, uint signalData, uint dataMask)
    {
      return WriteData(Direction.Input, unitUrl, startByte, signalData, dataMask);
    }

    /// <inheritdoc/>
    public Task WriteOutputData(string bus, string unit, int startByte, uint signalData, uint dataMask)
    {
      return WriteOutputData(GetUnitUrl(bus, unit), startByte, signalData, dataMask);
    }

    public Task WriteOutputData(string unitUrl, int startByte, uint signalData, uint dataMask)
    {
      return WriteData(Direction.Output, unitUrl, startByte, signalData, dataMask);
    }

    /// <inheritdoc/>
    public Task WriteInputData(string unitUrl, RobIOUnitData[] unitDatas)
    {
      return WriteData(Direction.Input, unitUrl, unitDatas);
    }

    /// <inheritdoc/>
    public Task WriteInputData(string bus, string unit, RobIOUnitData[] unitDatas)
    {
      return WriteInputData(GetUnitUrl(bus, unit), unitDatas);
    }

    /// <inheritdoc/>
    public Task WriteInputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return WriteData(Direction.Input, unitUrl, addressedUnitDatas);
    }

    /// <inheritdoc/>
    public Task WriteInputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return WriteInputData(GetUnitUrl(bus, unit), addressedUnitDatas);
    }

    /// <inheritdoc/>
    public Task WriteOutputData(string unitUrl, RobIOUnitData[] unitDatas)
    {
      return WriteData(Direction.Output, unitUrl, unitDatas);
    }

    /// <inheritdoc/>
    public Task WriteOutputData(string bus, string unit, RobIOUnitData[] unitDatas)
    {
      return WriteOutputData(GetUnitUrl(bus, unit), unitDatas);
    }

    /// <inheritdoc/>
    public Task WriteOutputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return WriteData(Direction.Output, unitUrl, addressedUnitDatas);
    }

    /// <inheritdoc/>
    public Task WriteOutputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas)
    {
      return WriteOutputData(GetUnitUrl(bus, unit), addressedUnitDatas);
    }

    /// <summary>
    /// Sends one Set command on InputData or OutputData for the bytes starting at startByte, with
    /// data and mask as decimal integers. startByte 2, data 0x0201 and mask 0x0FFF give "-Mark 2
    /// -Data 513 -Mask 4095".
    /// </summary>
    private Task WriteData(Direction direction, string unitUrl, int startByte, uint signalData, uint dataMask)
    {
      var directionName = GetDirectionName(direction);

      var args = String.Format("-Mark {0} -Data {1} -Mask {2}", startByte, signalData, dataMask);
      return _conn.SendCommand("Set", unitUrl, directionName, args);
    }

    /// <summary>
    /// Packs per-byte data and masks into 32-bit words, with the first byte of a word in its lowest
    /// byte, and passes the words to the addressed overload.
    /// </summary>
    private Task WriteData(Direction direction, string unitUrl, RobIOUnitData[] unitDatas)
    {
      var addUnitDatas = new List<RobIOAddressedUnitData>();
      UInt32 signalData = 0;
      UInt32 dataMask = 0;
      int i = 0;

      // Four or fewer bytes become one word at address 0. Data 0x01 and 0x02 with masks 0xFF and
      // 0x0F give Data 0x0201 and Mask 0x0FFF. If every mask is zero, no word is added and nothing
      // is written.
      if (unitDatas.Length <= 4)
      {
        for (int j = 0; j < unitDatas.Length; j++)
        {
          signalData = signalData | ((UInt32)unitDatas[j].Data << (j * 8));
          dataMask = dataMask | ((UInt32)unitDatas[j].Mask << (j * 8));
        }

        if (dataMask != 0)
        {
          var addUnitData = new RobIOAddressedUnitData { Address = 0, Data = signalData, Mask = dataMask };
          addUnitDatas.Add(addUnitData);
        }
      }
      else
      {
        // Longer arrays are cut into words of up to four consecutive bytes. A word never starts on
        // a byte whose mask is zero, but zero-mask bytes inside a word are kept, with their mask
        // bits zero.
        for (UInt32 j = 0; j < unitDatas.Length; j++)
        {
          if (i == 0 && unitDatas[j].Mask == 0)
            continue;

          signalData = signalData | ((UInt32)unitDatas[j].Data << (i * 8));
          dataMask = dataMask | ((UInt32)unitDatas[j].Mask << (i * 8));
          // A word is flushed when it holds four bytes or when the last byte is reached, so a
          // trailing partial word is still written.
          if (i == 3 || j == unitDatas.Length - 1)
          {
            // Address is the index of the word's first byte. Masks 0,FF,FF,0,FF,0 skip byte 0,
            // pack bytes 1 to 4 into one word flushed at j = 4 with Address 4 - 3 = 1, and then
            // skip byte 5.
            var addUnitData = new RobIOAddressedUnitData { Address = (UInt32)(j - i), Data = signalData, Mask = dataMask };
            addUnitDatas.Add(addUnitData);
            i = 0;
            signalData = 0;
            dataMask = 0;
          }
          else
          {
            i++;
          }
        }
      }

      return this.WriteData(direction, unitUrl, addUnitDatas.ToArray());
    }

    /// <summary>
    /// Drops words whose mask is zero, then sends the rest either in batches or one by one,
    /// depending on the controller version.
    /// </summary>
    private async Task WriteData(Direction direction, string unitUrl, RobIOAddressedUnitData[] unitDatas)
    {
      var directionName = this.GetDirectionName(direction);

      var writedates = unitDatas.Where(u => u.Mask != 0);

      // Batching is used when CheckVersion(6, 8, 1) holds, or when CheckVersion(6, 7, 2) holds and
      // CheckVersion(6, 8, 0) does not. For any other version each word gets its own command.
      if (_conn.CheckVersion(6, 8, 1) /*6.08.1*/ ||
         (_conn.CheckVersion(6, 7, 2) && !_conn.CheckVersion(6, 8, 0)))
      {

        string args = "";
        int count = 0;
        foreach (var dat in writedates)
        {
          count++;
          // Options are numbered from 1 within a batch, so two words give " -Mark1 0 -Data1 513
          // -Mask1 4095 -Mark2 4 -Data2 7 -Mask2 255".
          args += String.Format(" -Mark{0} {1} -Data{2} {3} -Mask{4} {5}", count, dat.Address, count, dat.Data, count, dat.Mask);
          // A batch is sent after sixteen words and the numbering restarts, so 20 words go out as
          // one command of 16 and one of 4, awaited in order.
          if (count == 16)
          {
            await _conn.SendCommand("Set", unitUrl, directionName, args).ConfigureAwait(false);
            count = 0;
            args = "";
          }
        }
        // Sends the last partial batch; when no word had a nonzero mask, no command is sent at
        // all.
        if (count > 0)
        {
          await _conn.SendCommand("Set", unitUrl, directionName, args).ConfigureAwait(false);
        }
      }
      else
      {
        // Each word is awaited before the next is sent, so a failed write stops the remaining
        // ones.
        foreach (var val in writedates)
        {
          await WriteData(direction, unitUrl, (int)val.Address, val.Data, val.Mask).ConfigureAwait(false);
        }
      }
    }

    /// <inheritdoc/>
    public Task<RobIOUnitData[]> ReadInputData(string bus, string unit)
    {
      return ReadInputData(GetUnitUrl(bus, unit));
    }

    /// <inheritdoc/>
    public Task<RobIOUnitData[]> ReadInputData(string unitUrl)
    {
      return ReadData(Direction.Input, unitUrl);
    }

    /// <inheritdoc/>
    public Task<RobIOUnitData[]> ReadOutputData(string bus, string unit)
    {
      return ReadOutputData(GetUnitUrl(bus, unit));
    }

    /// <inheritdoc/>
    public Task<RobIOUnitData[]> ReadOutputData(string unitUrl)
    {
      return ReadData(Direction.Output, unitUrl);
    }

    /// <summary>
    /// Reads a unit's raw bytes page by page through CollectionHelper; for a given mark, getPargs
    /// asks for "-mark n -noelts -1 -cc 0".
    /// </summary>
    private Task<RobIOUnitData[]> ReadData(Direction direction, string unitUrl)
    {
      Func<uint, string> getPargs = mark => string.Format("-mark {0} -noelts -1 -cc 0", mark);

      Func<string, EnumResult<RobIOUnitData>> unpackResponse = s =>
      {
        // An empty reply, or one whose first character is NUL, ends the read with no items.
        if (s.Length == 0 || s[0] == 0)
          return new EnumResult<RobIOUnitData> { Items = new RobIOUnitData[0], More = false };

        var outerItems = s.Split('\t');
        // The header is parsed as in SearchIOSignals: the third number becomes the next mark, and
        // a second number of 0 sets More.
        var headerItems = outerItems[0].Substring("-noelts,all,mark,cc".Length).Split(',').Select(uint.Parse).ToArray();
        var unitDatas = new RobIOUnitData[outerItems.Length - 1];
        for (int i = 0; i < unitDatas.Length; ++i)
        {
          // Items: Mask;Data
          var items = outerItems[i + 1].Split(';');
          // Each item is "Mask;Data" in decimal, so "255;3" gives Mask 255 and Data 3. Values
          // outside 0 to 255 make byte.Parse throw OverflowException.
          unitDatas[i].Mask = byte.Parse(items[0], CultureInfo.InvariantCulture);
          unitDatas[i].Data = byte.Parse(items[1], CultureInfo.InvariantCulture);
        }

        return new EnumResult<RobIOUnitData>
        {
          Items = unitDatas,
          Mark = headerItems[2],
          More = (headerItems[1] == 0)
        };
      };

      var directionName = GetDirectionName(direction);
      return CollectionHelper<RobIOUnitData>.GetItems(_conn, "Get", unitUrl, directionName, 0U, getPargs, unpackResponse);
    }

    /// <summary>
    /// Builds /IOSYSTEM/IOBUSES/bus/unit. Every bus-and-unit overload uses it, so both addressing
    /// forms reach the same resource.
    /// </summary>
    private string GetUnitUrl(string bus, string unit)
    {
      return "/IOSYSTEM/IOBUSES/" + bus + "/" + unit;
    }

    /// <inheritdoc/>
    public Task<RobIOBusAutoConfigurationResult> AutoConfigureIOBus(string busName, RobIOBusAutoConfigurationType configType)
    {
      // Each auto-configuration type maps to one keyword, which is sent as the whole option
      // string. Unknown values fault the task before anything is sent.
      string configTypeArg;
      switch (configType)
      {
        case RobIOBusAutoConfigurationType.OnlyUnits:
          configTypeArg = "UNITS";
          break;
        case RobIOBusAutoConfigurationType.OnlyBits:
          configTypeArg = "BITS";
          break;
        case RobIOBusAutoConfigurationType.OnlyGroups:
          configTypeArg = "GROUPS";
          break;
        case RobIOBusAutoConfigurationType.BitsAndGroups:
          configTypeArg = "BOTH";
          break;
        case RobIOBusAutoConfigurationType.OnlyScan:
          configTypeArg = "SCAN";
          break;
        default:
          return TaskUtils.Fail<RobIOBusAutoConfigurationResult>(new ArgumentException());
      }
      int timeout = 600 * 1000; // 10 minutes
      // The reply must have Network, Client_Action and Status elements under the root.
      // Client_Action is cast from its integer to RobIOBusAutoConfigurationClientAction, and
      // Success is true only when Status is 0.
      return _conn.SendCommand<RobIOBusAutoConfigurationResult>("Set", "/IOSYSTEM/IOBUSES/" + busName, "BusConfig2", configTypeArg, s =>
      {
        XDocument doc = XDocument.Parse(s);
        return new RobIOBusAutoConfigurationResult
        {
          Network = doc.Root.Element("Network").Value,
          Action = (RobIOBusAutoConfigurationClientAction)Int32.Parse(doc.Root.Element("Client_Action").Value),
          Success = Int32.Parse(doc.Root.Element("Status").Value) == 0
        };
      }, timeout);
    }

    /// <inheritdoc/>
    public Task RecoverIOBus(string busName)
    {
      // Sends Recover with no options; the returned task carries no result value.
      return _conn.SendCommand("Set", "/IOSYSTEM/IOBUSES/" + busName, "Recover", "");
    }
  }
}
