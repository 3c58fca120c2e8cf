/*
 * Sets up the desktop RobAPI provider once per process. Initialize registers per-connection
 * extensions, reads tracing, protocol and context switches from appSettings, chooses the local
 * context and installs certificate validation. LocateRWAsync and CreateIPC are not called here;
 * they are handed to RobApiSetup as factories that run for each connection. The three certificate
 * methods all assign the same TrustHelper callback, so whichever runs last decides how untrusted
 * certificates are handled.
 */
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Retained;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Desktop.Trust;
using RobotStudio.Services.RobApi.Desktop.Transport;
using RobotStudio.Services.RobApi.Transport;
using RobotStudio.Services.RobApi.Desktop.Transport.DCom;
using RobotStudio.Services.RobApi.RWS;
using RobotStudio.Services.RobApi.RobApi1;

namespace RobotStudio.Services.RobApi.Desktop
{
    /// <summary>
    /// This can be called to initialize the rob api desktop provider dll.
    /// </summary>
    public static class RobApiDesktopInit
    {
        /// <summary>
        /// Set only after every step succeeds, so a call that throws part way leaves it false and
        /// the next call runs the whole setup again.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// Only the first successful call has any effect; later calls return at once, even with
        /// different arguments.
        /// </summary>
        public static void Initialize(
            bool registerRobApiComProvider = true,
            bool enableServerCertificateValidationWithDefaultUI = true,
            string applicationName = null)
        {
            if (!_initialized)
            {
                // Taken from the calling thread, so it is non-null only when Initialize runs on a
                // thread with a context, such as the UI thread; a value set beforehand is kept.
                if (UiSynchronizationContext == null)
                    UiSynchronizationContext = SynchronizationContext.Current;

                RobApiSetup.Initialize();
                RobApiSetup.RegisterExtension(conn => new RobServices(conn));
                RobApiSetup.RegisterExtension(CreateIPC);
                RobApiSetup.RegisterExtension<IRobRetainedLocalizedTextSource>(conn => new RobRetainedLocateLocalizedTextPC(conn, LocateRWAsync));

                RobApiSettings.AllowLocalLogin = true;

                RobApiSetup.ClientProperties = new RobApiClientProperties(Environment.MachineName, Environment.UserName);
                RobApiSetup.ValidateServerCertificate = TrustHelper.ValidateServerCertificate; 
                
                // Read the configuration setup 
                var traceCommands = ConfigurationManager.AppSettings["TraceRobAPI"] ?? "";
                // Case-insensitive, so "True" sends trace to System.Diagnostics.Trace; an absent
                // key becomes "" and leaves tracing off unless the rooted-path case below applies.
                RobApiSettings.TraceCommands = traceCommands.ToLowerInvariant() == "true";
                string traceFilePath = null;
                if (!String.IsNullOrEmpty(traceCommands) && Path.IsPathRooted(traceCommands))
                {
                    RobApiSettings.TraceCommands = true;
                    try
                    {
                        traceFilePath = traceCommands;
                        // Empties the file for a fresh log; if this fails the error is swallowed
                        // but traceFilePath stays set, so later lines still try to append.
                        File.WriteAllText(traceFilePath, "");
                    }
                    catch
                    {
                    }
                }
                var traceInfoStream = ConfigurationManager.AppSettings["TraceInfoStream"] ?? "";
                // These two switches count only while command tracing is on.
                RobApiSettings.TraceInfoStream = RobApiSettings.TraceCommands && traceInfoStream.ToLowerInvariant() == "true";
                var traceTraffic = ConfigurationManager.AppSettings["TraceTraffic"] ?? "";
                RobApiSettings.TraceTraffic = RobApiSettings.TraceCommands && traceTraffic.ToLowerInvariant() == "true";

                // The closure reads TraceCommands on every message, so changing that setting later
                // takes effect without reinstalling the callback.
                InternalLoggerHelper.RobApiLogCallback = s =>
                {
                    if (RobApiSettings.TraceCommands)
                    {
                        if (traceFilePath != null)
                        {
                            try
                            {
                                // Messages may arrive from several threads; the shared lock keeps
                                // appends from overlapping, and an IO error drops only that line.
                                lock (_lock)
                                {
                                    File.AppendAllLines(traceFilePath, new[] { s });
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            Trace.WriteLine(s);
                        }
                    }
                };

                RobApiSettings.UseProtoBuf = (ConfigurationManager.AppSettings["UseProtoBuf"] ?? "").ToLowerInvariant() == "true";

                // RobApiContext names the type (assembly-qualified) of a context to use instead,
                // such as a stand-in controller. RobAPIDirect takes precedence over
                // registerRobApiComProvider. If none applies, LocalContext is left as it was.
                var contextType = ConfigurationManager.AppSettings["RobApiContext"];
                if (!String.IsNullOrEmpty(contextType))
                {
                    // Throws if the type name cannot be resolved, has no public parameterless
                    // constructor or is not an IRobApiContext; the exception leaves Initialize
                    // before _initialized is set.
                    RobApiSetup.LocalContext = (IRobApiContext)Activator.CreateInstance(Type.GetType(contextType, true));
                }
                else if (String.Equals(ConfigurationManager.AppSettings["RobAPIDirect"], "true", StringComparison.OrdinalIgnoreCase))
                {
                    RobApiSetup.LocalContext = new RobApiDesktopContextDirect();
                }
                else if (registerRobApiComProvider)
                {
                    RobApiSetup.LocalContext = new RobApiDesktopContext();
                }
                var useRws = (ConfigurationManager.AppSettings["UseRWS"] ?? "").ToLowerInvariant() == "true";
                if (useRws)
                    RobApiSettings.ProtocolPreference = RobApiProtocolPreference.PreferRWS;
                
                // Server certificate verification
                if (enableServerCertificateValidationWithDefaultUI)
                {
                    // With false, a callback installed earlier through the methods below is kept;
                    // with true it is replaced by the dialog.
                    SetupServerCertificateValidationWithDefaultUI();
                }

                if (applicationName != null)
                {
                    RobCredentials.DefaultApplication = applicationName;
                }

                _initialized = true;
            }
        }

        /// <summary>
        /// Awaits the controller's version info and passes it to RobInstall.FindRobotWarePathAsync,
        /// with the flag set to false on a low-bandwidth connection.
        /// </summary>
        static async Task<string> LocateRWAsync(RobControllerConnection conn)
        {
            // Get the version
            var v = await conn.Controller.GetVersionInfo().ConfigureAwait(false);
            var ignoreVc = conn.LowBandwidthConnection;
            var datStr = await RobInstall.FindRobotWarePathAsync(v, !ignoreVc).ConfigureAwait(false);
            
            return datStr;
        }

        /// <summary>
        /// Setup a default server certificate validation method with UI dialog.
        /// </summary>
        public static void SetupServerCertificateValidationWithDefaultUI()
        {
            SetupServerCertificateValidation((d, p) => TrustHelper.ShowCertificateDialog(d, p));
        }

        /// <summary>
        /// Setup a server certificate validation with callback for user interaction if server certificate is not trusted.
        /// </summary>
        public static void SetupServerCertificateValidation(Func<IRobNetscanController, CertificateErrorInfo[], ServerCertificateValidationResponse> callback)
        {
            // The caller's callback is not installed directly;
            // TrustHelper.ValidateCertificateWithWhiteList receives it together with the
            // controller and the error list.
            TrustHelper.ValidateServerCertificateCallback = (d, p) => TrustHelper.ValidateCertificateWithWhiteList(d, p, callback);
        }

        /// <summary>
        /// Disable server certificate validation. 
        /// This will let RobAPI accept any server certificate, regardless, if certificate is val/trusted or not etc.
        /// </summary>
        public static void DisableServerCertificateValidation()
        {
            // Accepts every certificate, replacing any earlier callback.
            TrustHelper.ValidateServerCertificateCallback = (d, p) => true;
        }

        /// <summary>
        /// UI Synchronization context that will run continuation on UI thread. Null if not set up.
        /// </summary>
        public static SynchronizationContext UiSynchronizationContext { get; set; }

        /// <summary>
        /// A RobAPI1 connection is used as is and an RWS connection supplies its inner
        /// RobApi1Connection; any other connection type fails the cast with InvalidCastException.
        /// </summary>
        private static RobIPCCOM CreateIPC(RobControllerConnection conn)
        {
            // Make sure we get a RAPI connection to use
            var robApiConn = conn as RobControllerConnectionRobApi1;
            if (robApiConn == null)
                robApiConn = (((RobControllerConnectionRWS) conn).RobApi1Connection);

            var commServer = robApiConn.CommServer;

            return new RobIPCCOM(robApiConn, commServer);
        }

        static object _lock = new object();
    }
}
