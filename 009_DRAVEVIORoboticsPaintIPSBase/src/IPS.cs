using System;
using System.Net;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.IPS.CommandClient;

using Log = DRAVEVIO.Robotics.Paint.Logging.Log;
using Severity = DRAVEVIO.Robotics.Paint.Logging.Log.Severity;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// Represents a connection to an IPS-instance.
    /// The IPS is a run-time added feature of FlexPaint.
    /// </summary>
    public class IPS : IDisposable
    {

        /// <summary>
        /// Device cache shared by Devices and GetDevicesOfType; its Dirty flag makes the next
        /// Devices read re-query the server, and it also serves as the lock object for that
        /// refresh.
        /// </summary>
        private KeyList<Device> m_IPSDevices = new KeyList<Device>();
        /// <summary>
        /// Stays -1 until a version query succeeds; filled together with _version by get_version.
        /// </summary>
        private int _protocolVersion = -1;

        public event ConnectionChangedDelegate OnConnectionChanged;
        public event IPSReadyStateChangedDelegate OnIPSReadyStateChanged;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="host">IP-adress to the IPS server</param>
        public IPS(IPAddress host)
            : this(host, true)
        {            
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="host">IP-adress to the IPS server</param>
        /// <param name="autostart">Set to true to let this object to connect to the IPS server asynchronously</param>
        public IPS(IPAddress host, bool autostart)
        {
            // With autostart true the client connects asynchronously, so Connected and IsIPSReady
            // may still be false right after construction.
            _userCommandClient = new UserCommandClient(host, autostart);
            _userCommandClient.ConnectionChanged += _userCommandClient_ConnectionChanged;
            _userCommandClient.IPSReadyStateChanged += _userCommandClient_IPSReadyStateChanged;
        }

        internal UserCommandClient UserCommandClient
        {
            get { return _userCommandClient; }
        }

        /// <summary>
        /// this property is true when a connection on the IPS
        /// server is established and the IPS-license is set correct.
        /// </summary>
        public bool IsIPSReady
        {
            get {return _userCommandClient.IsIPSReady;}
        }

        private string Name
        {
            get
            {
                return "IPS:" + Address;
            }
        }

        private void _userCommandClient_ConnectionChanged(UserCommandClient sender)
        {
            bool connected = _userCommandClient.Connected;
            if (connected)
            {
                Log.Msg(Severity.Debug, Name, "Connection established");
            }
            else
            {
                Log.Msg(Severity.Warning, Name, "Connection lost");
            }

            // On every new connection the cached version and device list are dropped so they are
            // re-read from the server that is now connected. The unit table is fetched only if
            // none was loaded before, since UpdateCache does nothing once it exists.
            if (connected)
            {
                _version = null;
                m_IPSDevices.Dirty = true;
                UnitTranslater.UpdateCache(_userCommandClient);
            }

            // Raised after the caches are invalidated, so handlers that read Version or Devices
            // get fresh data.
            if (OnConnectionChanged != null) 
                OnConnectionChanged(this);
        }

        private void _userCommandClient_IPSReadyStateChanged(UserCommandClient sender)
        {
            if (OnIPSReadyStateChanged != null) 
                OnIPSReadyStateChanged(this);
        }
        /// <summary>
        /// Disposes this object and the connection.
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached before the client is disposed so a late client event cannot
            // reach this object after its fields are nulled. After Dispose, only Connected
            // tolerates the null client; other members dereference it.
            _userCommandClient.IPSReadyStateChanged -= _userCommandClient_IPSReadyStateChanged;
            _userCommandClient.ConnectionChanged -= _userCommandClient_ConnectionChanged;
            _userCommandClient.Dispose();
            _userCommandClient = null;
            m_IPSDevices = null;
        }

        /// <summary>
        /// Gets the IP-adress to the IPS server.
        /// </summary>
        public override string ToString()
        {
            return Address.ToString();
        }
        private UserCommandClient _userCommandClient;

        private Version _version;

        /// <summary>
        /// Gets the IP-Adress to the IPS server.
        /// </summary>
        public IPAddress Address
        {
            get
            {
                return _userCommandClient.Address;
            }
        }

        /// <summary>
        /// Indicates if the connection is up
        /// </summary>
        public bool Connected
        {
            get { return _userCommandClient != null && _userCommandClient.Connected; }
        }

        /// <summary>
        /// Retrieves the version number of the IPS server.
        /// This method will connect and disconnect to the host if needed
        /// </summary>
        /// <param name="host"> The host </param>
        public static Version GetVersion(IPAddress host)
        {
            // Uses a separate, non-autostarting client so the check does not disturb any existing
            // IPS instance. It returns null when the connect attempt does not succeed.
            UserCommandClient client = new UserCommandClient(host, false);
            client.Connect();
            if (!client.Connected) return null;
            Version t = client.Version;
            if (client.Connected) client.Disconnect();
            return t;
        }

        /// <summary>
        /// finds out if the IP address to the host is running an IPS server.
        /// This method will connect and disconnect to the host if needed
        /// </summary>
        /// <param name="host">The host</param>
        /// <param name="protocolVersion">The protocol version of IPS. -1 if not an IPS server</param>
        /// <param name="ipsVersion">The version of the IPS-server. 0.0.0.0 if not an IPS server</param>
        public static bool IsHostIPS(IPAddress host, ref int protocolVersion, ref System.Version ipsVersion)
        {
            UserCommandClient client = new UserCommandClient(host, false);
            try
            {
                client.Connect();
                if (!client.Connected) return false;
                return get_version(client, ref protocolVersion, ref ipsVersion);
            }
            finally
            {
                if (client.Connected) client.Disconnect();
                client.Dispose();
            }
            
        }

        /// <summary>
        /// The reply to "ips ic 10" is expected as five space-separated integers: the protocol
        /// version, then the four parts of the server version. For example "3 5 1 0 12" gives
        /// protocol 3 and version 5.1.0.12. Fewer fields or non-numeric text throw rather than
        /// return false. On a null reply both ref values are left untouched.
        /// </summary>
        private static bool get_version(UserCommandClient ucc, ref int protocolVersion, ref System.Version ipsVersion)
        {
            bool gotVersion = false;
            string reply = ucc.ExecuteCommand("ips ic 10");
            if (reply != null) 
            {
                string[] vstr = reply.Split(' ');
                protocolVersion = int.Parse(vstr[0]);
                ipsVersion = new System.Version(int.Parse(vstr[1]), int.Parse(vstr[2]), int.Parse(vstr[3]), int.Parse(vstr[4]));
                gotVersion = true;
            }
            return gotVersion;
        }

        
        /// <summary>
        /// Returns a list of devices (signal groups) that are of the specified type.
        /// Devices of type "my_special_signals  no_packet"
        /// is of the type "my_special_signals"
        /// </summary>
        /// <param name="typename">Type name of interrest</param>
        /// <returns></returns>
        public IList<Device> GetDevicesOfType(string typename)
        {
            List<Device> returnList = new List<Device>();
            String response1 = _userCommandClient.ExecuteCommand("ips ic 0 " + typename);
            // The server answers with one device name per line. Names not present in Devices are
            // skipped, so the result holds only devices for the connected MAC id.
            if (!string.IsNullOrEmpty(response1))
            {
                string[] str_ar_1 = response1.Split('\n');
                foreach (string s1 in str_ar_1)
                {
                    // Uses the Devices copy and looks each name up by exact, case-sensitive
                    // ToString match.
                    Device signalGroup = this.Devices[s1];
                    if (signalGroup != null)
                    {
                        returnList.Add(signalGroup);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Retrives the version number for the IPS (not the protocol version)
        /// </summary>
        public System.Version Version
        {
            get
            {
                // Both properties check only _version, so one query fills both values. If the
                // query fails, each read retries it.
                if (_version == null)
                {
                    get_version(_userCommandClient, ref _protocolVersion, ref _version);
                }
                return _version;
            }
        }


        /// <summary>
        /// Retrieves the protocol version number of the IPS server
        /// </summary>
        public int ProtocolVersion
        {
            get 
            {
                if (_version == null)
                {
                    get_version(_userCommandClient, ref _protocolVersion, ref _version);
                }
                return _protocolVersion;
            }
        }

        /// <summary>
        /// Retrives an array of the devices (signalsgroups) in the IPS
        /// </summary>
        public KeyList<Device> Devices
        {
            get
            {
                try
                {
                    lock (m_IPSDevices)
                    {
                        // The server is queried once for the general group list and once for
                        // groups addressed to the connected MAC id; both replies are joined line
                        // by line. Because of the "\n" concatenation, response1 is never null even
                        // when a command returns null.
                        if (m_IPSDevices.Dirty)
                        {
                            string response1 = _userCommandClient.ExecuteCommand("ips ic 0") + "\n" + UserCommandClient.ExecuteCommand("ips ic 0 " + _userCommandClient.ConnectedMacID.ToString());
                            if (response1 != null)
                            {
                                String[] _signalGroups = response1.Split('\n');
                                foreach (String signalGroupString in _signalGroups)
                                {
                                    // signal_groups response is name (" ") type (" ") no_packet (\n)
                                    String[] splitted = signalGroupString.Split(' ');
                                    // Each line must be "name type no_packet targetMac" (four
                                    // fields). Lines of any other shape and names already in the
                                    // list are ignored, so a refresh only appends and never
                                    // removes stale devices.
                                    if (splitted.Length == 4 && !string.IsNullOrEmpty(splitted[0]) && m_IPSDevices[splitted[0]] == null)
                                    {
                                        int targetMac = int.Parse(splitted[3]);
                                        // Only groups addressed to the MAC id of this connection
                                        // become Device objects.
                                        if (targetMac == _userCommandClient.ConnectedMacID)
                                        {
                                            Device signalGroup = new Device(this, splitted[0], int.Parse(splitted[1]), int.Parse(splitted[2]), targetMac);
                                            m_IPSDevices.Add(signalGroup);
                                        }
                                    }
                                }
                                // The list is marked clean only after the whole reply is parsed; a
                                // parse exception leaves Dirty set so the next read retries.
                                m_IPSDevices.Dirty = false;
                            }
                        }
                    }
                    // Callers get a shallow copy, so iterating it is not affected by a concurrent
                    // refresh. On any exception, null is returned instead.
                    return new KeyList<Device>(m_IPSDevices);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Obtains a device object for the device requested.
        /// </summary>
        /// <param name="name">Name of the device</param>
        /// <returns>Device object for use in this IPS object. Null if not found</returns>
        public Device FindDeviceByName(string name)
        {
            // Devices may return null after an error, which would throw here.
            foreach (Device sg in Devices)
            {
                // Unlike the KeyList indexer, this lookup ignores case.
                if (name.ToLower() == sg.Name.ToLower()) return sg;
            }
            return null;
        }


        private string m_pathToIndexFiles = null;
        /// <summary>
        /// Gets the path to the IPS index files 
        /// relative to the root-directory of the machine on which the IPS server is running.
        /// </summary>
        public string PathToIndexFiles
        {
            get
            {
                // A null reply is not cached, so the path is queried again on the next read;
                // callers see "" meanwhile.
                if (m_pathToIndexFiles == null)
                {
                    m_pathToIndexFiles = _userCommandClient.ExecuteCommand("ips ic 21 index");
                }
                return m_pathToIndexFiles != null ? m_pathToIndexFiles : "";
            }
        }


        /// <summary>
        /// Sends a free command to the IPS server.
        /// </summary>
        /// <param name="command">Command string</param>
        /// <param name="reply">Command response</param>
        /// <returns>true if sucessful else false</returns>
        public bool SendCommand(string command, out string reply)
        {
            return (_userCommandClient.SendCommand(command, out reply) == UserCommandClient.CmdResult.Success);
        }

        /// <summary>
        /// Sends a free command to the IPS server.
        /// </summary>
        /// <param name="command">Command string</param>
        public bool SendCommand(string command)
        {
            // Waits up to 10000 ms for the first reply and reports no status messages.
            return SendCommand(command, null, 10000);
        }
        /// <summary>
        /// Sends a free command to the IPS server.
        /// </summary>
        /// <param name="command">Command string</param>
        /// <param name="callback">delegate to use for status messages</param>
        /// <param name="receiveTimeout">Milisecond to wait for a first reply.</param>
        public bool SendCommand(string command, UserCommandClient.CommandStatusCallback callback, int receiveTimeout)
        {
            return (_userCommandClient.SendCommand(command, callback, receiveTimeout) == UserCommandClient.CmdResult.Success);
        }
    }
}
