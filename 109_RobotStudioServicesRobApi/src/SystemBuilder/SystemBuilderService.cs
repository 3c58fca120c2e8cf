using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.RobInstallInterop;

namespace SystemBuilder
{
    /// <summary>
    /// This utility class is used by COM Interop clients to access RobInstall API. It handles the connecting of
    /// service and callback. If you want to add new functionality then you can add it as a new method here
    /// and access it from client .NET code through the COM Interop client identified by IWcfSystemBuilderService.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class SystemBuilderService : IWcfSystemBuilderService, IDisposable
    {
        /// <summary>
        /// Set by every service call and cleared by the wait loop in RunService, so the process
        /// stays up only while calls keep arriving within each 60 second window.
        /// </summary>
        static bool _keepAlive = true;
        IRobInstallSystem _robInstallSystem;
        IRobInstallMedia _robInstallMedia;
        IRobInstallSystempool _robInstallSystempool;
        IRobInstallController _robInstallController;

        /// <summary>
        /// Run this method to start the service and listen the client
        /// </summary>
        /// <param name="serviceAddress">service address</param>
        /// <param name="callbackAddress">callback address</param>
        public static void RunService(string serviceAddress, string callbackAddress)
        {
            using (AutoResetEvent resetEvent = new AutoResetEvent(false))
            {
                // The service address is a single path segment under the local named pipe root, so
                // the client must choose a name that is unique per running instance.
                Uri[] baseAddresses = { new Uri("net.pipe://localhost/" + serviceAddress) };
                ServiceHost serviceHost = new ServiceHost(typeof(SystemBuilderService), baseAddresses);
                serviceHost.AddServiceEndpoint(typeof(IWcfSystemBuilderService), new NetNamedPipeBinding(), "SystemBuilderService");
                serviceHost.Open();

                // The callback channel points back to the client's own pipe endpoint; the client
                // must already be listening there before this process starts, or the Initialized
                // call fails.
                ChannelFactory<IWcfSystemBuilderCallback> cfCallback = new ChannelFactory<IWcfSystemBuilderCallback>(new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/" + callbackAddress + "/SystemBuilderCallback"));
                IWcfSystemBuilderCallback service = cfCallback.CreateChannel();

                // tell the client we are ready
                service.Initialized();

                // keep running as long as the client has made a call within the last 60 seconds
                while (_keepAlive)
                {
                    // Cleared before each wait; a call in the meantime sets it back to true, so
                    // the loop ends only after a full 60 seconds with no call. The event is never
                    // signalled, so each wait always runs the full timeout.
                    _keepAlive = false;
                    resetEvent.WaitOne(TimeSpan.FromSeconds(60));
                }

                // Tell the client we are closing down
                service.Exiting();
                // The callback channel is closed before the host, after Exiting has been sent, so
                // the client hears about the shutdown before the pipe disappears.
                cfCallback.Close();
                serviceHost.Close();
            }
        }

        /// <summary>
        /// Creates an instance of the service
        /// </summary>
        public SystemBuilderService()
        {
            // The COM objects are created once per service instance; with ConcurrencyMode.Single,
            // calls reach them one at a time.
            _robInstallSystem = (IRobInstallSystem)new RobInstallSystemClass();
            _robInstallMedia = (IRobInstallMedia)new RobInstallMediaClass();
            _robInstallSystempool = (IRobInstallSystempool)new RobInstallSystempoolClass();
            _robInstallController = (IRobInstallController)new RobInstallControllerClass();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Create a new system.
        /// </summary>
        /// <param name="systemPath">path to system folder to create</param>
        /// <param name="key">RobInstallKey</param>
        /// <param name="robotWarePath">path to RobotWare folder</param>
        /// <returns>0 or a HResult error code</returns>
        public int CreateSystem(string systemPath, string key, string robotWarePath)
        {
            // No system path is passed because the system folder does not exist yet and InitSystem
            // must not run on it.
            return DoStuff(null, () => { _robInstallSystem.CreateSystem(systemPath, key, robotWarePath); });
        }

        /// <summary>
        /// Create a new system.
        /// </summary>
        /// <param name="systemPath">path to system folder to create</param>
        /// <param name="backupPath">path to Backup folder</param>
        /// <param name="robotWarePath">path to RobotWare folder</param>
        /// <param name="additionalOptions">Added to the .sysins file if the system is added to a controller. Can be null or empty.</param>
        /// <returns>0 or a HResult error code</returns>
        public int CreateSystemFromBackup(string systemPath, string backupPath, string robotWarePath, string[] additionalOptions)
        {
            return DoStuff(null, () => {
                // A null options array becomes an empty string with a count of zero; for example,
                // two options "A" and "B" are sent as "A;B" with a count of 2.
                string options = additionalOptions == null ? string.Empty : string.Join(";", additionalOptions);
                _robInstallSystem.InitBackup(backupPath, systemPath, robotWarePath, options, (uint)(additionalOptions?.Length ?? 0));
            });
        }

        /// <summary>
        /// Copies a robot system
        /// </summary>
        /// <param name="systemPath">system folder to copy</param>
        /// <param name="newPath">new system folder</param>
        /// <returns>0 or a HResult error code</returns>
        public int CopySystem(string systemPath, string newPath)
        {
            return DoStuff(systemPath, () => { _robInstallSystempool.CopySystem(systemPath, newPath); });
        }

        /// <summary>
        /// Creates a virtual key string.
        /// </summary>
        /// <param name="robotWarePath">the path to the RobotWare installation</param>
        /// <param name="paint">true to create the key for a paint system</param>
        /// <param name="keyType">RobInstallKeyType</param>
        /// <param name="key">The generated virtual key</param>
        /// <returns>0 or a HResult error code</returns>
        public int GenerateVirtualKey(string robotWarePath, bool paint, RobInstallKeyType keyType, out string key)
        {
            string tmp = null;
            // Set here as well as in DoStuff so the keep-alive is refreshed even before the media
            // is loaded.
            _keepAlive = true;

            int res = DoStuff(null, () => {
                _robInstallMedia.InitMedia(robotWarePath);
                string signatures;
                uint rwMask;
                RobInstallOwner owner = paint ? RobInstallOwner.RiOwnerPaint : RobInstallOwner.RiOwnerRobot;
                // The second media interface is reached by a COM cast; it throws
                // InvalidCastException if the object does not support it, and DoStuff turns that
                // into a non-zero result.
                var _robInstallMedia2 = (IRobInstallMedia2)_robInstallMedia;
                _robInstallMedia2.GetRWProgramSignatureNr2(keyType, owner, out signatures, out rwMask);

                // Only signature numbers whose parity matches the key type are kept, and the
                // highest of them is used. With keyType 1, "3,4,6" keeps 4 and 6 and picks 6. If
                // none match, Last throws and the call returns an error, leaving key null.
                ushort latestSignatureNumber = signatures.Split(',').Select(s => ushort.Parse(s)).Where(n => (1 - (n % 2) == (int)keyType)).OrderBy(n => n).Last();

                _robInstallMedia.GetVCKey(latestSignatureNumber, owner, out tmp);
            });

            // The key is assigned outside the lambda because out parameters cannot be captured; on
            // failure it stays null.
            key = tmp;
            return res;
        }

        /// <summary>
        /// Add a drive module to a robot system
        /// </summary>
        /// <param name="systemPath">system folder where drive module is to be added</param>
        /// <param name="key">key string that has been generated for this drive module</param>
        /// <param name="moduleNumber">number of the drive module to add</param>
        /// <returns>0 or a HResult error code</returns>
        public int AddDriveModule(string systemPath, string key, ushort moduleNumber)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.AddDriveModule(key, moduleNumber); });
        }

        /// <summary>
        /// Removes a drive module from a robot system
        /// </summary>
        /// <param name="systemPath">system folder where drive module is to be removed</param>
        /// <param name="moduleNumber">number of the drive module to remove</param>
        /// <returns>0 or a HResult error code</returns>
        public int RemoveDriveModule(string systemPath, ushort moduleNumber)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.RemoveDriveModule(moduleNumber); });
        }

        /// <summary>
        /// Gets the system options.
        /// </summary>
        /// <param name="systemPath">system folder to read the options from</param>
        /// <param name="optionsFile">name of the file that will contain the content of the system file once the method is over</param>
        /// <returns>0 or a HResult error code</returns>
        public int GetSystemOptions(string systemPath, string optionsFile)
        {
            return DoStuff(systemPath, () => {
                _robInstallSystem.GetSystemOptions(out string options);
                File.WriteAllText(optionsFile, options);
            });
        }

        /// <summary>
        /// Sets the system options.
        /// </summary>
        /// <param name="systemPath">system folder to set options on</param>
        /// <param name="optionsFile">name of the file that contains the optiosn to set on the system file</param>
        /// <returns>0 or a HResult error code</returns>
        public int SetSystemOptions(string systemPath, string optionsFile)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.SetSystemOptions(File.ReadAllText(optionsFile)); });
        }

        /// <summary>
        /// Sets the program path.
        /// </summary>
        /// <param name="systemPath">system folder to modify</param>
        /// <param name="programType">RobInstallProgramType</param>
        /// <param name="programName">program name to replace with</param>
        /// <param name="programPath">path to RAPID program file</param>
        /// <returns>0 or a HResult error code</returns>
        public int SetProgramPath(string systemPath, RobInstallProgramType programType, string programName, string programPath)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.SetProgramPath(programType, programName, programPath); });
        }

        /// <summary>
        /// Gets information about the key string.
        /// </summary>
        /// <param name="key">key string to get information about</param>
        /// <param name="info">KeyStringInfo</param>
        /// <returns>0 or a HResult error code</returns>
        public int GetKeyStringInfo(string key, out KeyStringInfo info)
        {
            uint serialNo = 0;
            uint signatureNo = 0;
            string programName = null;

            int result = DoStuff(null, () => {
                _robInstallSystem.GetKeystringInfo(key, out serialNo, out signatureNo, out programName);
            });
            // Info is filled in even when the call fails, in which case the numbers are zero and
            // the program name is null.
            info = new KeyStringInfo { Key = key, SerialNo = serialNo, SignatureNo = signatureNo, ProgramName = programName };
            return result;
        }

        /// <summary>
        /// Adds an additional option.
        /// </summary>
        /// <param name="systemPath">system folder to modify</param>
        /// <param name="key">key string</param>
        /// <param name="programPath">option program path</param>
        /// <returns>0 or a HResult error code</returns>
        public int AddAdditionalOption(string systemPath, string key, string programPath)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.AddAdditionalOption(key, programPath); });
        }

        /// <summary>
        /// Removes an additional option.
        /// </summary>
        /// <param name="systemPath">system folder to modify</param>
        /// <param name="programName">option program name</param>
        /// <returns>0 or a HResult error code</returns>
        public int RemoveAdditionalOption(string systemPath, string programName)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.RemoveAdditionalOption(programName); });
        }

        /// <summary>
        /// Replaces existing key with new one.
        /// </summary>
        /// <param name="systemPath">system folder to modify</param>
        /// <param name="oldKey">old RobInstall key</param>
        /// <param name="newKey">new RobInstall key</param>
        /// <returns>0 or a HResult error code</returns>
        public int ReplaceKeyString(string systemPath, string oldKey, string newKey)
        {
            return DoStuff(systemPath, () => { _robInstallSystem.ReplaceKeystring(oldKey, newKey); });
        }

        /// <summary>
        /// Changes the boot server.
        /// </summary>
        /// <param name="programPath">path to boot program on controller</param>
        /// <param name="hostAddress">server address</param>
        /// <param name="loginName">login user name</param>
        /// <param name="password">login password</param>
        /// <returns>0 or a HResult error code</returns>
        public int ChangeBootServer(string programPath, string hostAddress, string loginName, string password)
        {
            return DoStuff(null, () => { _robInstallController.ChangeBootServer(programPath, hostAddress, loginName, password); });
        }

        public int CheckFTPConnection(string hostName)
        {
            return DoStuff(null, () => { _robInstallController.CheckFTPConnection(hostName); });
        }

        public int EstablishConnection(string hostName, string loginName, string password)
        {
            return DoStuff(null, () => { _robInstallController.EstablishConnection(hostName, loginName, password); });

        }

        /// <summary>
        /// Executes the given action 'a' and returns an HResult error code if it fails.
        /// </summary>
        /// <param name="systemPath">If not null, loads metadata and updates system pool folder</param>
        /// <param name="a">action to execute</param>
        /// <returns>0 or a HResult error code</returns>
        private int DoStuff(string systemPath, Action a)
        {
            // Every call refreshes the keep-alive flag, including calls that go on to fail.
            _keepAlive = true;
            try
            {
                // When a path is given, the system is loaded before the action runs, and its
                // parent folder becomes the system pool, so actions that use the pool see the
                // right folder.
                if (!string.IsNullOrEmpty(systemPath))
                {
                    _robInstallSystem.InitSystem(systemPath);
                    _robInstallSystempool.SetSystempoolPath(Path.GetDirectoryName(systemPath));
                }
                a();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM errors keep their original HRESULT so the client can tell the RobInstall
                // error apart.
                return ex.HResult;
            }
            catch (Exception ex)
            {
                return ex.HResult == 0 ? ex.HResult : -1;
            }
            return 0;
        }

    }
}
