using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Interop;

namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// Runs installer calls in a separate SystemBuilder.exe over named pipes in a 64-bit process,
	/// and in-process in a 32-bit one.
	/// </summary>
	public static class RobInstallIrc5
	{
		static ChannelFactory<IWcfSystemBuilderService> _factory;
		static IWcfSystemBuilderService _server;
		static Process _systemBuilderProcess;
		static ServiceHost _systemBuilderCallbackHost;
		static readonly object _startLock = new object();
		static Task _startTask;

		static bool _isServiceRunning = false;
		internal static bool IsServiceRunning
		{
			get
			{
				return _isServiceRunning;
			}

			// Setting false tears down the channel, the callback host and the process handle, so
			// the next call starts a fresh builder; each step swallows its own errors so one
			// failure cannot stop the rest.
			set
			{
				_isServiceRunning = value;
				if (!_isServiceRunning)
				{
					_server = null;
					try
					{
						_factory?.Close();
					}
					catch
					{
						// throws on wrong state
						_factory?.Abort();
					}
					_factory = null;
					try
					{
						_systemBuilderCallbackHost?.Close();
					}
					catch
					{
						// throws on wrong state
						_systemBuilderCallbackHost?.Abort();
					}
					_systemBuilderCallbackHost = null;
					try
					{
						_systemBuilderProcess?.Dispose();
					}
					catch
					{
					}
					_systemBuilderProcess = null;
				}
			}
		}

		/// <summary>
		/// Retrieves information about the keystring.
		/// </summary>
		/// <param name="keystring">The keystring to retrieve information about.</param>
		/// <returns>Information about the keystring.</returns>
		[ExcludeFromCodeCoverage]
		public static async Task<KeyStringInfo> GetKeystringInfo(string keystring)
		{
			var info = new KeyStringInfo();
			// The out value is written inside the lambda into the captured local, so info holds
			// the server's result only after the await.
			await CallServer(() => _server.GetKeyStringInfo(keystring, out info));
			return info;
		}

		/// <summary>
		/// Retrieves information about the keystrings.
		/// </summary>
		/// <param name="keystrings">The keystrings to retrieve information about.</param>
		/// <returns>Information about the keystrings.</returns>
		[ExcludeFromCodeCoverage]
		public static Task<KeyStringInfo[]> GetKeystringInfos(IEnumerable<string> keystrings)
		{
			// All lookups run at once; if one fails the combined task faults, and the results keep
			// the input order.
			return Task.WhenAll(keystrings.Select(ks => GetKeystringInfo(ks)));
		}

		/// <summary>
		/// Runs SystemBuilder.exe
		/// </summary>
		/// <param name="args">The command-line arguments to run SystemBuilder.exe</param>
		/// <returns>A task that represent the operation.</returns>
		[ExcludeFromCodeCoverage]
		public static Task RunSystemBuilder(string args)
		{
			return Task.Run(() =>
			{
				var proc = Process.Start(Path.Combine(RobServices.BinDir, "SystemBuilder.exe"), args);
				proc.WaitForExit();
				if (proc.ExitCode != 0)
				{
					throw new Exception("SystemBuilder.exe: exitcode = " + proc.ExitCode.ToString());
				}
			});
		}

		/// <summary>
		/// Generates a virtual key.
		/// </summary>
		/// <param name="robotWarePath">The path to the robotware media.</param>
		/// <param name="paint">Whether or not paint is enabled.</param>
		/// <param name="keyType">The virtual key type.</param>
		/// <returns>A string containing the generated virtual key.</returns>
		public static async Task<string> GenerateVirtualKey(string robotWarePath, bool paint, RobInstallKeyType keyType)
		{
			string keystring = null;
			await CallServer(() => _server.GenerateVirtualKey(robotWarePath, paint, keyType, out keystring));
			return keystring;
		}

		/// <summary>
		/// Creates a new system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the new system. If null, the default systems folder is used.</param>
		/// <param name="controllerKey">The controller key.</param>
		/// <param name="robotWarePath">The path to the RobotWare media.</param>
		public static Task CreateSystem(string systemPath, string controllerKey, string robotWarePath)
		{
			return CallServer(() => _server.CreateSystem(systemPath, controllerKey, robotWarePath));
		}

		/// <summary>
		/// Creates a new system from existing backup.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the new system. If null, the default systems folder is used.</param>
		/// <param name="backupPath">Backup path</param>
		/// <param name="robotWarePath">RobotWare media path.</param>
		/// <param name="additionalOptions">Additional options as an array of strings.</param>
		public static Task CreateSystemFromBackup(string systemPath, string backupPath, string robotWarePath, string[] additionalOptions)
		{
			return CallServer(() => _server.CreateSystemFromBackup(systemPath, backupPath, robotWarePath, additionalOptions));
		}

		/// <summary>
		/// Adds a drive module to a system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the system.</param>
		/// <param name="driveKey">The drive key.</param>
		/// <param name="moduleNumber">The new number of this module.</param>
		/// <returns>A <see cref="Task"/> that represents an asynchronous operation.</returns>
		public static Task AddDriveModule(string systemPath, string driveKey, ushort moduleNumber)
		{
			return CallServer(() => _server.AddDriveModule(systemPath, driveKey, moduleNumber));
		}

		/// <summary>
		/// Removed a drive module from a system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the system.</param>
		/// <param name="moduleNumber">Module number.</param>
		public static Task RemoveDriveModule(string systemPath, ushort moduleNumber)
		{
			return CallServer(() => _server.RemoveDriveModule(systemPath, moduleNumber));
		}

		/// <summary>
		/// Gets options for a system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		public static async Task<string> GetSystemOptions(string systemPath)
		{
			// The options come back through a temp file rather than the call itself; the file is
			// deleted even when the call throws, and a failed delete is ignored.
			var tmpFile = Path.GetTempFileName();
			try
			{
				await CallServer(() => _server.GetSystemOptions(systemPath, tmpFile));
				return File.ReadAllText(tmpFile);
			}
			finally
			{
				try
				{
					File.Delete(tmpFile);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Sets options for a system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="optionsXml">String containing options XML.</param>
		public static async Task SetSystemOptions(string systemPath, string optionsXml)
		{
			var tmpFile = Path.GetTempFileName();
			try
			{
				File.WriteAllText(tmpFile, optionsXml);
				await CallServer(() => _server.SetSystemOptions(systemPath, tmpFile));
			}
			finally
			{
				try
				{
					File.Delete(tmpFile);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Sets the robotware media.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="robotWarePath">Directory name of the RobotWare release.</param>
		public static Task SetRobotWarePath(string systemPath, string robotWarePath)
		{
			return CallServer(() => _server.SetProgramPath(systemPath, RobInstallProgramType.RobotWare, "RobotWare", robotWarePath));
		}

		/// <summary>
		/// Adds an additional option.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="key">Key string of the option.</param>
		/// <param name="programPath">Path to the option (directory name).</param>
		public static Task AddAdditionalOption(string systemPath, string key, string programPath)
		{
			return CallServer(() => _server.AddAdditionalOption(systemPath, key, programPath));
		}

		/// <summary>
		/// Removed an additional option.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="programName">Filename of the additional option to be removed.</param>
		public static Task RemoveAdditionalOption(string systemPath, string programName)
		{
			return CallServer(() => _server.RemoveAdditionalOption(systemPath, programName));
		}

		/// <summary>
		/// Replaces an keystring in a system.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="oldKey">Old key.</param>
		/// <param name="newKey">New key.</param>
		public static Task ReplaceKeyString(string systemPath, string oldKey, string newKey)
		{
			return CallServer(()=> _server.ReplaceKeyString(systemPath, oldKey, newKey));
		}

		/// <summary>
		/// Makes a copy of a system.
		/// </summary>
		/// <param name="systemPath">The system to copy.</param>
		/// <param name="newSystemPath">The new location.</param>
		public static Task CopySystem(string systemPath, string newSystemPath)
		{
			return CallServer(()=> _server.CopySystem(systemPath, newSystemPath));
		}

		/// <summary>
		/// Changes the unitdefault configuration of a system.
		/// </summary>
		/// <param name="programPath">Path to the folder containing the installation.</param>
		/// <param name="hostAddress">IP or hostname of the bootserver.</param>
		/// <param name="creds">FTP credentials.</param>
		public static Task ChangeBootServer(string programPath, string hostAddress, RobCredentials creds)
		{
			return CallServer(()=> _server.ChangeBootServer(programPath, hostAddress, creds.NetworkCredentials.UserName, creds.NetworkCredentials.Password));
		}

		/// <summary>
		/// Establishes a connection to the given bootserver.
		/// </summary>
		/// <param name="hostName">The bootserver hostname to attempt to connect to.</param>
		/// <param name="creds">FTP credentials.</param>
		public static Task TestConnection(string hostName, RobCredentials creds)
		{
			return Task.Run(() =>
			{
				// The connection check runs first and must succeed before credentials are sent;
				// Wait wraps a failure in an AggregateException.
				CallServer(() => _server.CheckFTPConnection(hostName)).Wait();
				CallServer(() => _server.EstablishConnection(hostName, creds.NetworkCredentials.UserName, creds.NetworkCredentials.Password)).Wait();
			});
		}

		/// <summary>
		/// Show edit options dialog, this may change the supplied options file.
		/// </summary>
		/// <param name="systemPath">Path to the folder containing the installation.</param>
		/// <param name="parentWindow">Parent window for stuff to appear modeless in.</param>
		/// <param name="optionsFilePath">Path to the custom options file. If null, default installation options is used.</param>
		/// <returns>A Task of boolean, true means the user clicked Ok.</returns>
		public static Task<bool> ShowEditOptionsDialog(string systemPath, IntPtr parentWindow, string optionsFilePath = null)
		{
			return Task.Run(() =>
			{
				string args = $"-ui editoptions -systempool \"{Path.GetDirectoryName(systemPath)}\" -systemname \"{Path.GetFileName(systemPath)}\" -parentwnd {parentWindow}";
				if (!string.IsNullOrEmpty(optionsFilePath))
				{
					args += $" -optionsfile \"{optionsFilePath}\"";
				}
				var systemBuilderProces = Process.Start(Path.Combine(RobServices.BinDir, "SystemBuilder.exe"), args);
				systemBuilderProces.WaitForExit();
				// Exit code 0 means cancel and 1 means Ok; any other code is a failure.
				if (systemBuilderProces.ExitCode != 0 && systemBuilderProces.ExitCode != 1)
				{
					throw new Exception("SystemBuilder.exe: exitcode = " + systemBuilderProces.ExitCode.ToString());
				}
				return systemBuilderProces.ExitCode == 1; // true if ok is pressed
			});
		}

		static async Task StartServer()
		{
			// Each start uses new random 8-character pipe names, so a builder left from an earlier
			// run cannot answer on the same address.
			string inDir = Guid.NewGuid().ToString("N").Substring(0, 8);
			string cbPipeName = Guid.NewGuid().ToString("N").Substring(0, 8);

			_systemBuilderCallbackHost = new ServiceHost(typeof(SystemBuilderCallback), new Uri("net.pipe://localhost/" + cbPipeName));
			_systemBuilderCallbackHost.AddServiceEndpoint(typeof(IWcfSystemBuilderCallback), new NetNamedPipeBinding(), "SystemBuilderCallback");
			// The callback host must be open before the process starts, because the builder
			// reports readiness by calling Initialized on it.
			_systemBuilderCallbackHost.Open();

			// Start system builder server
			_systemBuilderProcess = Process.Start(Path.Combine(RobServices.BinDir, "SystemBuilder.exe"), "-runService " + inDir + " " + cbPipeName);
			_systemBuilderProcess.EnableRaisingEvents = true;
			_systemBuilderProcess.Exited += _systemBuilderProcess_Exited;
			// The one-hour send timeout lets long builder operations finish without the channel
			// timing out.
			_factory = new ChannelFactory<IWcfSystemBuilderService>(new NetNamedPipeBinding
			{
				SendTimeout = TimeSpan.FromHours(1)
			}, new EndpointAddress("net.pipe://localhost/" + inDir + "/SystemBuilderService"));
			_server = _factory.CreateChannel();

			// Wait for start
			while (!IsServiceRunning)
			{
				// The exit handlers clear the process field, so null means the builder has gone.
				if (_systemBuilderProcess == null)
				{
					throw new Exception("SystemBuilder.exe exited during startup");
				}
				await Task.Delay(100);
			}
		}

		static void _systemBuilderProcess_Exited(object sender, EventArgs e)
		{
			IsServiceRunning = false;
		}

		/// <summary>
		/// A nonzero status from func becomes a RobApiException. A CommunicationException marks the
		/// service down and retries once with a fresh server; a second one is thrown to the caller.
		/// </summary>
		static async Task CallServer(Func<int> func)
		{
			if (!Environment.Is64BitProcess)
			{
				// In case of x86 we just call the server in proc
				CallServerInProc(func);
				return;
			}
			for (int cnt = 0; cnt < 2; ++cnt)
			{
				if (!IsServiceRunning)
				{
					Task start;
					lock (_startLock)
					{
						if (_startTask == null || _startTask.IsCompleted)
						{
							_startTask = StartServer();
						}
						start = _startTask;
					}
					await start;
				}
				try
				{
					var status = func();
					if (status != 0)
					{
						throw new RobApiException(status, "RobInstallAPI error", null);
					}
				}
				catch (CommunicationException)
				{
					IsServiceRunning = false;
					if (cnt == 1)
					{
						throw;
					}
					continue;
				}
				break;
			}
		}

		static void CallServerInProc(Func<int> func)
		{
			if (_server == null)
			{
				// The in-process service is created once and kept in _server for all later calls.
				_server = new SystemBuilder.SystemBuilderService();
			}
			var status = func();
			if (status != 0)
			{
				throw new RobApiException(status, "RobInstallAPI error", null);
			}
		}
	}

	/// <summary>
	/// The builder calls these over the callback pipe; Exiting runs the same teardown as the
	/// process Exited event, so whichever comes first resets the state.
	/// </summary>
	class SystemBuilderCallback : IWcfSystemBuilderCallback
	{
		public void Initialized()
		{
			RobInstallIrc5.IsServiceRunning = true;
		}
		public void Exiting()
		{
			RobInstallIrc5.IsServiceRunning = false;
		}
	}
}
