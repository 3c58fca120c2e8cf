/*
 * Fakes a RobotWare controller for unit tests by answering RobAPI commands from an in-memory
 * table. The first read of Connection points RobApiSetup.LocalContext at a test context, then
 * connects and logs in synchronously; commands then reach SendCommand, which returns a result
 * registered with SetResult or loaded by LoadTraceFile, else a built-in default or an empty
 * string. RobCommServerTest forwards to that method and completes each call synchronously, while
 * the netscan, file transfer and RobTestSupport helpers return fixed values. Results are keyed by
 * command, URL, property and arguments joined with "|", matched without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.TestSupport
{
    /// <summary>
    /// Use this class to create a RobotWare controller mock for unit testing
    /// </summary>
    public class RobControllerMock
    {
        public RobControllerMock()
        {
        }
        
        /// <summary>
        /// Connects lazily; the first read changes the process-wide RobApiSetup.LocalContext, so
        /// other code sharing it sees the test context from then on.
        /// </summary>
        public RobControllerConnection Connection
        {
            get
            {
                if (_conn == null)
                    Connect();
                return _conn;
            }
        }

        /// <summary>
        /// Blocks with .Result and .Wait(), so a failure surfaces from the Connection getter as an
        /// AggregateException; the controller name is a fresh GUID string each time.
        /// </summary>
        private void Connect()
        {
            RobApiSetup.LocalContext = new RobApiTestContext(this);
            _conn = RobControllerConnection.Connect(Guid.NewGuid().ToString(), true).Result;
            _conn.Login(RobCredentials.DefaultLocal).Wait();
        }

        /// <summary>
        /// Register a result to be returned for the specific command and arguments
        /// </summary>
        /// <param name="cmd">get/action/set</param>
        /// <param name="url">sub URL or full URL</param>
        /// <param name="prop">prop, command or method</param>
        /// <param name="args">arguments</param>
        /// <param name="result">result string to return (already URL encoded)</param>
        public void SetResult(string cmd, string url, string prop, string args, string result)
        {
            // A later call with the same key, ignoring case, overwrites the earlier result.
            var key = BuildKey(cmd, url, prop, args);
            _results[key] = result;
        }

        // This will be called from RobApiTestContext and RobApiTestContextDirect for all commands
        internal string SendCommand(string cmd, string url, string prop, string args)
        {
            // Determine if this is a read-only command
            bool isGetCommand = string.Equals(cmd, "get", StringComparison.OrdinalIgnoreCase);

            // Build the full key to identify the command
            var key = string.Join("|", cmd, url, prop, args);
            // Registered results win over the built-in defaults below.
            if (_results.TryGetValue(key, out var result))
                return result;

            // Built in commands/defaults
            switch (prop)
            {
                case "SearchSymbols":
                    return "15;0;0;1";

                case "LogonUser":
                    return "-Uid 1";

                case "CurrentMaster2":
                    return isGetCommand ? "-status NoMaster" : "";

                case "VTState":
                    return isGetCommand ? "-VTState FreeRun" : "";

                case "LoadModule":
                    return "-NewModuleName Foo";

                case "TextRange":
                    return isGetCommand ? "-Head 0,0;0,0;0;0;MODULE Module1\nENDMODULE" : "";

                case "BreakpointList":
                    return "-noelts,all,mark,cc 0,1,0,0";
            }

            // Any other unregistered command succeeds with an empty result.
            return "";
        }

        /// <summary>
        /// Build a key for the results cache, can be parsed with ParseKey to get the tokens
        /// </summary>
        private string BuildKey(string cmd, string url, string prop, string args)
        {
            // The URL gets a "/" and a Guid value in front, and the four parts are joined with "|"
            // in the order command, URL, property, arguments.
            return string.Join("|", cmd, $"/{new Guid()}{url}", prop, args);
        }

        /// <summary>
        /// Pairs SendCommand and CommandResponse lines by their bracketed command number and turns
        /// each command that has a response into a result entry; entries already present, from
        /// SetResult or an earlier load, are kept.
        /// </summary>
        public void LoadTraceFile(string filename)
        {
            var cmds = new Dictionary<int, string>();
            var res = new Dictionary<int, string>();

            // Open the file
            try
            {
                // A missing file throws FileNotFoundException, which is not caught here and leaves
                // the method.
                using (var sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
                {
                    string s = sr.ReadLine();
                    while (s != null)
                    {
                        // SendCommand [288] cmd: Get url: RAPID/TASK/T_ROB1/BP/MODULE prop: TextRange args: -Index1 0 -Index2 12 tid: 143
                        if (s.StartsWith("SendCommand"))
                        {
                            ParseSendCommand(s, out int commandNumber, out string commandStr);
                            // A repeated command number makes Add throw ArgumentException, and so
                            // does a malformed line, since Substring's ArgumentOutOfRangeException
                            // derives from it; reading stops but what was gathered is still used.
                            // A non-numeric number throws FormatException out of the method.
                            cmds.Add(commandNumber, commandStr);
                        }
                        // CommandResponse [288] Result: Rapid/TASK/T_ROB1/BP/MODULE data: Head=0%2c0%3b0%2c0%3b12%3b0%3b%250aMODULE+Module1%250a%250aENDMODULE tid: 66
                        else if (s.StartsWith("CommandResponse"))
                        {
                            ParseCommandResponse(s, out int commandNumber, out string resultStr);
                            res.Add(commandNumber, resultStr);
                        }

                        s = sr.ReadLine();
                    }
                }
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            // Add the commands to _results
            foreach (var cmd in cmds)
            {
                var cmdStr = cmd.Value;

                // A command whose response never appears in the file is dropped.
                if (res.TryGetValue(cmd.Key, out var resStr))
                {
                    // Already registered? Then keep the existing result
                    if (!_results.ContainsKey(cmdStr))
                    {
                        _results.Add(cmd.Value, resStr);
                    }

                }
            }
        }

        void ParseSendCommand(string s, out int commandNumber, out string commandStr)
        {
            // SendCommand [288] cmd: Get url: RAPID/TASK/T_ROB1/BP/MODULE prop: TextRange args: -Index1 0 -Index2 12 tid: 143
            var indexCmd = s.IndexOf("cmd:");
            var indexUrl = s.IndexOf("url:");
            var indexProp = s.IndexOf("prop:");
            var indexArgs = s.IndexOf("args:");
            var indexTid = s.IndexOf("tid:");

            // Arguments run up to "tid:" when present, otherwise to the end of the line.
            var indexLast = indexTid >= 0 ? indexTid : s.Length;

            commandNumber = ParseCommandNumber(s);
            // Each field is the trimmed text between its label and the next; the sample line gives
            // 288, Get, RAPID/TASK/T_ROB1/BP/MODULE, TextRange and -Index1 0 -Index2 12. Labels
            // out of this order give a negative length and Substring throws.
            var cmd = s.Substring(indexCmd + 4, indexUrl - indexCmd - 4).Trim();
            var url = s.Substring(indexUrl + 4, indexProp - indexUrl - 4).Trim();
            var prop = s.Substring(indexProp + 5, indexArgs - indexProp - 5).Trim();
            var args = s.Substring(indexArgs + 5, indexLast - indexArgs - 5).Trim();

            commandStr = BuildKey(cmd, url, prop, args);
        }

        void ParseCommandResponse(string s, out int commandNumber, out string resultStr)
        {
            // CommandResponse [288] Result: Rapid/TASK/T_ROB1/BP/MODULE data: Head=0%2c0%3b0%2c0%3b12%3b0%3b%250aMODULE+Module1%250a%250aENDMODULE tid: 66

            commandNumber = ParseCommandNumber(s);

            // Skips past "data:"; the result is stored as logged, still URL-encoded, which is the
            // form SetResult expects.
            var indexData = s.IndexOf("data:") + 5;
            var indexTid = s.IndexOf("tid:");
            var len = indexTid >= 0 ? indexTid - indexData : s.Length - indexData;

            resultStr = s.Substring(indexData, len).Trim();
        }

        int ParseCommandNumber(string str)
        {
            // cmd is of form: [123] $who
            var indexOpen = str.IndexOf('[') + 1;
            var indexClose = str.IndexOf(']');
            // Reads the text between the first '[' and the first ']', e.g. "[288]" gives 288.
            return int.Parse(str.Substring(indexOpen, indexClose-indexOpen));
        }

        /// <summary>
        /// Keys compare case-insensitively, so get and Get with the same URL, property and
        /// arguments share one entry.
        /// </summary>
        private readonly Dictionary<string, string> _results = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private RobControllerConnection _conn;
    }
    
    /// <summary>
    /// Emulation of a communication server.
    /// </summary>
    internal class RobCommServerTest : IRobCommServer
    {
        RobControllerMock _mock;
        /// <summary>
        /// Last subscription cookie handed out; starting at 0 makes the first Subscribe return 1.
        /// </summary>
        int _nextSub = 0;

        public RobCommServerTest(RobControllerMock mock)
        {
            _mock = mock;
        }

        /// <summary>
        /// Completes on the caller's thread with status 0 and the mock's answer; uid and timeout
        /// are ignored.
        /// </summary>
        public void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout)
        {
            // Get the result
            var res = _mock.SendCommand(cmd, url, prop, args); 

            completeAction(new RobApiResult(0, res));
        }

        public int GetMaxMessageSize(uint uid)
        {
            // The emulation sets no message size limit.
            return Int32.MaxValue;
        }

        public void Unsubscribe(uint uid, Action<RobApiResult> completeAction, uint cookie, bool throwOnFail)
        {
            // Reports success for any cookie.
            completeAction(new RobApiResult(0, ""));
        }
        
        public Task DisposeAsync(uint uid)
        {
            return Task.FromResult<object>(null);
        }

        public void Connect()
        {
            // Nothing to do
        }

        // Not supported
        public void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop, string propArg, ref int proxy)
        {
            throw new NotImplementedException();
        }
        // Not supported
        public void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the built in login credentials.
        /// </summary>
        /// <returns>The built in credentials. Returns null when there is no built in login.</returns>
        public RobCredentials GetBuiltinCredentials()
        { 
            return null;
        }

        public uint Subscribe(uint uid, Action<RobApiResult> completeAction, string url, uint subscriptionType, uint pollTime,
            string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> callback)
            
        {
            // Called from one thread, successive subscriptions get 1, 2, 3 and so on.
            Interlocked.Increment(ref _nextSub);
            return (uint)_nextSub;
        }
    }

    /// <summary>
    /// Mock class for network scan services
    /// </summary>
    internal class RobPlatformNetscanTest : IRobNetscanProvider
    {
        /// <summary>
        /// Does nothing
        /// </summary>
        public uint GetNetscanIdFromSystemId(string systemId)
        {
            // Every system ID maps to netscan id 1.
            return 1;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public uint GetNetscanIdFromUrl(string url)
        {
            return 1; 
        }
        public uint AddRemoteController(string ipAddress)
        {
            return 1;
        }

        public uint[] GetAllNetscanIds()
        {
            // Three fixed IDs, each expanded by GetAllControllerInfos into a controller built by
            // RobTestSupport.
            return new uint[] { 1, 2, 3 };
        }

        public IRobNetscanController GetControllerInfoFromNetscanId(uint netscanId)
        {
            return RobTestSupport.GetControllerInfoInternal(netscanId);
        }

        public IRobNetscanController[] GetAllControllerInfos()
        {
            return GetAllNetscanIds().Select(id => GetControllerInfoFromNetscanId(id)).ToArray();
        }

        public RobCtrlAvailability GetControllerAvailability(uint netscanId)
        {
            return RobCtrlAvailability.CtrlAvailable;
        }
    }
    
    
    /// <summary>
    /// Mock class for file services
    /// </summary>
    internal class RobFileTransferTest : IRobFileTransfer
    {
        /// <summary>
        /// Only PutText and the one-argument DeleteFile succeed, as already completed tasks; every
        /// other member throws NotImplementedException.
        /// </summary>
        public RobControllerConnection Connection => throw new NotImplementedException();

        public Task<string> GetText(string remoteFile, Encoding encoding = null) => throw new NotImplementedException();

        public Task<byte[]> GetBytes(string remoteFile) => throw new NotImplementedException();

        public Task<byte[]> GetBytes(string remoteFile, int numBytes) => throw new NotImplementedException();

        public Task<Stream> GetStream(string remoteFile) => throw new NotImplementedException();

        public Task PutText(string remoteFile, string text, Encoding encoding) => Task.FromResult(0);

        public Task DeleteFile(string remoteFile) => Task.FromResult(0);

        public Task DeleteFile(string remoteFile, System.Threading.CancellationToken ct) => throw new NotImplementedException();

        public Task RemoveDirectory(string remotePath, System.Threading.CancellationToken ct) => throw new NotImplementedException();

        public Task RemoveDirectoryRecursive(string remotePath) => throw new NotImplementedException();

        public Task RemoveDirectoryRecursive(string remotePath, System.Threading.CancellationToken ct) => throw new NotImplementedException();

        public Task<RobFileInfo[]> ListDirectory(string remoteDir) => throw new NotImplementedException();

        public Task<RobFileInfo[]> ListDirectory(string remoteDir, string searchPattern) => throw new NotImplementedException();

        public Task<RobFileInfo[]> ListDirectory(string remoteDir, System.Threading.CancellationToken ct, string searchPattern) => throw new NotImplementedException();

        public Task CreateDirectory(string remotePath) => throw new NotImplementedException();

        public Task RenameFile(string remotePath, string newName) => throw new NotImplementedException();

        public Task<bool> FileExists(string remoteFile) => throw new NotImplementedException();

        public Task<bool> DirectoryExists(string remotePath) => throw new NotImplementedException();

        public Task CopyFile(string sourcePath, string destPath) => throw new NotImplementedException();

        public Task CopyDirectory(string sourcePath, string destPath) => throw new NotImplementedException();

        public bool IsValidName(string name) => throw new NotImplementedException();

        public Task PutBytes(string remoteFile, byte[] data) => throw new NotImplementedException();

        public PathError CheckPath(string name, bool isFile) => throw new NotImplementedException();
    }

    /// <summary>
    /// Test support functionality
    /// </summary>
    public static class RobTestSupport
    {
        /// <summary>
        /// Reads a configuration domain through the connection's Configuration object using
        /// CfgLoadHelper.
        /// </summary>
        public static Task<byte[]> GetConfigDataBytes(RobControllerConnection conn, string cfgDomain, RobCfgSaveMode mode) 
            => CfgLoadHelper.GetConfigDomainBytes(conn.Configuration, cfgDomain, mode);

        public static RobMediaVersion CreateMediaVersion(uint major, uint minor, uint build, uint rev, uint subrev) => 
            new RobMediaVersion() 
            { 
                Major = major,
                Minor = minor,
                Build = build,
                Revision = rev,
                SubRevision = subrev
            };

        /// <summary>
        /// Builds an exception from the given HRESULT and message with a null third argument.
        /// </summary>
        public static RobApiException CreateRobApiException(int hr, string msg) => new RobApiException(hr, msg, (string)null);

        public static RobControllerInfo GetControllerInfo()
        {
            // Update with all data
            var ctrlInfo = new RobControllerInfo();
            // Uses netscan id 0, so the result carries the same fixed values as
            // GetControllerInfoInternal.
            ctrlInfo.Update(GetControllerInfoInternal(0));
            return ctrlInfo;
        }

        /// <summary>
        /// Test support: get controller information. NOT for production code!
        /// </summary>
        internal static IRobNetscanController GetControllerInfoInternal(uint netscanId)
        {
            // Gives the same fixed controller description for any id except NetscanId, which
            // echoes the argument; RobotWareVersion parses to 5.60.0.0.
            return new RobNetscanController()
            {
                NetscanId = netscanId,
                CtrlId = "CTRL-ID",
                SystemId = new Guid().ToString(),
                SystemName = "SYS-NAME",
                Type = RobCtrlType.RC,
                LocationType = RobCtrlLocation.Local,
                ControllerName = "CTRL-NAME",
                HostName = "localhost",
                MacAddress = "",
                CompatibilityRevision = 0,
                Level = RobCtrlLevel.SystemLevel,
                Availability = RobCtrlAvailability.CtrlAvailable,
                VCSystemPath = "VC-PATH",
                IPAddress = "0.0.0.0",
                RobotWareVersion = Version.Parse("5.60.0.0")
            };
        }
    }
}
