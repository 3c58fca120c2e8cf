/*
 * Writes a usage log for each session as plain text lines: a header with machine and session
 * details, then timestamped entries, then an end marker followed by process statistics. Callers
 * queue strings through Log, LogError and LogException. A single background thread takes them from
 * the shared blocking queue, writes them, and flushes whenever the queue drains, setting the reset
 * event that FlushLog waits on. Initialize must run first, because calls made while the queue is
 * null are dropped. Shutdown ends the thread, which then writes the end block. At start, earlier
 * log files are uploaded in the background when allowed, and files older than three weeks are
 * deleted.
 */
namespace RobotStudio.API.Internal
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using DRAVEVIO.Robotics.RobotStudio;
    using Microsoft.Win32;

    /// <summary>
    /// Class for handling non-persistent usage log and exception log.
    /// </summary>
    public static class UsageLogger
    {
        #region Private fields

        // Like a beginning of times ...
        private static readonly DateTime _startTimeUtc = DateTime.UtcNow;

        /// <summary>Root directory for logs that will be egressed.</summary>
        private static string _logDir;

        /// <summary>Root directory for logs that will be kept locally.</summary>
        private static string _errorLogDir;

        /// <summary>The usage log writer. Null means logging is disabled.</summary>
        private static TextWriter _logWriter;

        /// <summary>Manually reset event that is signaled when the log is flushed to disk (or shortly after).</summary>
        /// <remarks>Always reset (nonsignaled) when pending log items exist.</remarks>
        private static ManualResetEvent _logFlushedEvent = new ManualResetEvent(true);

        /// <summary>Installation specific identifier for use in statistics.</summary>
        private static string _machineId;

        /// <summary>
        /// Number of exceptions logged.
        /// </summary>
        private static int _exceptionCount;

        /// <summary>
        /// Path to current log file.
        /// </summary>
        private static string _curLogFilePath;

        /// <summary>
        /// Path to current error log file.
        /// </summary>
        private static string _curErrorLogPath;

        /// <summary>Queue for log items to be written by logger thread.</summary>
        private static BlockingCollection<string> _pendingLogItems;

        /// <summary>Thread for asynchronous logging.</summary>
        private static Thread _loggerThread;

        /// <summary>
        /// Special log item marker. After this, additional stats are found.
        /// Note that headers can't contain end markers but entries can.
        /// </summary>
        private const string _logEndMarker = "----LOG END----";
        #endregion

        #region Testability

        /// <summary>
        /// Initializes the class for test: will write to the supplied text writer.
        /// </summary>
        /// <param name="writer"></param>
        public static void InitializeForTest(TextWriter writer)
        {
            // Uses the caller's writer as it is, so no directories, log file, upload, cleanup or
            // power-event handler are set up, and _curLogFilePath is not assigned here.
            _logWriter = writer;
            _pendingLogItems = new BlockingCollection<string>();

            InitializeLog();
            // Once the thread runs, entries logged from then on are consumed and written to the
            // test writer.
            StartLoggerThread();
        }

        #endregion

        #region Internals

        /// <summary>
        /// Gets the path of the current log file. For unit testing purposes.
        /// </summary>
        internal static string CurLogFilePath
        {
            // Null until Initialize has opened a log file.
            get { return _curLogFilePath; }
        }

        #endregion

        /// <summary>
        /// Writes log entries (in memory) out to disk.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static void Initialize(bool allowEgress)
        {
            // The queue is created before the rest of the setup, so entries logged meanwhile are
            // kept and written once the thread has started and written the header.
            _pendingLogItems = new BlockingCollection<string>();

            _logDir = Path.Combine(ApiConfiguration.CommonAppDataDirectory, "UsageLogs");
            _errorLogDir = Path.Combine(ApiConfiguration.CommonAppDataDirectory, "ErrorLogs");

            ApiConfiguration.EnsureDirectory(_logDir, true);
            ApiConfiguration.EnsureDirectory(_errorLogDir, true);

            // The file name carries the local start time to the second. If opening fails with
            // IOException, the loop moves the time forward one second and tries again.
            DateTime tim = DateTime.Now;
            int nfails = 0;
            while (_logWriter == null)
            {
                try
                {
                    String fname = "RobotStudio-" + tim.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
                    _curLogFilePath = Path.Combine(_logDir, fname + ".rslog");
                    // append: false truncates an existing file of the same name; text is written
                    // as UTF-8 through a 256-character buffer.
                    _logWriter = new StreamWriter(_curLogFilePath, false, Encoding.UTF8, 256);
                }
                catch (IOException)
                {
                    // Example: the first nine failures try names one to nine seconds later, and
                    // the tenth failure rethrows the IOException out of Initialize.
                    if (++nfails == 10)
                        throw;
                    tim = tim.AddSeconds(1);
                }
            }

            // Uploading needs both permission and a non-empty services URL. The upload runs on a
            // task, so Initialize does not wait for it.
            if (allowEgress)
            {
                string uploadSvcUrl = WebHelper.Url.Services;
                if (!string.IsNullOrEmpty(uploadSvcUrl))
                {
                    UploadLogFiles(uploadSvcUrl + "/Usage/Upload");
                }
            }
            DeleteOldLogFiles();

            // The thread writes the header before it takes any queued entry, so the header is the
            // first content written to the file.
            StartLoggerThread();

            // Registered last, so Suspend and Resume entries only arrive once the queue and the
            // thread exist.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        private static void StartLoggerThread()
        {
            // As a background thread it does not keep the process alive; Shutdown is what gives it
            // time to write the end block.
            _loggerThread = new Thread(LoggerThreadMain) { IsBackground = true };
            _loggerThread.Start();
        }

        private static void LoggerThreadMain()
        {
            // Header collection, including WMI queries and license lookups, runs here on the
            // logger thread and not on the caller's thread.
            InitializeLog();

            // GetConsumingEnumerable blocks while the queue is empty and ends once CompleteAdding
            // has been called and the queue is drained.
            foreach (string logItem in _pendingLogItems.GetConsumingEnumerable())
            {
                // null may be added to break out of the loop.
                if (logItem == null)
                    break;

                _logWriter.WriteLine(logItem);

                // If the number of pending items just became zero due to this item, flush the log.
                if (_pendingLogItems.Count == 0)
                {
                    // Flushing only when the queue is empty turns a burst of entries into one
                    // flush. The event is set afterwards, so FlushLog waiters resume after the
                    // writer was flushed.
                    _logWriter.Flush();
                    _logFlushedEvent.Set();
                }

                // If _pendingLogItems was completed and drained, break out.
                if (_pendingLogItems.IsCompleted)
                    break;
            }

            // Reached after the null item or after completion; appends the end marker and
            // statistics and closes the file.
            WriteLogEnd();

            // _curErrorLogPath is set only after an error or exception requested a copy. Copying
            // again after closing puts the finished log, end block included, in the error log
            // folder.
            if (_curErrorLogPath != null)
                CopyToErrorLogs();
        }

        /// <summary>
        /// Overwrites the error log copy with the current usage log; every exception is swallowed,
        /// so this never throws to callers.
        /// </summary>
        private static void CopyToErrorLogs()
        {
            try
            {
                File.Copy(_curLogFilePath, _curErrorLogPath, overwrite: true);
            }
            catch
            {
                // Intentionally do nothing.
            }
        }

        /// <summary>
        /// Blocks the caller until the logger thread has flushed. With copyToErrorLogs the log is
        /// then copied into the error log folder under the same file name.
        /// </summary>
        internal static void FlushLog(bool copyToErrorLogs = false)
        {
            // Before the thread starts, or after Shutdown has disposed the event, there is nothing
            // to wait for.
            if (_loggerThread == null || _logFlushedEvent == null)
                return;

            _logFlushedEvent.WaitOne();

            if (copyToErrorLogs)
            {
                // The target path is fixed on the first copy request and kept, so later copies and
                // the final copy at thread exit overwrite one file.
                if (_curErrorLogPath == null)
                    _curErrorLogPath = Path.Combine(_errorLogDir, Path.GetFileName(_curLogFilePath));
                CopyToErrorLogs();
            }
        }

        /// <summary>
        /// Assigned by WriteSystemInfo from MachineId.txt; null until the header has been written.
        /// </summary>
        public static String MachineId { get { return _machineId; } }

        [ExcludeFromCodeCoverage]
        private static void DeleteOldLogFiles()
        {
            var oldLogFiles = Directory.GetFiles(_logDir, "*.rslog");

            // Delete log files which were created more than 3 weeks ago.
            DateTime threshold = DateTime.Now.AddDays(-21);

            foreach (var file in oldLogFiles)
            {
                try
                {
                    // Creation time is compared against the threshold; a file whose check or
                    // deletion fails is left in place until the next start.
                    if (File.GetCreationTime(file) < threshold)
                    {
                        File.Delete(file);
                    }
                }
                catch
                {
                    // Intentionally left empty: just skip deleting this file.
                }
            }
        }

        /// <summary>
        /// Sends every usage log except the current one to the service and deletes each file once
        /// it is sent, all on a thread-pool task.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void UploadLogFiles(string svcUrl)
        {
            Task.Factory.StartNew(() =>
            {
                // The list is taken before the connectivity check. When WebHelper reports no
                // connectivity, for example because BlockInternetAccess is "true" in the app
                // settings, nothing is uploaded or deleted.
                var logFiles = Directory.GetFiles(_logDir, "*.rslog");

                if (!WebHelper.HasInternetConnectivity)
                    return;

                using (var webClient = new WebClient())
                {
                    int nfails = 0; // Consecutive fails since last success
                    foreach (var file in logFiles)
                    {
                        // The case-insensitive path match keeps the log being written out of the
                        // upload.
                        if (string.Equals(file, _curLogFilePath, StringComparison.OrdinalIgnoreCase))
                            continue;
                        // Three failures in a row stop the loop, and a success resets the count.
                        // Example: fail, fail, ok, fail, fail keeps going, while fail, fail, fail
                        // stops before the fourth file.
                        if (nfails >= 3)
                            break;
                        try
                        {
                            string contentsUnzipped = File.ReadAllText(file);

                            // A file without the end marker never reached WriteLogEnd. A copy is
                            // kept among the error logs, and the file is still uploaded and
                            // deleted below.
                            if (!contentsUnzipped.Contains(_logEndMarker))
                            {
                                // Keep a copy of incomplete logs among the error logs.
                                var destPath = Path.Combine(_errorLogDir, Path.GetFileName(file));
                                File.Copy(file, destPath, overwrite: true);
                            }

                            // The GZip stream is disposed before ToArray so that all compressed
                            // bytes, including the trailer, are in the memory stream.
                            MemoryStream compressedWriter = new MemoryStream();
                            using (var gzip = new System.IO.Compression.GZipStream(compressedWriter, System.IO.Compression.CompressionMode.Compress))
                            {
                                byte[] fileUncompressed = File.ReadAllBytes(file);
                                gzip.Write(fileUncompressed, 0, fileUncompressed.Length);
                            }
                            // The gzip bytes are Base64 encoded and sent as ASCII text; the query
                            // parameter tells the service that the payload is compressed.
                            string contents = Convert.ToBase64String(compressedWriter.ToArray());

                            webClient.UploadData(svcUrl + "?compression=gzip", System.Text.Encoding.ASCII.GetBytes(contents));
                            Thread.Sleep(50);
                            // The file is deleted only after UploadData returned without an
                            // exception, so a failed upload leaves it for a later session.
                            File.Delete(file);

                            nfails = 0;
                        }
                        catch
                        {
                            // Any failure in reading, copying, compressing or uploading counts
                            // towards the limit, and the loop moves on to the next file.
                            ++nfails;
                            // Intentionally left empty: try uploading the next file.
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Writes the hardware and OS part of the header as Key=Value lines, with lists joined by
        /// '|', and loads _machineId as it does so.
        /// </summary>
        public static void WriteSystemInfo(TextWriter logWriter)
        {
            var machineIdFilePath = Path.Combine(ApiConfiguration.CommonAppDataDirectory, "MachineId.txt");
            // The identifier is a GUID created once and kept in the common application data
            // folder, so later sessions reuse it; a failed write is ignored.
            if (!File.Exists(machineIdFilePath))
            {
                try { File.WriteAllText(machineIdFilePath, Guid.NewGuid().ToString()); }
                catch { }
            }
            _machineId = File.ReadAllText(machineIdFilePath);

            // CPU cores
            var pcpus = new System.Management.ManagementObjectSearcher("Select * from Win32_Processor").Get();
            // Cores are summed over all processor objects, so two processors with 8 cores each
            // report 16; identical processor names are written once because of Distinct.
            int ncores = 0;
            var cpunames = new System.Collections.Generic.List<string>();
            foreach (System.Management.ManagementObject queryObj in pcpus)
            {
                ncores += int.Parse(queryObj["NumberOfCores"].ToString());
                cpunames.Add(queryObj["Name"].ToString());
            }

            // Domain
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            // Graphics Card
            var gfxCards = new System.Management.ManagementObjectSearcher("Select * from Win32_VideoController").Get().OfType<System.Management.ManagementObject>().ToList();

            // Only the first computer system object is used; when there is none, the manufacturer
            // and model lines are skipped.
            var computerSystem = new System.Management.ManagementObjectSearcher("Select * from Win32_ComputerSystem").Get().OfType<System.Management.ManagementObject>().FirstOrDefault();

            var macAddrs = GetMACAddresses();

            // RAM
            var mem = new Win32.MEMORYSTATUSEX();
            Win32.GlobalMemoryStatusEx(mem);

            // System information block starts here
            logWriter.WriteLine("MachineId=" + _machineId);
            logWriter.WriteLine("OSIdentifier=" + Environment.OSVersion.ToString());
            logWriter.WriteLine("OSVersion=" + Environment.OSVersion.Version.ToString());
            logWriter.WriteLine("OSLanguage=" + CultureInfo.InstalledUICulture.Name + "|" + CultureInfo.InstalledUICulture.EnglishName);
            logWriter.WriteLine("OSBitness=" + (Environment.Is64BitOperatingSystem ? "64" : "32"));
            logWriter.WriteLine("CLRVersion=" + Environment.Version);
            logWriter.WriteLine("Locale=" + CultureInfo.CurrentCulture.Name + "|" + CultureInfo.CurrentCulture.EnglishName);

            logWriter.WriteLine("ProcessorCoreCount=" + ncores);
            logWriter.WriteLine("ProcessorLogicalCount=" + Environment.ProcessorCount);
            logWriter.WriteLine("ProcessorNames=" + string.Join("|", cpunames.Distinct()));
            logWriter.WriteLine("PhysicalMemory=" + mem.ullTotalPhys);

            if (gfxCards.Count > 0)
            {
                try {
                    logWriter.WriteLine("GfxCardNames=" + string.Join("|", gfxCards.Select(m => m["Name"].ToString())));
                    // DriverDate is a WMI datetime string whose first 8 characters are the date.
                    // Any failure here skips the remaining graphics lines, but lines already
                    // written stay in the log.
                    logWriter.WriteLine("GfxDriverDates=" + string.Join("|", gfxCards.Select(m => m["DriverDate"].ToString().Substring(0, 8))));
                    logWriter.WriteLine("GfxDriverVersions=" + string.Join("|", gfxCards.Select(m => m["DriverVersion"].ToString())));
                } catch {
                    // Ignore gfxcard info
                }
            }

            logWriter.WriteLine("NumDisplays=" + System.Windows.Forms.Screen.AllScreens.Length.ToString());
            logWriter.WriteLine("PrimaryDisplayResolution=" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width + "x" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);

            logWriter.WriteLine("Renderer=" + DRAVEVIO.Robotics.RobotStudio.Options.GetValue("RobotStudio", "Graphics.Renderer"));
            // An empty or blank domain name is written as <local>.
            logWriter.WriteLine("Domain=" + (string.IsNullOrWhiteSpace(ipGlobalProperties.DomainName) ? "<local>" : ipGlobalProperties.DomainName));
            // Each value stays <unknown> when GetMACAddresses found no matching adapter.
            logWriter.WriteLine("LanMAC=" + macAddrs.Item1);
            logWriter.WriteLine("WirelessMAC=" + macAddrs.Item2);

            if (computerSystem != null)
            {
                logWriter.WriteLine("ComputerManufacturer=" + computerSystem["Manufacturer"].ToString());
                logWriter.WriteLine("ComputerModel=" + computerSystem["Model"].ToString());
                logWriter.WriteLine("PCSystemType=" + computerSystem["PCSystemType"].ToString());
            }

            logWriter.Flush();
        }

        private static string GetPointingDeviceType(System.Management.ManagementObject pd)
        {
            try
            {
                switch ((ushort)pd["PointingType"])
                {
                    case 3:
                    case 9:
                        return "Mouse";
                    case 4:
                        return "TrackBall";
                    case 5:
                        return "TrackPoint";
                    case 6:
                        return "GlidePoint";
                    case 7:
                        return "TouchPad";
                    case 8:
                        return "TouchScreen";
                    default:
                        break;
                }
            }
            catch { }
            return "Unknown";
        }

        private static void WriteSessionInfo(TextWriter logWriter)
        {
            var proc = Process.GetCurrentProcess();

            //
            // Licenses
            //
            var licenses = LicenseValidator.GetInstalledLicenses().Where(l => l.IsValid && !l.IsTrial);
            // licenses is a deferred query, so it is evaluated here for the features and again
            // when the Licenses line is written.
            var features = licenses.SelectMany(l => l.Features).Distinct().ToList();
            LicenseInformation premiumInfo;
            // Premium counts only if the lookup succeeds and the license is valid; trial status is
            // told apart when LicenseLevel is written.
            bool havePremium = LicenseValidator.GetLicenseInformation("Premium", out premiumInfo);
            if (havePremium)
                havePremium = premiumInfo.IsValid;

            //
            // Installation information
            //
            bool isMinimalInstall = !File.Exists(Path.Combine(ApiConfiguration.BinDirectory, "StationLogic.dll"));

            // Leave this at the top
            logWriter.WriteLine("SessionId=" + Guid.NewGuid().ToString());

            // Both values come from _startTimeUtc, which is set during type initialization and not
            // when Initialize runs.
            logWriter.WriteLine("SessionStart=" + _startTimeUtc.ToLocalTime().ToString(CultureInfo.InvariantCulture));
            logWriter.WriteLine("SessionStartUtc=" + _startTimeUtc.ToString(CultureInfo.InvariantCulture));
            logWriter.WriteLine("AppVersion=" + proc.MainModule.FileVersionInfo.FileVersion);
            logWriter.WriteLine("BuildTag=" + ApiConfiguration.BuildTag);
            logWriter.WriteLine("AppBitness=" + (Environment.Is64BitProcess ? "64" : "32"));
            logWriter.WriteLine("AppLanguage=" + CultureInfo.CurrentUICulture.Name + "|" + CultureInfo.CurrentUICulture.EnglishName);

            // Each license is written as Type;key, with VendorInfo in place of the key when the
            // activation key is empty.
            logWriter.WriteLine("Licenses=" + string.Join("|", licenses.Select(
                l => l.Type + ";" + (string.IsNullOrEmpty(l.ActivationKey) ? l.VendorInfo : l.ActivationKey))));
            logWriter.WriteLine("LicenseFeatures=" + string.Join("|", features));
            // Example: a valid premium trial gives Trial, a valid non-trial premium gives Premium,
            // and no valid premium gives Free.
            logWriter.WriteLine("LicenseLevel=" + (havePremium ? premiumInfo.IsTrial ? "Trial" : "Premium" : "Free"));
            logWriter.WriteLine("PremiumLicenseType=" + (havePremium ? premiumInfo.Type.ToString() : "NA"));
            logWriter.WriteLine("MinimalInstall=" + isMinimalInstall.ToString());

            logWriter.WriteLine("BackstageStartPage=" + DRAVEVIO.Robotics.RobotStudio.Options.GetValue("RobotStudio", "Backstage.StartPage"));
            logWriter.WriteLine("ColorTheme=" + DRAVEVIO.Robotics.RobotStudio.Options.GetValue("RobotStudio", "Appearance.ColorTheme"));

            logWriter.Flush();
        }

        /// <summary>
        /// Writes the additional info about the log file: end tag, performance info, additional info etc.
        /// </summary>
        private static void WriteLogEnd()
        {
            try
            {
                var proc = Process.GetCurrentProcess();

                _logWriter.WriteLine(_logEndMarker);
                _logWriter.WriteLine("----STATS BEGIN----");
                // Uses the same start time as the entry timestamps, in TimeSpan's constant format,
                // such as 01:02:03.4567890.
                _logWriter.WriteLine("TotalTime=" + (DateTime.UtcNow.Subtract(_startTimeUtc)).ToString(null, CultureInfo.InvariantCulture));
                _logWriter.WriteLine("TotalProcessorTime=" + proc.TotalProcessorTime.ToString(null, CultureInfo.InvariantCulture));
                _logWriter.WriteLine("PeakWorkingSet=" + proc.PeakWorkingSet64);
                _logWriter.WriteLine("PeakVirtualSize=" + proc.PeakVirtualMemorySize64);
                _logWriter.WriteLine("----STATS END----");

                // Clearing the writer after Close marks the log as finished. Any exception in the
                // block is swallowed, so the statistics may be partial.
                _logWriter.Close(); _logWriter = null;
            }
            catch
            {
                // Logging the log is not an activity suitable for logging, muhaha!
            }
        }

        /// <summary>
        /// Writes the header in a fixed order: version line, HEADER BEGIN, system info, session
        /// info, HEADER END and LOG BEGIN. Entries follow after that.
        /// </summary>
        private static void InitializeLog()
        {
            try
            {
                // Indicate version 1 (terminates with nonempty line)
                _logWriter.WriteLine("RobotStudioUsage|V1");
                // The version line is flushed on its own so it reaches the file even if collecting
                // the header fails.
                _logWriter.Flush();

                _logWriter.WriteLine("----HEADER BEGIN----");

                WriteSystemInfo(_logWriter);
                WriteSessionInfo(_logWriter);

                _logWriter.WriteLine("----HEADER END----");
                _logWriter.WriteLine("----LOG BEGIN----");
                _logWriter.Flush();
            }
            catch (Exception ex)
            {
                // After a failure the header stays incomplete, and LOG BEGIN is not written. The
                // exception text is appended in place of the rest.
                if (_logWriter != null)
                {
                    try
                    {
                        // Log log creation failure -this is possible after log is initially created.
                        // Don't log this from GUI thread since according to MSDN, exceptions can't be ruled out
                        // and GUI doesn't recover well.
                        _logWriter.WriteLine("----LOG CREATION FAILURE----");
                        _logWriter.WriteLine(ex.ToString());
                        _logWriter.Flush();
                    }
                    catch
                    {
                        // We try to log failure to create log - if this fails then we give up gracefully
                    }
                }
            }
        }

        private static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    Log("SystemEvent", "Resume");
                    break;
                case PowerModes.Suspend:
                    Log("SystemEvent", "Suspend");
                    // On Suspend the caller waits until queued entries are flushed, so they are
                    // written before the machine sleeps.
                    FlushLog();
                    break;
            }
        }

        /// <summary>
        /// Stops logging. The null item and CompleteAdding make the logger thread leave its loop,
        /// write the end block and close the file.
        /// </summary>
        internal static void Shutdown()
        {
            if (_pendingLogItems == null)
                return;
            // The null item goes after everything already queued, so pending entries are written
            // first.
            _pendingLogItems.Add(null);
            _pendingLogItems.CompleteAdding();

            // Waits up to five seconds for the end block; if the thread is still running after
            // that, it is aborted.
            bool joined = _loggerThread.Join(5000);
            if (!joined)
                _loggerThread.Abort();

            // A null queue turns later logging calls into no-ops, and a null event makes FlushLog
            // return at once.
            _pendingLogItems = null;

            _logFlushedEvent.Dispose();
            _logFlushedEvent = null;
        }

        /// <summary>
        /// Log a RobotStudio API call as: &lt;reltime&gt;|arg1|arg2|...
        /// Calls with zero arguments are ignored.
        /// </summary>
        /// <param name="args"></param>
        public static void Log(params string[] args)
        {
            if (_pendingLogItems == null) return;

            if (args.Length == 0)
                return;

            // Example: Log("SystemEvent", "Resume") called 65.5 seconds after start becomes
            // 00:01:05.5000000|SystemEvent|Resume.
            string relTime = DateTime.UtcNow.Subtract(_startTimeUtc).ToString(null, CultureInfo.InvariantCulture);
            InternalLog(relTime + "|" + string.Join("|", args));
        }

        /// <summary>
        /// Log an error as: &lt;reltime&gt;|Error|arg1|arg2|... and copy the log to the error logs.
        /// Calls with zero arguments are ignored.
        /// </summary>
        /// <param name="args"></param>
        public static void LogError(params string[] args)
        {
            if (_pendingLogItems == null) return;

            if (args.Length == 0)
                return;

            string relTime = DateTime.UtcNow.Subtract(_startTimeUtc).ToString(null, CultureInfo.InvariantCulture);
            // Same format as Log with Error as the second field; FlushLog(true) then blocks until
            // the entry is flushed and copies the log to the error folder.
            InternalLog(relTime + "|Error|" + string.Join("|", args));

            FlushLog(true);
        }

        internal static void LogException(Exception ex, bool userVisible)
        {
            if (_pendingLogItems == null) return;

            if (ex == null)
                throw new ArgumentNullException("ex");

            // Don't log everything - in particular don't log crazy exception amounts coming from a single problem
            _exceptionCount++;
            // Only the first 400 calls are logged. The counter keeps rising, so the cap holds for
            // the rest of the session.
            if (_exceptionCount > 400)
                return;

            // For an AggregateException that has an inner exception, the inner exception's type is
            // reported instead.
            var exceptionClass = (ex is AggregateException) && ex.InnerException != null ? ex.InnerException.GetType().FullName : ex.GetType().FullName;

            // A new GUID marks each exception entry; the detail block follows as a separate queue
            // item.
            Log("Exception", Guid.NewGuid().ToString("D"), exceptionClass, userVisible ? "UserVisible" : "Silent");

            // Write exception after it.
            var sb = new StringBuilder();
            sb.AppendLine("----EXCEPTION BEGIN----");
            ExceptionHelper.WriteException(sb, ex);
            sb.AppendLine("----EXCEPTION END----");
            // The whole multi-line block is a single queue item, so entries from other threads
            // cannot end up inside it.
            InternalLog(sb.ToString());

            FlushLog(copyToErrorLogs: true);
        }

        private static void InternalLog(string item)
        {
            // The event is reset before the item is queued; the logger thread sets it again after
            // it has flushed with an empty queue.
            _logFlushedEvent.Reset();
            _pendingLogItems.Add(item);
        }

        /// <summary>
        /// Returns the LAN and wireless addresses as six hex pairs joined by hyphens; when several
        /// adapters match, the last one found wins.
        /// </summary>
        private static Tuple<string, string> GetMACAddresses()
        {
            string lanMAC = "<unknown>";
            string wirelessMAC = "<unknown>";
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                {
                    // The LAN address is only taken from Ethernet-type adapters whose lower-case
                    // description contains one of these words; other Ethernet adapters are
                    // skipped.
                    string s = ni.Description.ToLower();
                    if (s.Contains("gigabit") ||
                        s.Contains("pro/100") || s.Contains("10/100") || s.Contains("1000") ||
                        s.Contains("fast ethernet"))
                    {
                        byte[] ba = ni.GetPhysicalAddress().GetAddressBytes();
                        // An address that is not exactly 6 bytes long leaves the value unchanged.
                        if (ba.Length == 6)
                            lanMAC = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", ba[0], ba[1], ba[2], ba[3], ba[4], ba[5]);
                    }
                }
                else if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    byte[] ba = ni.GetPhysicalAddress().GetAddressBytes();
                    if (ba.Length == 6)
                        wirelessMAC = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", ba[0], ba[1], ba[2], ba[3], ba[4], ba[5]);
                }
            }

            return new Tuple<string, string>(lanMAC, wirelessMAC);
        }
    }
}
