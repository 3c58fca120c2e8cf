/*
 * Discovers controllers on the local network over UDP and keeps a list of them. At construction it
 * sends a WhoIsThere broadcast to the request port of each IPv4 interface, and it starts a loop
 * that reads replies on the response port. A timer polls each address registered through
 * AddRemoteController on the static port. Every valid HereIam or IamAlive reply goes through
 * HandleNetscanMessage, which refreshes the last-contact time, rebuilds the entry in the
 * id-to-info map and adds a new RobControllerInfo to Controllers when none has the same SystemId.
 * The shared maps and Controllers are each guarded by locking the collection itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct;

public sealed class RobApi1DirectNetscanClient : IRobNetscanProvider, IDisposable
{
    public enum NetscanMessageType // NetscanDef.h
    {
        Undefined = 0,
        HereIam = 1,
        IamAlive = 2,
        TerminateWarmstart = 3,
        TerminatePowerDown = 4,
        WhoIsThere = 5,
        WhoIsThereDirected = 6,
        AreYouAlive = 7
    }

    public enum NetscanParameterType // NetscanDef.h
    {
        NetScanParameterTypeUndefined = 0,
        NetScanParameterTypeCtrlName = 1,
        NetScanParameterTypeCtrlID = 2,
        NetScanParameterTypeSystemName = 3,
        NetScanParameterTypeSystemID = 4,
        NetScanParameterTypeReleasePath = 5,
        NetScanParameterTypeMajorVersion = 7,
        NetScanParameterTypeMinorVersion = 8,
        NetScanParameterTypeMACAddress = 9,
        NetScanParameterTypeDirectedIPAddress = 10,
        NetScanParameterTypeCommPortNumber = 11,
        NetScanParameterTypeCtrlLevel = 12,
        NetScanParameterTypeForwarded2 = 13,
        NetScanParameterTypeIPAddress = 14,
        NetScanParameterTypeRevision = 15,
        NetScanParameterTypeCompatibilityRevision = 16,
        NetScanParameterTypeCtrlType = 17,
        NetScanParameterTypeVersionName = 18,
        NetScanParameterTypeRobAPI2CommPortNumber = 19
    }

    private const int DefaultNetScanRequestPort = 5512;
    private const int DefaultNetScanResponsePort = 5513;
    private const int DefaultNetscanStaticPort = 5514;
    private const int NetScanPollingInterval = 20000; // Poll after this time if there is no reply
    private const int NetScanTimeBeforePurge = 30000; // Remove Controller after this time
    /// <summary>
    /// Messages are ASCII text fields separated by ';': tag, total length in hex, then message
    /// type. Here the message has 13 characters, so the length field reads 0d, and type 5 is
    /// WhoIsThere.
    /// </summary>
    private static readonly byte[] WhoIsThereMessage = "Netscan;0d;5;".Select(c => (byte)c).ToArray();
    private static readonly byte[] AreYouAliveMessage = "Netscan;0d;7;".Select(c => (byte)c).ToArray();
    private Timer _timer;
    /// <summary>
    /// Ids come from Interlocked.Increment, so the first id handed out is 11 and 0 never occurs;
    /// the lookups below treat 0 as "not found". The counter is static, so instances never produce
    /// the same id.
    /// </summary>
    private static int _nextId = 10;
    private bool _disposed;
    private UdpClient _receiver;

    private static uint GetNextNetscanId()
    {
        return (uint)Interlocked.Increment(ref _nextId);
    }

    /// <summary>
    /// Holds addresses registered through AddRemoteController mapped to their ids; only these
    /// addresses are polled and purged by OnTimer.
    /// </summary>
    private Dictionary<string, uint> _remoteControllers = new Dictionary<string, uint>();
    private Dictionary<uint, RobNetscanController> _infos = new Dictionary<uint, RobNetscanController>();
    /// <summary>
    /// Holds the UTC time of the last well-formed message from each sender address, whatever its
    /// type, keyed by address string.
    /// </summary>
    private Dictionary<string, DateTime> _lastComm = new Dictionary<string, DateTime>();

    public readonly ObservableCollection<RobControllerInfo> Controllers = new ObservableCollection<RobControllerInfo>();

    public RobApi1DirectNetscanClient()
    {
        var localBroadcastAddresses = new List<IPAddress>();
        // Only interfaces that are up and not loopback are used, and only their IPv4 unicast
        // addresses.
        foreach (var ni in NetworkInterface.GetAllNetworkInterfaces()
                     .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                  ni.OperationalStatus == OperationalStatus.Up))
        {
            foreach (var unicastAddress in ni.GetIPProperties().UnicastAddresses)
            {
                if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    var ipAddress = BitConverter.ToInt32(unicastAddress.Address.GetAddressBytes(), 0);
                    var ipMask = BitConverter.ToInt32(unicastAddress.IPv4Mask.GetAddressBytes(), 0);
                    var broadcastAddress = new IPAddress(BitConverter.GetBytes(ipAddress | ~ipMask));
                    localBroadcastAddresses.Add(broadcastAddress);
                    Console.WriteLine($"Netscan added broadcast {broadcastAddress}");
                }
            }
        }

        if (!localBroadcastAddresses.Any())
        {
            Console.WriteLine($"Netscan did not find any broadcast interfaces");
        }

        // Reciever
        Task.Run(async () =>
        {
            try
            {
                // Replies to the broadcasts arrive on the response port, which this long-lived
                // socket is bound to; it is stored so Dispose can close it.
                using var client = new UdpClient(DefaultNetScanResponsePort);
                _receiver = client;
                while (!_disposed)
                {
                    await RecieveBroadcastMessage(client);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one raised when Dispose closes the socket, ends the
                // loop and is only logged, so broadcast replies stop being received after that.
                InternalLoggerHelper.AddToRobApiLog($"Broadcast reciever just crashed:{ex}");
            }
        });

        // Scanner 
        using (var sender = new UdpClient())
        {
            // Each interface's broadcast address gets one WhoIsThere on the request port; replies
            // come in through the receiver loop above.
            sender.EnableBroadcast = true;
            localBroadcastAddresses.ForEach(addr =>
                sender.SendAsync(WhoIsThereMessage, WhoIsThereMessage.Length,
                    new IPEndPoint(addr, DefaultNetScanRequestPort)));
        }

        // A due time of 0 runs the first poll at once, and then it runs every 20 s.
        _timer = new Timer(_ => OnTimer(), null, 0, NetScanPollingInterval); // every polling interval
    }

    private void OnTimer()
    {
        // An address counts as stale when its last message is older than 30 s, for example a
        // message at 12:00:00 is stale at a poll after 12:00:30.
        var minLastCommTime = DateTime.UtcNow.AddMilliseconds(-NetScanTimeBeforePurge);
#pragma warning disable CS4014
        // Check if any of connections has timed out
        KeyValuePair<string, uint>[] remoteControllers;
        // The map is copied under its lock so it can be walked while AddRemoteController adds
        // entries.
        lock (_remoteControllers)
            remoteControllers = _remoteControllers.ToArray();
        foreach (var remoteController in remoteControllers)
        {
            var ipAddress = remoteController.Key;
            lock (Controllers)
            {
                var existingController =
                    Controllers.FirstOrDefault(x => x.IPAddress.Equals(ipAddress, StringComparison.Ordinal));
                lock (_lastComm)
                    if (_lastComm.TryGetValue(ipAddress, out var time))
                        if (time < minLastCommTime)
                            Controllers.Remove(existingController); // Remove old connection

                // Send poll
                if (IPAddress.TryParse(ipAddress, out var addr))
                {
                    // The poll runs without being awaited. Its receive gives up after one polling
                    // interval, so a controller that never answers does not leave that task waiting.
                    _ = Task.Run(async () => await PollRemoteController(addr, existingController));
                }
            }
        }
#pragma warning restore CS4014
    }

    /// <summary>
    /// Sends WhoIsThere when no displayed entry exists for the address yet and AreYouAlive
    /// otherwise, to the static port. It waits for one reply on the same ephemeral socket and hands
    /// it to HandleNetscanMessage.
    /// </summary>
    private async Task PollRemoteController(IPAddress addr, RobControllerInfo existingController)
    {
        using (var udpClient = new UdpClient())
        {
            var remote = new IPEndPoint(addr, DefaultNetscanStaticPort);
            if (existingController == null) // Never heard from it, ask who is there
                await udpClient.SendAsync(WhoIsThereMessage, WhoIsThereMessage.Length, remote);
            else
                await udpClient.SendAsync(AreYouAliveMessage, AreYouAliveMessage.Length, remote);
            var receiveTask = udpClient.ReceiveAsync();
            // When no reply arrives within one polling interval the method returns and the socket
            // is disposed, which ends the pending receive.
            if (await Task.WhenAny(receiveTask, Task.Delay(NetScanPollingInterval)) != receiveTask)
                return;
            var result = await receiveTask;
            var message = System.Text.Encoding.ASCII.GetString(result.Buffer);
            HandleNetscanMessage(message, result.RemoteEndPoint.Address.ToString());
        }
    }

    /// <summary>
    /// Runs one iteration of the receiver loop: it waits for a single datagram and parses it with
    /// its sender's address.
    /// </summary>
    private async Task RecieveBroadcastMessage(UdpClient client)
    {
        var result = await client.ReceiveAsync();
        var message = System.Text.Encoding.ASCII.GetString(result.Buffer);
        var ipAddress = result.RemoteEndPoint.Address.ToString();
        HandleNetscanMessage(message, ipAddress);
    }

    /// <summary>
    /// Returns an existing id when the address is already registered or already known from a
    /// received message. Otherwise it reserves a fresh id with a null info, so GetAllNetscanIds
    /// includes it before any reply. Lock order is the registered-address map first and then the
    /// info map.
    /// </summary>
    public uint AddRemoteController(string ipAddress)
    {
        lock (_remoteControllers)
        {
            if (_remoteControllers.TryGetValue(ipAddress, out var netscanId))
                return netscanId;

            lock (_infos)
            {
                var match = _infos.Where(kvp => kvp.Value?.IPAddress == ipAddress);
                if (match.Any())
                {
                    var entry = match.First();
                    return entry.Key;
                }

                netscanId = GetNextNetscanId();
                _remoteControllers.Add(ipAddress, netscanId);
                _infos.Add(netscanId, null); // claim the slot
                return netscanId;
            }
        }
    }

    /// <summary>
    /// Ids reserved by AddRemoteController are included even while their info is still null.
    /// </summary>
    public uint[] GetAllNetscanIds()
    {
        lock (_infos)
        {
            return _infos.Keys.ToArray();
        }
    }

    public RobCtrlAvailability GetControllerAvailability(uint netscanId)
    {
        throw new NotSupportedException();
    }

    public uint GetNetscanIdFromSystemId(string systemId)
    {
        uint result = 0;
        lock (_infos)
        {
            try
            {
                // SingleOrDefault throws when several entries share the SystemId. That exception
                // is caught below, and the method then returns 0, the same value as for no match.
                var kvp = _infos.SingleOrDefault(kvp => kvp.Value?.SystemId == systemId);
                if (kvp.Key != 0)
                        result = kvp.Key;
            }
            catch(Exception ex)
            {
                Console.WriteLine($"SystemId {systemId} was not found in the dictionary: " + ex.Message);
            }
        }

        return result;
    }

    public uint GetNetscanIdFromUrl(string url)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Registered addresses win; otherwise the received entries are searched by IPAddress. A result
    /// of 0 means the address is unknown.
    /// </summary>
    private uint GetNetscanIdFromIpAddress(string ipAddress)
    {
        uint result = 0;
        lock (_remoteControllers)
        {
            if (_remoteControllers.TryGetValue(ipAddress, out result))
                return result;
            return _infos.SingleOrDefault(kvp => kvp.Value?.IPAddress == ipAddress).Key;
        }
    }

    private void HandleNetscanMessage(string message, string ipAddress = null)
    {
        // 01234567890123456789 ..
        // Netscan;39;001;0b;000; ..
        var parts = message.Split(';');
        // A message is accepted only when it has the tag, a hex length equal to the whole string's
        // length, and a hex type. Anything else is ignored without updating the last-contact time.
        if (parts.Length >= 3 && parts[0].Equals("Netscan", StringComparison.Ordinal) &&
            int.TryParse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var size) &&
            size == message.Length &&
            int.TryParse(parts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var type))
        {
            lock (_lastComm)
                _lastComm[ipAddress] = DateTime.UtcNow;
            var netscanType = (NetscanMessageType)type;
            // Only HereIam and IamAlive carry controller parameters; other accepted types only
            // refresh the last-contact time.
            if (netscanType == NetscanMessageType.HereIam || netscanType == NetscanMessageType.IamAlive)
            {
                var parameters = new Dictionary<NetscanParameterType, string>();
                if (ipAddress != null)
                {
                    // The sender's address is added first. Because later duplicates are skipped,
                    // an IPAddress parameter (hex e) inside the message never overrides it.
                    parameters.Add(NetscanParameterType.NetScanParameterTypeIPAddress,
                        ipAddress);
                }

                for (var i = 3; i < parts.Length; i++)
                {
                    // Each field after the type is "hexKey:value", split at the first ':' so
                    // values may contain colons. For example "3:MySystem" gives SystemName. Fields
                    // without a colon or with a non-hex key are skipped.
                    var pp = parts[i].Split(new[] { ':' }, 2);
                    if (pp.Length == 2 && int.TryParse(pp[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                            out var netscanParameterType))
                    {
                        var key = (NetscanParameterType)netscanParameterType;
                        if (!parameters.ContainsKey(key))
                            parameters.Add(key, pp[1]);
                    }
                }

                var systemId = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeSystemID, out var val)
                    ? val
                    : string.Empty;
                var netscanId = GetNetscanIdFromIpAddress(ipAddress);
                // A sender that is neither registered nor already known gets a new id here.
                if (netscanId == 0)
                {
                    netscanId = GetNextNetscanId();
                }

                var info = CreateControllerInfo(parameters, netscanId);

                lock (_infos)
                {
                    // The entry is replaced on every message, so it always reflects the latest
                    // reply, and a null slot reserved by AddRemoteController is filled.
                    _infos[netscanId] = info;
                }

                lock (Controllers)
                {
                    // Controllers is matched by SystemId, not by address, and an existing entry is
                    // left unchanged. Only the first reply for a system adds a RobControllerInfo.
                    if (
                        Controllers.FirstOrDefault(c => c.SystemId.Equals(systemId, StringComparison.Ordinal)) == null)
                    {
                        // New entry
                        var iinfo = GetControllerInfoFromNetscanId(netscanId);
                        var newController = new RobControllerInfo();
                        newController.Update(iinfo);
                        Controllers.Add(newController);
                    }
                }

                InternalLoggerHelper.AddToRobApiLog(string.Format("** Added {0} **", info));
            }
        }
    }

    private static RobNetscanController CreateControllerInfo(Dictionary<NetscanParameterType, string> parameters,
        uint netscanId)
    {
        var info = new RobNetscanController();
        if (parameters != null)
        {
            info.SystemId = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeSystemID, out var val)
                ? val
                : string.Empty;
            info.NetscanId = netscanId;
            info.SystemName = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeSystemName, out val)
                ? val
                : string.Empty;
            info.ControllerName = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCtrlName, out val)
                ? val
                : string.Empty;
            info.HostName = "?";
            info.IPAddress = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeIPAddress, out val)
                ? val
                : string.Empty;
            info.Type = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCtrlType, out val) &&
                        Enum.TryParse(val, out RobCtrlType result)
                ? result
                : RobCtrlType.RC;
            info.VCSystemPath = "?";
            info.CompatibilityRevision = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCompatibilityRevision, out val) &&
                                            uint.TryParse(val, out var result2)
                ? result2
                : 0;
            info.RobotWareVersion =
                parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeMajorVersion, out val) &&
                int.TryParse(val, out var a) &&
                parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeMinorVersion, out val) &&
                int.TryParse(val, out var b) &&
                parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeRevision, out val) &&
                int.TryParse(val, out var c)
                    ? new Version(a, b, 0, c)
                    : new Version(0, 0, 0, 0);
            info.CtrlId = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCtrlID, out val)
                ? val
                : string.Empty;
            info.MacAddress = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeMACAddress, out val)
                ? val
                : string.Empty;
            // Only a level value of exactly 1 gives SystemLevel; any other value, or none, gives
            // BootLevel.
            info.Level = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCtrlLevel, out val) &&
                         int.TryParse(val, out var x) && x == 1
                ? RobCtrlLevel.SystemLevel
                : RobCtrlLevel.BootLevel;
            info.Availability = RobCtrlAvailability.CtrlAvailable;
            info.VersionName =
                parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeVersionName, out val) ? val : string.Empty;
            info.RobApi1PortNumber = parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeCommPortNumber,
                out val) && int.TryParse(val, out var y)
                ? y
                : 0;
            info.RobApi2PortNumber =
                parameters.TryGetValue(NetscanParameterType.NetScanParameterTypeRobAPI2CommPortNumber, out val) &&
                int.TryParse(val, out var z)
                    ? z
                    : 0;
        }

        return info;
    }

    /// <summary>
    /// Returns null both for an unknown id and for one reserved by AddRemoteController that has had
    /// no reply yet.
    /// </summary>
    public IRobNetscanController GetControllerInfoFromNetscanId(uint netscanId)
    {
        lock (_infos)
            if (_infos.TryGetValue(netscanId, out var info))
                return info;

        return null;
    }

    /// <summary>
    /// Drops reserved ids whose info is still null.
    /// </summary>
    public IRobNetscanController[] GetAllControllerInfos()
    {
        return GetAllNetscanIds()
            .Select(id => GetControllerInfoFromNetscanId(id))
            .Where(info => info != null)
            .ToArray();
    }

    public void Dispose()
    {
        _timer?.Dispose();
        // The receive loop checks this flag only after a datagram arrives, so its socket is
        // closed as well to end a pending ReceiveAsync.
        _disposed = true;
        _receiver?.Dispose();
    }
}
