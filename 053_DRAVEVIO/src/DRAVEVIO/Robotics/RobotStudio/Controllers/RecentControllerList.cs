/*
 * Keeps a most-recently-used list of at most ten controllers, loaded from RecentControllers.xml in
 * local app data on construction and saved there on shutdown. Network scan add and remove events
 * set each entry's Found flag and refresh its names and address, and connecting a listed
 * controller moves it to the front. On load, controllers outside every local IPv4 subnet are
 * registered with the network scan as remote controllers. Every change raises
 * RecentControllersChanged so listeners can re-read the entries and their Availability.
 */
using DRAVEVIO.Robotics.RobotStudio.Controllers;
using RobotStudio.API.Internal;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Retained;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
  public class RecentControllerCollection : IEnumerable<RecentControllerInfo>
  {
    private List<RecentControllerInfo> _recentControllers = new List<RecentControllerInfo>();
    private RobRetainedNetscan _netscan = new RobRetainedNetscan();
    /// <summary>
    /// Pairs of (address, mask) as integers built with BitConverter from the address bytes, used
    /// for same-subnet checks.
    /// </summary>
    private List<Tuple<int, int>> _localSubnets = new List<Tuple<int, int>>();
    private List<string> _remoteIPs = new List<string>();

    internal RecentControllerCollection()
    {
      try
      {
        // Only interfaces that are up with IPv4 unicast addresses and masks are used; any failure
        // while enumerating leaves the list partly filled.
        foreach (var unicastAddr in NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.Supports(NetworkInterfaceComponent.IPv4))
            .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
            .Where(addr => addr.IPv4Mask != null && addr.Address.AddressFamily == AddressFamily.InterNetwork)
            .ToArray())
        {
          int ipAddr = BitConverter.ToInt32(unicastAddr.Address.GetAddressBytes(), 0);
          int subNetMask = BitConverter.ToInt32(unicastAddr.IPv4Mask.GetAddressBytes(), 0);
          _localSubnets.Add(new Tuple<int, int>(ipAddr, subNetMask));
        }
      }
      catch { }
      // Loopback is always added. On a little-endian machine 0xffffff covers the first three
      // address bytes, so any 127.0.0.x address counts as local.
      _localSubnets.Add(new Tuple<int, int>(BitConverter.ToInt32(IPAddress.Parse("127.0.0.1").GetAddressBytes(), 0), 0xffffff));
      
      // Loading comes before subscribing and before the scan of already-found controllers, so
      // those controllers can mark loaded entries as found.
      Load();

      _netscan.Controllers.CollectionChanged += Controllers_CollectionChanged;
      foreach (RobControllerInfo rci in _netscan.Controllers)
        UpdateConnectionState(rci, true);

      ControllerManager.ControllerAdded += ControllerManager_ControllerAdded;
      ControllerManager.ControllerRemoved += ControllerManager_ControllerRemoved;

      RobotStudioAPI.ShuttingDown += (s, e) => { Save(); };
    }

    private void ControllerManager_ControllerAdded(object sender, ControllerReferenceChangedEventArgs e)
    {
      try
      {
        // Connecting a listed controller moves it to the front without changing its stored data;
        // unlisted controllers are ignored here and enter the list only through Add.
        var ctrlRef = _recentControllers.FirstOrDefault((c) => c.SystemId == e.Controller.SystemId);

        if (ctrlRef != null)
        {
          _recentControllers.Remove(ctrlRef);
          _recentControllers.Insert(0, ctrlRef);
          RaiseControllersChanged();
        }
      }
      catch (Exception ex)
      {
        DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(ex);
      }
    }

    private void ControllerManager_ControllerRemoved(object sender, ControllerReferenceChangedEventArgs e)
    {
      var ctrlRef = _recentControllers.FirstOrDefault((c) => c.SystemId == e.Controller.SystemId);

      if (ctrlRef != null)
      {
        // The entry stays in the list; listeners are told so they can re-read its Availability.
        RaiseControllersChanged();
      }
    }

    private void Controllers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        // Only the first new or old item of the change is read.
        RobControllerInfo rci = (RobControllerInfo)e.NewItems[0];
        UpdateConnectionState(rci, true);
      }
      else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
      {
        RobControllerInfo rci = (RobControllerInfo)e.OldItems[0];
        UpdateConnectionState(rci, false);
      }
    }

    private void UpdateConnectionState(RobControllerInfo rci, bool connected)
    {
      // SystemId is parsed into a Guid to match the stored entries; controllers not already in the
      // list are ignored.
      var guidSysId = new Guid(rci.SystemId);
      var existingRci = _recentControllers.FirstOrDefault((c) => c.SystemId == guidSysId);

      if (existingRci == null)
        return;

      existingRci.Found = connected;

      if (connected)
      {
        existingRci.SystemName = rci.SystemName;
        existingRci.ControllerName = rci.ControllerName;
        // Names and address are refreshed only when the controller is found, so a lost controller
        // keeps its last known details.
        existingRci.IPAddress = IPAddress.Parse(rci.IPAddress);
      }

      RaiseControllersChanged();
    }

    public void Add(ControllerObjectReference controllerReference)
    {
      var controller = controllerReference.RobControllerConnection;
      // Removes any entry with the same system id, or with the same system and controller names,
      // so reconnecting never duplicates an entry.
      _recentControllers.RemoveAll((c) => c.SystemId == controllerReference.SystemId
          || (controller.ControllerInfo.SystemName == c.SystemName && controller.ControllerInfo.ControllerName == c.ControllerName));

      RecentControllerInfo info = new RecentControllerInfo();
      info.SystemId = controllerReference.SystemId;
      info.SystemName = controller.ControllerInfo.SystemName;
      info.ControllerName = controller.ControllerInfo.ControllerName;
      info.IPAddress = IPAddress.Parse(controller.ControllerInfo.IPAddress);
      info.LowBandwidthConnection = controller.LowBandwidthConnection;
      info.Found = controller.IsConnected;
      _recentControllers.Insert(0, info);

      // The newest entry is at index 0, so trimming drops the oldest. With ten entries, adding one
      // gives eleven and the last is removed.
      while (_recentControllers.Count > 10)
        _recentControllers.RemoveAt(_recentControllers.Count - 1);

      RaiseControllersChanged();
    }

    public void Remove(RecentControllerInfo controller)
    {
      _recentControllers.Remove(controller);
      RaiseControllersChanged();
    }

    public void Remove(Guid systemId)
    {
      _recentControllers.RemoveAll( (rci) => rci.SystemId == systemId );
      RaiseControllersChanged();
    }

    public void Clear()
    {
      _recentControllers.Clear();
      RaiseControllersChanged();
    }

    public event EventHandler RecentControllersChanged;

    public IEnumerator<RecentControllerInfo> GetEnumerator()
    {
      return _recentControllers.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _recentControllers.GetEnumerator();
    }

    private void RaiseControllersChanged()
    {
      if (RecentControllersChanged != null)
        RecentControllersChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Parse errors in the XML are logged as non-critical, other failures normally; entries read
    /// before the failure stay in the list.
    /// </summary>
    private void Load()
    {
      var fileName = Path.Combine(ApiConfiguration.LocalAppDataDirectory, "RecentControllers.xml");

      if (!File.Exists(fileName))
        return;

      try
      {
        using (XmlTextReader reader = new XmlTextReader(fileName))
        {
          reader.DtdProcessing = DtdProcessing.Ignore;
          reader.XmlResolver = null;

          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Controller")
            {
              RecentControllerInfo info = new RecentControllerInfo();
              info.SystemId = new Guid(reader.GetAttribute("systemId"));
              info.SystemName = reader.GetAttribute("systemName");
              info.ControllerName = reader.GetAttribute("controllerName");

              IPAddress ipAddr;

              // Entries whose address fails to parse are not added, and neither are later entries
              // with the same system and controller names as an earlier one.
              if (IPAddress.TryParse(reader.GetAttribute("ipAddress"), out ipAddr))
              {
                info.IPAddress = ipAddr;

                if (!_recentControllers.Any((rci) => info.SystemName == rci.SystemName && info.ControllerName == rci.ControllerName))
                {
                  _recentControllers.Add(info);

                  int remoteSubnet = BitConverter.ToInt32(info.IPAddress.GetAddressBytes(), 0);

                  // An entry counts as local when, for some local subnet, its address and the
                  // local address are equal under that mask; otherwise it is added to the scan as
                  // a remote controller.
                  if ( !_localSubnets.Any((sub) => (sub.Item1 & sub.Item2) == (remoteSubnet & sub.Item2)) )
                  {
                    RobNetscan.Local.AddRemoteController(ipAddr.ToString());
                  }
                }
              }

              string lowBW = reader.GetAttribute("lowBandwidth");
              // Save writes the bool as "True" or "False", so the case-insensitive compare reads
              // it back.
              info.LowBandwidthConnection = String.Equals (lowBW,"true",StringComparison.OrdinalIgnoreCase);
            }
          }
        }
      }
      catch (XmlException exml)
      {
        DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(exml, false);
      }
      catch (Exception ex)
      {
        DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(ex);
      }
    }

    private void Save()
    {
      // Overwrites the file with the current list in order, newest first, which Load keeps on the
      // next run.
      using (XmlTextWriter writer = new XmlTextWriter(Path.Combine(ApiConfiguration.LocalAppDataDirectory, "RecentControllers.xml"), System.Text.Encoding.UTF8))
      {
        writer.Formatting = System.Xml.Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement("RecentControllers");

        foreach (RecentControllerInfo info in _recentControllers)
        {
          writer.WriteStartElement("Controller");
          // The "B" format writes the Guid in braces, which the Guid constructor in Load accepts.
          writer.WriteAttributeString("systemId", info.SystemId.ToString("B"));
          writer.WriteAttributeString("systemName", info.SystemName);
          writer.WriteAttributeString("controllerName", info.ControllerName);
          writer.WriteAttributeString("ipAddress", info.IPAddress.ToString());
          writer.WriteAttributeString("lowBandwidth", info.LowBandwidthConnection.ToString());
          writer.WriteEndElement();
        }

        writer.WriteEndElement();
        writer.WriteEndDocument();
      }
    }
  }

  public class RecentControllerInfo
  {
    internal RecentControllerInfo()
    {

    }

    public Guid SystemId { get; internal set; }
    public string SystemName { get; internal set; }
    public string ControllerName { get; internal set; }
    public IPAddress IPAddress { get; internal set; }
    public bool LowBandwidthConnection { get; internal set; }
    internal bool Found { get; set; }

    /// <summary>
    /// A live connection in the controller manager counts as Connected before the scan's Found flag
    /// is checked; otherwise the entry is NotFound.
    /// </summary>
    public RecentControllerAvailability Availability
    {
      get
      {
        ControllerObjectReference ctrlRef;
        ctrlRef = ControllerManager.ControllerReferences[SystemId];

        if (ctrlRef != null && ctrlRef.RobControllerConnection.IsConnected)
          return RecentControllerAvailability.Connected;

        if (Found)
          return RecentControllerAvailability.Found;

        return RecentControllerAvailability.NotFound;
      }
    }
  }
}
