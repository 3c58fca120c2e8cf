/*
 * Fakes a robot controller in memory so tests can drive a RobControllerConnection without
 * hardware. RobControllerMock registers a RobApiTestProvider as the only provider, then connects
 * and logs in using the empty GUID as the system id. The provider hands out RobCommServerTest
 * instances that pass every command back to the mock's SendCommand. There the command is answered
 * from results preloaded with SetResult or SetModuleResult, or from a few canned replies. The
 * netscan fake reports a fixed set of identical controllers, and RobTestSupport exposes some
 * internal members of the assembly to tests.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.TestSupport
{
	public class RobControllerMock
	{
		private RobControllerConnection _conn;
		/// <summary>
		/// Lookup keys are the command, url, property and args joined with "|", compared
		/// case-insensitively; registering the same key twice makes Dictionary.Add throw.
		/// </summary>
		private Dictionary<string, string> _results = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public RobControllerMock()
		{}

		/// <summary>
		/// The first read connects and logs in, which also replaces every provider registered in
		/// RobApiProviderManager with the test provider.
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

		private void Connect()
		{
			var prov = new RobApiTestProvider(this);
			// Clearing first leaves the test provider as the only one registered under
			// RobApiProviderManager.
			RobApiProviderManager.ClearProviders();
			RobApiProviderManager.AddProvider("Test", prov);

			// Blocking on Result and Wait works because the fake comm server completes Connect and
			// SendCommand before returning. Guid.Empty is the same system id that SetResult and
			// SetModuleResult put in front of urls.
			_conn = RobControllerConnection.Connect(Guid.Empty.ToString()).Result;
			_conn.Login(RobCredentials.DefaultLocal).Wait();
		}

		/// <summary>
		/// Tests pass the url without the system id, and it is prefixed here. For example,
		/// SetResult("Get", "/RAPID", "Value", "", "5") stores the key
		/// "Get|/00000000-0000-0000-0000-000000000000/RAPID|Value|".
		/// </summary>
		public void SetResult(string cmd, string url, string prop, string args, string result)
		{
			var id = string.Join("|", cmd, "/" + Guid.Empty.ToString() + url, prop, args);
			_results.Add(id, result);
		}

		public void SetModuleResult(string url, string moduleText)
		{
			// Builds the key for a whole-module TextRange read, from position 1,1 to -1,-1. The
			// stored reply puts five fixed fields in front of the module text.
			var id = "Get|/" + Guid.Empty.ToString() + url + "|TextRange|-BegPos 1,1 -EndPos -1,-1";
			_results.Add(id, "0,0;0,0;0;0;0;" + moduleText);
		}

		internal string SendCommand(string cmd, string url, string prop, string args)
		{
			// Here the url arrives as the connection sent it, already carrying the system id
			// prefix that SetResult added when it built its keys.
			var id = string.Join("|", cmd, url, prop, args);
			string result;
			if (_results.TryGetValue(id, out result))
				return result;
			// Trap some special cases
			switch (prop)
			{
				case "SearchSymbols":
					return "15;0;0;1";
				case "LogonUser":
					return "-Uid 1";
			}
			return "";
		}
	}

	class RobApiTestProvider : IRobApiProvider
	{
		private RobControllerMock _mock;
		private IRobNetscanProvider _netscan = new RobPlatformNetscanTest();
		private Dictionary<RobControllerConnection, RobControllerMock> _mocks = new Dictionary<RobControllerConnection, RobControllerMock>();

		public RobApiTestProvider(RobControllerMock mock)
		{
			_mock = mock;
		}

		public IRobCommServer CreateCommServer(string ipAddress, string systemId, RobCtrlType ctrlType, uint netscanId)
		{
			// Every comm server created shares the one mock, so all of them see the same preloaded
			// results.
			return new RobCommServerTest(_mock);
		}

		public IRobNetscanProvider GetNetscan()
		{
			return _netscan;
		}

		public IRobFileTransfer GetFileTransfer(RobControllerConnection conn, RobCredentials creds)
		{
			return new RobFileTransferTest();
		}

		public void ConnectionCreated(RobControllerConnection conn)
		{}

		public void Trace(string text)
		{}

		public RobLoginClientProperties GetLoginClientProperties()
		{
			return new RobLoginClientProperties("Test", "Test");
		}

		public string GetStackTrace()
		{
			return "";
		}
	}

	class RobCommServerTest : IRobCommServer
	{
		private RobControllerMock _mock;
		private int _nextSub;

		public RobCommServerTest(RobControllerMock mock)
		{
			_mock = mock;
		}

		public void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout)
		{
			var res = _mock.SendCommand(cmd, url, prop, args);
			// The callback runs synchronously with status 0 before this method returns, and the
			// reply is whatever the mock's lookup produced, possibly an empty string.
			completeAction(new RobApiResult(0, res, false));
		}

		public int GetMaxMessageSize(uint uid)
		{
			return int.MaxValue;
		}

		public Task<uint> Subscribe(uint uid, string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> callback)
		{
			// Subscription cookies start at 1 and increase by one on each call. The event callback
			// is never invoked, so subscribers receive no events.
			System.Threading.Interlocked.Increment(ref _nextSub);
			return Task.FromResult<uint>((uint)_nextSub);
		}

		public void SubscribeOnNetworkEvent(Action<RobEventData> callback)
		{
		}

		public Task Unsubscribe(uint uid, uint cookie, bool throwOnFail)
		{
			return Task.FromResult<object>(null);
		}

		public Task DisposeAsync(uint uid)
		{
			return Task.FromResult<object>(null);
		}

		public void Connect(uint uid, Action<RobApiResult> continuation, string ipAddress, RobCtrlType ctrlType)
		{
			// Connect always reports success synchronously, whatever address or controller type it
			// is given.
			continuation(new RobApiResult(0, "true", false));
		}

		public void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop, string propArg, ref int proxy)
		{
			throw new NotImplementedException();
		}

		public void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction)
		{
			throw new NotImplementedException();
		}
	}

	class RobPlatformNetscanTest : IRobNetscanProvider
	{
		public uint GetNetscanIdFromSystemId(string systemId)
		{
			return 1;
		}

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
			// These three ids all resolve, through GetControllerInfoFromNetscanId, to controllers
			// whose info differs only in InternalNetscanId.
			return new uint[] { 1, 2, 3};
		}
 
		public RobControllerInfoInternal GetControllerInfoFromNetscanId(uint netscanId)
		{
			// The system id is Guid.Empty, the same id RobControllerMock connects with.
			var info = new RobControllerInfoInternal()
				{
					InternalNetscanId = netscanId,
					CtrlId = "CTRL-ID",
					SystemId = Guid.Empty.ToString(),
					SystemName = "SYS-NAME",
					Type = RobCtrlType.VC,
					ControllerName = "CTRL-NAME",
					HostName = "localhost",
					MacAddress = "",
					CompatibilityRevision = 0,
					Level = RobCtrlLevel.SystemLevel,
					Availability = RobCtrlAvailability.CtrlAvailable,
					VCSystemPath = "VC-PATH",
					IPAddress = "0.0.0.0",
					RobotWareVersion = "5.60.0.0"
				};
			return info;
		}

		public RobControllerInfoInternal[] GetAllControllerInfos()
		{
			// Yields three infos, one for each id from GetAllNetscanIds, in that order.
			return GetAllNetscanIds().Select(id => GetControllerInfoFromNetscanId(id)).ToArray();
		}


		/// <summary>
		/// Obtains the availability for the netscanId specified. The caller should be 
		/// prepared to handle all returned availability values, including RobCtrlAvailability.CtrlUnknown.
		/// </summary>
		public RobCtrlAvailability GetControllerAvailability(uint netscanId)
		{
			// Always reports the controller as available, whatever netscan id is passed.
			return RobCtrlAvailability.CtrlAvailable;
		}
	}

	class RobFileTransferTest : IRobFileTransfer
	{
		public Task<string> GetText(string remoteFile, Encoding encoding = null)
		{
			throw new NotImplementedException();
		}

		public Task<byte[]> GetBytes(string remoteFile)
		{
			throw new NotImplementedException();
		}

		public Task<System.IO.Stream> GetStream(string remoteFile)
		{
			throw new NotImplementedException();
		}

		public Task PutText(string remoteFile, string text)
		{
			throw new NotImplementedException();
		}

		public Task DeleteFile(string remoteFile)
		{
			throw new NotImplementedException();
		}

		public Task RemoveDirectory(string remotePath)
		{
			throw new NotImplementedException();
		}

		public Task RemoveDirectoryRecursive(string remotePath)
		{
			throw new NotImplementedException();
		}

		public Task<RobFileInfo[]> ListDirectory(string remoteDir)
		{
			throw new NotImplementedException();
		}

		public Task<RobFileInfo[]> ListDirectory(string remoteDir, string searchPattern)
		{
			throw new NotImplementedException();
		}

		public Task CreateDirectory(string remotePath)
		{
			throw new NotImplementedException();
		}

		public Task RenameFile(string remotePath, string newName)
		{
			throw new NotImplementedException();
		}

		public Task<bool> FileExists(string remoteFile)
		{
			throw new NotImplementedException();
		}

		public Task<bool> DirectoryExists(string remotePath)
		{
			throw new NotImplementedException();
		}

		public Task CopyFile(string sourcePath, string destPath)
		{
			throw new NotImplementedException();
		}

		public Task CopyDirectory(string sourcePath, string destPath)
		{
			throw new NotImplementedException();
		}

		public bool IsValidName(string name)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Provides access to internal methods in the RobotStudio.Services.RobApi assembly.
	/// </summary>
	public static class RobTestSupport
	{
		/// <summary>
		/// Provides access to the byte array value, which is not an public part of the API.
		/// </summary>
		public static Task<byte[]> GetConfigDataBytes(RobControllerConnection conn, string cfgDomain, string mode)
		{
			// Forwards to the connection's Configuration member so tests can check the raw bytes
			// directly.
			return conn.Configuration.GetConfigDataBytes(cfgDomain, mode);
		}

		public static RobMediaVersion CreateMediaVersion(uint major, uint minor, uint build, uint rev, uint subrev)
		{
			return new RobMediaVersion { Major = major, Minor = minor, Build = build, Revision = rev, SubRevision = subrev };
		}

		/// <summary>
		/// Provides access to create a RobApiException for testing.
		/// </summary>
		public static RobApiException CreateRobApiException(int hr, string msg)
		{
			// Lets tests build the exception with a chosen result code and message.
			return new RobApiException(hr, msg);
		}
	}
}
