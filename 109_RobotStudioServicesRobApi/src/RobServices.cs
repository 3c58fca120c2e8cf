/*
 * Wraps a controller connection with higher-level workflows: checking and releasing mastership,
 * taking a backup and bringing it to a local or controller target, restoring a backup from local
 * or controller paths, restarting and waiting for reconnection, and deciding whether an action
 * should be enabled. Backup and restore both choose a transfer route from the path prefix ("ctrl:"
 * or local), the controller's location type and the VirtualRoot flag. They stage data in temporary
 * folders on the controller or the local disk and record each staged path in a list that Cleanup
 * removes in a finally block. Transfers may be packed into one archive, by the controller for
 * backups and by external programs run through ExecuteProgram for restores, unless the longest
 * relative path exceeds MaxPathLengthForCompress. BackupTask exposes a task that completes when
 * the latest BackupAsync call finishes.
 */
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Retained;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Class with helper methods for common usage scenarios
    /// </summary>
    public class RobServices
    {
        /// <summary>
        /// Folder of the executing assembly, assigned once by the static constructor and read-only
        /// from outside this class.
        /// </summary>
        internal static string BinDir { get; private set; }

        /// <summary>
        /// The same scope is passed to both CheckRestore and Restore, so the check and the actual
        /// restore cover the same settings.
        /// </summary>
        const RobRestoreInclude _restoreOptions = RobRestoreInclude.AllNonSystemSettings;

        /// <summary>
        /// Every method of this class reads controller state from this connection or sends commands
        /// through it, so instances share that connection's state and events.
        /// </summary>
        readonly RobControllerConnection _connection;
        /// <summary>
        /// Replaced at the start of each BackupAsync call and completed in its finally block; it
        /// stays null until the first backup starts, and BackupTask maps null to an already
        /// completed task.
        /// </summary>
        TaskCompletionSource<object> _backupTCS;

        static RobServices()
        {
            BinDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Internal, so instances are created only from within this assembly, each bound to one
        /// connection.
        /// </summary>
        internal RobServices(RobControllerConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Checks if all given resources are held by us or available to us before checking other exclusions
        /// </summary>
        /// <param name="resources"> The resource to check</param>
        /// <returns>Returns true if mastership for resources is available, false if not</returns>
        public bool MastershipAvailable(params RobMastershipResource[] resources)
        {
            // In Virtual VC it doesn't care about mastership, just return true
            if (_connection.GetRetained().State.OperatingMode == RobControllerOperatingMode.Virtual)
            {
                return true;
            }

            // An empty resource list falls through to true. A resource blocks only when a
            // mastership record exists, its status is not None and this connection does not hold
            // it; a null record counts as available.
            foreach (var resource in resources)
            {
                var mship = _connection.GetRetained().State.GetMaster(resource);
                if (mship != null && mship.Status != RobMastershipStatus.None && !mship.HeldByMe)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Releases all mastership to make it available for us.
        /// </summary>
        public async Task ReleaseAllMastership()
        {
            // The releases run one after another and each is awaited, so an exception on RAPID
            // prevents the Motion and CFG releases.
            await ReleaseMastership(RobMastershipResource.RAPID);
            await ReleaseMastership(RobMastershipResource.Motion);
            await ReleaseMastership(RobMastershipResource.CFG);
        }

        async Task ReleaseMastership(RobMastershipResource robMastershipResource)
        {
            // Reads mastership info from the controller rather than the retained state and
            // releases only what this connection holds; resources held by others or by no one are
            // left alone.
            var mship = await _connection.Mastership.GetInfo(robMastershipResource);
            if (mship != null && mship.HeldByMe)
            {
                await _connection.Mastership.TryRelease(robMastershipResource);
            }
        }

        /// <summary>
        /// Returns the longest entry path under path, rewritten to start with the last folder name
        /// of path, or null on any exception, including cancellation through ct. BackupAsync uses
        /// the result to decide whether the backup may be packed before download.
        /// </summary>
        public async Task<string> GetLongestFilePath(string path, CancellationToken ct)
        {
            try
            {
                string maxFilePath = path;
                List<RobFileInfo> fileInfos = new List<RobFileInfo>();
                // Seeds the list with the top-level entries; the loop below appends the contents
                // of each subdirectory it meets.
                fileInfos.AddRange(await _connection.FileTransfer.ListDirectory(maxFilePath, ct, null).ConfigureAwait(false));
                // Count is re-read on every iteration, so entries appended inside the loop are
                // visited too, giving a breadth-first walk of the whole tree without recursion.
                for (int i = 0; i < fileInfos.Count; i++)
                {
                    RobFileInfo fileInfo = fileInfos[i];
                    if (fileInfo.IsDirectory)
                    {
                        fileInfos.AddRange(await _connection.FileTransfer.ListDirectory(fileInfo.Path, ct, null).ConfigureAwait(false));
                    }
                }

                if (fileInfos.Count > 0)
                {
                    // Directories are included, so a deep empty folder can win. OrderBy is stable,
                    // so among equally long paths the one listed last is chosen.
                    maxFilePath = fileInfos.OrderBy(fi => fi.Path.Length).Last().Path;
                }
                if (_connection.ControllerInfo.LocationType == RobCtrlLocation.Local)
                {
                    // Local controllers use file system paths, so removing the parent folder of
                    // path leaves a separator and the folder name, e.g. path C:\a\home and longest
                    // entry C:\a\home\x\y.txt give \home\x\y.txt.
                    maxFilePath = Path.GetFullPath(maxFilePath).Replace(Path.GetDirectoryName(Path.GetFullPath(path)), "");
                }
                else
                {
                    // For remote controllers, when entry paths begin with path, e.g. path
                    // ctrl:/hd0a/home and entry ctrl:/hd0a/home/x/y.txt, removing path leaves
                    // /x/y.txt and the result is /home/x/y.txt; with no entries the result is
                    // /home.
                    maxFilePath = "/" + Path.GetFileName(path) + maxFilePath.Replace(path, "");
                }
                return maxFilePath;
            }
            catch
            {
                // A null result reaches BackupAsync as an unknown length, and its null-conditional
                // comparison then leaves compression switched on.
                return null;
            }
        }
        /// <summary>
        /// Returns a null task if no Backup is ongoing
        /// </summary>
        public Task BackupTask => _backupTCS?.Task ?? Task.FromResult<object>(null);

        /// <summary>
        /// Number of hex characters taken from a GUID for temporary names, e.g. the first 8 of the
        /// 32 characters of a "N" formatted GUID.
        /// </summary>
        const int TempBackupNameLength = 8;

        /// <param name="targetPath">Target path in local format for a backup (zip file or directory) or controller format (ctrl: schema)</param>
        public async Task BackupAsync(string targetPath, CancellationToken cancellationToken, string maxFilePath = null)
        {
            // Cancellation is checked before _backupTCS is replaced, so a call cancelled up front
            // leaves the previous BackupTask unchanged.
            cancellationToken.ThrowIfCancellationRequested();
            // From here on the finally block always completes this source, so BackupTask stays
            // pending until the staged paths have been removed.
            _backupTCS = new TaskCompletionSource<object>();

            RobRetainedEventLog log = null;
            RobRetainedEventLogMessage elogError = null;
            // Each temporary path created on the controller or locally is added here, and Cleanup
            // deletes them in the finally block whether the backup succeeds or fails.
            List<string> cleanup = new List<string>();
            // Zero means no backup-event subscription was made, which tells Cleanup to skip
            // unsubscribing.
            uint subscription = 0;
            // Starts true and is cleared when the route or the path lengths rule out packing the
            // backup on the controller before download.
            bool compress = true;

            void OnLogMessageAdded(RobRetainedEventLogMessage msg)
            {
                // Only the first error message with an Id from 11020 to 11299 is kept; later ones
                // do not replace it. The failure branch below reads it to choose the error code.
                if (elogError == null && msg.Message.Type == RobEventLogMessageType.Error && msg.Id >= 11020 && msg.Id <= 11299) elogError = msg;
            }

            try
            {
                // Names the controller-side staging folder and, on the archive route, the folder
                // expected after local unpacking.
                string tempName = Guid.NewGuid().ToString("N").Substring(0, TempBackupNameLength);
                var envvar = await _connection.GetRetained().EnvironmentVars.ConfigureAwait(false);
                RobBackupEvent backupResult = RobBackupEvent.NoResponse;
                uint seqNo = 0;

                // Virtual-root and local controllers use the $TEMP alias; others use the
                // controller's Temp environment variable.
                string temp = _connection.VirtualRoot || _connection.ControllerInfo.LocationType == RobCtrlLocation.Local ? "$TEMP" : envvar.Temp;

                // A single tar file is requested only when the controller passes the 6.6.0 version
                // check and the target ends in .tar; otherwise the controller writes a folder.
                bool backupCompress = _connection.CheckVersion(6, 6, 0) && targetPath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase);
                bool backupZip = targetPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);

                string backupDir;

                // A ctrl: target is written directly by the controller, so any folder or file
                // already at that path is removed first.
                if (targetPath.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                {
                    backupDir = targetPath;

                    if (await _connection.FileTransfer.DirectoryExists(targetPath).ConfigureAwait(false))
                    {
                        await _connection.FileTransfer.RemoveDirectoryRecursive(targetPath, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        if (await _connection.FileTransfer.FileExists(targetPath).ConfigureAwait(false))
                        {
                            await _connection.FileTransfer.DeleteFile(targetPath).ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    // A local controller without virtual root writes straight into a local temp
                    // folder, which is later copied or zipped to the target.
                    if (_connection.ControllerInfo.LocationType == RobCtrlLocation.Local && !_connection.VirtualRoot)
                    {
                        backupDir = RobFileServices.GetTempPath();
                        if (backupCompress)
                        {
                            backupDir += ".tar";
                        }
                        cleanup.Add(backupDir);
                    }
                    else
                    {
                        // This branch is reached by a local controller only when it has a virtual
                        // root. Such controllers, and remote VRC controllers with a virtual root,
                        // skip archive packing and are downloaded as a folder.
                        if (_connection.ControllerInfo.LocationType == RobCtrlLocation.Local)
                        {
                            compress = false;
                        }
                        if (_connection.ControllerInfo.LocationType == RobCtrlLocation.RemoteVRC && _connection.VirtualRoot)
                        {
                            compress = false;
                        }
                        // E.g. Temp /hd0a/temp and tempName 1a2b3c4d give
                        // ctrl:/hd0a/temp/1a2b3c4d, with .tar appended when backupCompress is set.
                        backupDir = "ctrl:" + temp + "/" + tempName;
                        if (backupCompress)
                        {
                            backupDir += ".tar";
                        }
                        cleanup.Add(backupDir);
                    }
                }

                backupResult = RobBackupEvent.NoResponse;
                seqNo = 0;

                if (!_connection.IsRWS)
                {
                    // Non-RWS connections report progress through backup events; the callback
                    // stores the event and sequence number that the polling loop reads.
                    subscription = await _connection.BackupRestore.SubscribeOnBackupEvents((e, n) => { backupResult = e; seqNo = n; }).ConfigureAwait(false);
                }

                log = await _connection.GetRetained().EventLog.ConfigureAwait(false);
                // Attached before the backup command so error messages raised during the backup
                // are caught; the finally block detaches it.
                log.MessageAdded += OnLogMessageAdded;

                cancellationToken.ThrowIfCancellationRequested();
                // The backup command takes a ctrl: path with forward slashes, so a local temp path
                // such as C:\Temp\x becomes ctrl:C:/Temp/x.
                string back = backupDir.Replace('\\', '/');
                if (!back.StartsWith("ctrl:"))
                {
                    back = "ctrl:" + back;
                }
                // Task 936262: Controller software version 6.6 releases return a file named <file_name>.tar extension on
                // backup completion for the system parameter backup resource. subsequently controller software version 6.7
                // has the file name updated without the .tar extension.
                // For this reason the file should be sent without the .tar extension. 
                if (backupCompress)
                {
                    // Removing the last four characters turns x.tar into x; backupDir keeps the
                    // extension for the later download and cleanup.
                    back = back.Substring(0, back.Length - 4);
                }
                await _connection.BackupRestore.Backup(back, backupCompress).ConfigureAwait(false);

                // Polls at most 1500 times with 200 ms pauses, about five minutes plus request
                // time, checking cancellation and the connection on each round.
                for (int i = 0; i < 1500; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!_connection.IsConnected)
                    {
                        // A lost connection ends the wait at once with a connect error instead of
                        // waiting for the timeout.
                        throw new RobApiException(RobHResult.ROB_E_CONNECT, "");
                    }

                    if (_connection.IsRWS)
                    {
                        // RWS connections have no event subscription, so the state is queried each
                        // round: None counts as finished and Error as failure, while any other
                        // state keeps waiting.
                        var state = await _connection.BackupRestore.GetBackupState().ConfigureAwait(false);
                        if (state == RobBackupState.None)
                        {
                            backupResult = RobBackupEvent.BackupFinished;
                        }
                        else if (state == RobBackupState.Error)
                        {
                            backupResult = RobBackupEvent.Failure;
                        }
                    }
                    if (backupResult != RobBackupEvent.NoResponse)
                    {
                        break;
                    }
                    await Task.Delay(200).ConfigureAwait(false);
                }

                if (backupResult == RobBackupEvent.NoResponse)
                {
                    throw new RobApiException(RobHResult.ROB_E_TIMEOUT, "Backup timeout");
                }
                else if (backupResult == RobBackupEvent.Failure)
                {
                    // The pause gives the event log handler time to receive the matching error
                    // message before its Id is read.
                    await Task.Delay(500).ConfigureAwait(false);
                    RobHResult hresult = RobHResult.MSG_BACKUP_UNDEFINED_ERROR;
                    // Id 11036 selects its own HResult; any other Id, or no message, gives the
                    // undefined-error HResult, and the message then ends without an Id.
                    if (elogError?.Id == 11036)
                    {
                        hresult = RobHResult.MSG_BACKUP_NIVUI_INTERNAL_ERROR;
                    }
                    throw new RobApiException(hresult, "Backup Error: " + elogError?.Id);
                }



                // A ctrl: target already holds the backup; only local targets need the copy steps
                // below.
                if (!targetPath.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                {
                    if (_connection.ControllerInfo.LocationType == RobCtrlLocation.Local && !_connection.VirtualRoot)
                    {
                        // ClearPath runs on the target first, because ZipFile.CreateFromDirectory
                        // throws when the destination file already exists.
                        RobFileServices.ClearPath(targetPath);
                        if (backupZip)
                        {
                            // A .zip target is built from the staged folder; otherwise a tar
                            // backup is copied as one file and a folder backup as a folder.
                            System.IO.Compression.ZipFile.CreateFromDirectory(backupDir, targetPath);
                        }
                        else
                        {
                            if (backupCompress)
                            {
                                RobFileServices.CopyFile(backupDir, targetPath, true);
                            }
                            else
                            {
                                RobFileServices.CopyDirectory(backupDir, targetPath, true);
                            }
                        }
                    }
                    else
                    {
                        if (backupCompress)
                        {
                            // A tar backup on a remote controller is a single file and is
                            // downloaded straight to the target.
                            await RobFileTransferDesktopExtensionMethods.GetFile(_connection.FileTransfer, backupDir, targetPath, cancellationToken, null).ConfigureAwait(false);
                        }
                        else
                        {
                            // The longest path under the controller's Home folder is measured only
                            // if compression is still allowed, the caller gave no length and the
                            // controller type is Robot.
                            if (compress && maxFilePath == null && _connection.ControllerInfo.Type == RobCtrlType.Robot)
                            {
                                maxFilePath = await this.GetLongestFilePath(envvar.Home, cancellationToken).ConfigureAwait(false);
                            }

                            // A path longer than 90 characters switches compression off; a null
                            // length leaves it on.
                            if (maxFilePath?.Length > this.MaxPathLengthForCompress)
                            {
                                compress = false;
                            }

                            string backupZipOutput = null;
                            if (compress)
                            {
                                try
                                {
                                    // The controller packs the staged folder into its temp folder
                                    // and returns the archive path, which joins cleanup. Any
                                    // failure is reported as an internal exception and falls back
                                    // to a folder download.
                                    backupZipOutput = await _connection.BackupRestore.Compress(backupDir, "ctrl:" + temp).ConfigureAwait(false);
                                    cleanup.Add(backupZipOutput);
                                }
                                catch (Exception ex)
                                {
                                    RobHostServices.OnInternalException(ex, true);
                                    compress = false;
                                }
                            }

                            string localBackupDir;
                            if (!compress)
                            {
                                try
                                {
                                    // Folder route: the staged controller folder is downloaded
                                    // recursively into a new local temp folder.
                                    localBackupDir = RobFileServices.GetTempPath();
                                    cleanup.Add(localBackupDir);
                                    await RobFileTransferDesktopExtensionMethods.GetDirectory(_connection.FileTransfer, backupDir, localBackupDir, cancellationToken).ConfigureAwait(false);
                                }
                                catch (System.Net.WebException ex)
                                {
                                    // A cancelled web request becomes OperationCanceledException
                                    // so callers see a single cancellation type; other web errors
                                    // propagate unchanged.
                                    if (ex.Status == System.Net.WebExceptionStatus.RequestCanceled)
                                    {
                                        throw new OperationCanceledException();
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                            else
                            {
                                string tarTempPath;
                                string unzipTempPath;
                                try
                                {
                                    // Archive route: the archive is downloaded to a local temp
                                    // path and unpacked beside it. The result is expected in a
                                    // folder named tempName, matching the staging folder on the
                                    // controller.
                                    tarTempPath = RobFileServices.GetTempPath();
                                    cleanup.Add(tarTempPath);
                                    await RobFileTransferDesktopExtensionMethods.GetFile(_connection.FileTransfer, backupZipOutput, tarTempPath, cancellationToken, null).ConfigureAwait(false);

                                    unzipTempPath = Path.GetDirectoryName(tarTempPath);
                                    await DecompressLocal(tarTempPath, unzipTempPath).ConfigureAwait(false);
                                    localBackupDir = Path.Combine(unzipTempPath, tempName);
                                    cleanup.Add(localBackupDir);
                                }
                                catch (System.Net.WebException ex)
                                {
                                    if (ex.Status == System.Net.WebExceptionStatus.RequestCanceled)
                                    {
                                        throw new OperationCanceledException();
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }

                            // Finds the longest file path in the local copy and stamps every file
                            // with the current time; errors on one file or on the whole scan are
                            // ignored, leaving last empty if no file is found.
                            string last = "";
                            try
                            {
                                DateTime now = DateTime.Now;
                                foreach (var file in Directory.GetFiles(localBackupDir, "*", SearchOption.AllDirectories))
                                {
                                    if (last.Length < file.Length)
                                    {
                                        last = file;
                                    }
                                    try
                                    {
                                        new FileInfo(file).LastWriteTime = now;
                                    }
                                    catch { }
                                }
                            }
                            catch { }

                            // Builds the deepest path the copy will have, e.g. localBackupDir
                            // C:\T\ab, file C:\T\ab\x\y.cfg and target D:\B give D:\B\x\y.cfg.
                            // GetDirectoryName only probes for a too-long path before anything is
                            // copied.
                            string target = targetPath + last.Substring(localBackupDir.Length);
                            try
                            {
                                Path.GetDirectoryName(target);
                            }
                            catch (PathTooLongException)
                            {
                                throw new BackupFilesPathTooLongException();
                            }
                            RobFileServices.ClearPath(targetPath);
                            if (backupZip)
                            {
                                System.IO.Compression.ZipFile.CreateFromDirectory(localBackupDir, targetPath);
                            }
                            else
                            {
                                RobFileServices.CopyDirectory(localBackupDir, targetPath, true);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Detaches the log handler, removes staged paths and the subscription, then
                // completes BackupTask, in that order and also when the backup failed.
                if (log != null)
                {
                    log.MessageAdded -= OnLogMessageAdded;
                }
                await Cleanup(cleanup, subscription).ConfigureAwait(false);
                _backupTCS.SetResult(null);
            }
        }

        /// <summary>
        /// Thrown by BackupAsync when the deepest downloaded file would be too long at the target;
        /// deriving from PathTooLongException lets callers catch it as either type.
        /// </summary>
        public class BackupFilesPathTooLongException : PathTooLongException
        {
            public BackupFilesPathTooLongException()
            { }
        }

        /// <summary>
        /// Fixed limit of 90 characters, compared with relative longest-path lengths in BackupAsync
        /// and RestoreAsync to decide whether archive packing is used.
        /// </summary>
        public int MaxPathLengthForCompress
        {
            get
            {
                return 90;
            }
        }

        /// <summary>
        /// Tars a local folder into sourceName.tar in its parent folder, compresses that to
        /// sourceName.rzo in destPath with LZ4 or LZO, deletes the tar and returns the .rzo path. A
        /// ctrl: destination gives a faulted task rather than a thrown exception.
        /// </summary>
        static Task<string> CompressLocal(string sourcePath, string destPath, bool lz4)
        {
            if (destPath.StartsWith("ctrl:"))
            {
                return TaskUtils.Fail<string>(new RobApiException(RobHResult.ROB_E_FAIL, "Compress - Not allowed to mix controller and local paths."));
            }
            return Task.Run<string>(() =>
            {
                // The parent folder becomes the working directory, so the tar arguments need only
                // the relative folder name.
                var sourceDir = Win32.GetShortPath(Path.GetDirectoryName(sourcePath));
                var sourceName = Path.GetFileName(sourcePath);

                var args = $"-cf \"{sourceName}.tar\" \"{sourceName}\"";

                ExecuteProgram("tar.exe", args, sourceDir);

                var tarFilePath = Path.Combine(sourceDir, sourceName + ".tar");

                var outputFilePath = Path.Combine(destPath, sourceName + ".rzo");

                var scheme = lz4 ? "-lz4" : "-lzo";

                args = $"\"{tarFilePath}\" \"{outputFilePath}\" {scheme}";

                ExecuteProgram("comp.exe", args);

                File.Delete(tarFilePath);

                return outputFilePath;
            });
        }

        /// <summary>
        /// Reverses the packing step: decomp.exe writes filePath.tar, tar.exe extracts it into
        /// destPath, and the intermediate tar is deleted. A ctrl: destination gives a faulted task.
        /// </summary>
        static Task DecompressLocal(string filePath, string destPath)
        {
            if (destPath.StartsWith("ctrl:"))
            {
                return TaskUtils.Fail(new RobApiException(RobHResult.ROB_E_FAIL, "Compress - Not allowed to mix controller and local paths."));
            }
            return Task.Run(() =>
            {
                var tarFile = Win32.GetShortPath(filePath + ".tar");

                ExecuteProgram("decomp.exe", $"\"{filePath}\" \"{tarFile}\"");

                ExecuteProgram("tar.exe", $"-xf \"{tarFile}\"", Win32.GetShortPath(destPath));

                File.Delete(tarFile);
            });
        }

        /// <summary>
        /// Runs a helper program hidden from a fixed folder under Common Program Files (x86), in
        /// workingDir or the application base folder, and blocks for up to 300000 ms (five
        /// minutes).
        /// </summary>
        static void ExecuteProgram(string exeName, string args, string workingDir = null)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), @"DRAVEVIO Industrial IT\Robotics IT\RobInstallAPI");
            var process = Process.Start(new ProcessStartInfo()
            {
                FileName = Path.Combine(path, exeName),
                Arguments = args,
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = workingDir ?? AppDomain.CurrentDomain.BaseDirectory,
            });
            // A timeout, or a nonzero exit code once the process has ended, becomes a
            // RobApiException naming the program.
            if (!process.WaitForExit(300000))
            {
                throw new RobApiException(RobHResult.ROB_E_TIMEOUT, $"{exeName} timeout");
            }
            if (process.ExitCode != 0)
            {
                throw new RobApiException(RobHResult.ROB_E_FAIL, $"{exeName} returned {process.ExitCode}");
            }
        }

        /// <param name="backupPath">Folder, file or ctrl: path</param>
        public async Task<bool> RestoreAsync(string backupPath, RobRestoreIgnoreMismatch ignore, bool waitForRestart, bool checkRestore, Func<RobRestoreMismatchInfo, bool> mismatchCallback, RobRestoreIncludeControllerSettings includeCtrlSettings = RobRestoreIncludeControllerSettings.Exclude, RobRestoreIncludeSafetySettings includeSafetySettings = RobRestoreIncludeSafetySettings.Exclude, RobRestoreIncludeUasSettings includeUasSettings = RobRestoreIncludeUasSettings.Exclude)
        {
            // Captured before the first await, because later awaits use ConfigureAwait(false); the
            // mismatch callback is posted back to this context.
            var ctx = SynchronizationContext.Current;
            // Set only after the restore command has completed and mastership is cleared, so a
            // declined mismatch returns false without restoring.
            var success = false;
            // Set wherever restorePath points at a temporary copy made here; it is passed on to
            // the Restore command.
            var deleteBackup = false;
            var cleanup = new List<string>();
            EventHandler connectionHandler = null;
            var compress = true;
            var localVC = _connection.ControllerInfo.LocationType == RobCtrlLocation.Local;

            try
            {
                var envvar = await _connection.GetRetained().EnvironmentVars.ConfigureAwait(false);
                string temp = _connection.VirtualRoot || _connection.ControllerInfo.LocationType == RobCtrlLocation.Local ? "$TEMP" : envvar.Temp;

                string restorePath;

                // A ctrl: path is used as given.
                if (backupPath.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                {
                    restorePath = backupPath;
                }
                else if (localVC && !_connection.VirtualRoot)
                {
                    // A local controller without virtual root reads the local disk: an archive
                    // file is extracted to temp, a UNC share folder is copied to local temp, and
                    // any other folder is used in place, each as a ctrl: path.
                    if (File.Exists(backupPath))
                    {
                        var tmpDirPath = await RobFileServices.ExtractToTmp(backupPath).ConfigureAwait(false);
                        deleteBackup = true;
                        restorePath = "ctrl:" + tmpDirPath.Replace('\\', '/');
                    }
                    else if(backupPath.StartsWith(@"\\"))
                    {
                        var tmpBackupPath = RobFileServices.GetTempPath();
                        await Task.Run(() => RobFileServices.CopyDirectory(backupPath, tmpBackupPath, true)).ConfigureAwait(false);
                        deleteBackup = true;
                        restorePath = "ctrl:" + tmpBackupPath.Replace('\\', '/');
                    }
                    else
                    {
                        restorePath = "ctrl:" + backupPath.Replace('\\', '/');
                    }
                }
                else
                {
                    // Other controllers receive an upload into their temp folder: a .tar file
                    // directly under a random name, otherwise a folder staged locally first.
                    var tmpDirOnCtrl = "ctrl:" + temp;
                    if (backupPath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase))
                    {
                        // E.g. ctrl:/hd0a/temp/1a2b3c4d.tar, using the same random-name length as
                        // backups.
                        restorePath = tmpDirOnCtrl + "/" + Guid.NewGuid().ToString("N").Substring(0, TempBackupNameLength) + ".tar";
                        await _connection.FileTransfer.PutFile(backupPath, restorePath).ConfigureAwait(false);
                        deleteBackup = true;
                    }
                    else
                    {
                        string tmpBackupPath;
                        if (localVC)
                        {
                            compress = false;
                        }

                        if (backupPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            //Extract the backup+.zip to a temp folder
                            tmpBackupPath = await RobFileServices.ExtractToTmp(backupPath).ConfigureAwait(false);
                        }
                        else
                        {
                            tmpBackupPath = RobFileServices.GetTempPath();
                            await Task.Run(() => FileUtils.CopyLocalDirectory(backupPath, tmpBackupPath)).ConfigureAwait(false);
                        }
                        cleanup.Add(tmpBackupPath);
                        // Longest entry path, including folders; its length relative to the staged
                        // folder is compared with MaxPathLengthForCompress.
                        var maxFilePath = Directory.GetFileSystemEntries(tmpBackupPath, "*", SearchOption.AllDirectories).OrderBy(e => e.Length).LastOrDefault();
                        // Without compression, or with a relative path over 90 characters, the
                        // folder is uploaded as is. Otherwise it is packed locally, uploaded as
                        // one file and unpacked on the controller; an empty folder has a null path
                        // and takes the packing route.
                        if (!compress || maxFilePath != null && Path.GetFullPath(maxFilePath).Replace(Path.GetFullPath(tmpBackupPath), "").Length > MaxPathLengthForCompress)
                        {
                            // The controller folder is named after the last segment of the local
                            // staging path.
                            restorePath = tmpDirOnCtrl + "/" + Path.GetFileNameWithoutExtension(tmpBackupPath);
                            await _connection.FileTransfer.PutDirectory(tmpBackupPath, restorePath).ConfigureAwait(false);
                        }
                        else
                        {
                            // LZ4 is chosen when the 6.0.0 check passes, or when the 5.16.0 check
                            // passes and the 5.60.0 check does not; otherwise LZO is used.
                            var lz4 = _connection.CheckVersion(6, 0, 0) || (_connection.CheckVersion(5, 16, 0) && !_connection.CheckVersion(5, 60, 0));
                            var localFile = await CompressLocal(tmpBackupPath, Path.GetTempPath(), lz4).ConfigureAwait(false);
                            cleanup.Add(localFile);

                            // Before 5.11, changing permissions before the backup has fully completed a flush appeared to cause
                            // a hang on reboot. (decompress changes the permissions). Workaround by adding a delay before decompress
                            // command is issued.
                            // Tested on 5.09 and 5.07
                            var remoteFile = tmpDirOnCtrl + "/" + Path.GetFileName(localFile);
                            await _connection.FileTransfer.PutFile(localFile, remoteFile).ConfigureAwait(false);
                            if (!_connection.CheckVersion(5, 11, 0))
                            {
                                await Task.Delay(1000).ConfigureAwait(false);
                            }
                            await _connection.BackupRestore.Decompress(remoteFile, tmpDirOnCtrl).ConfigureAwait(false);

                            try
                            {
                                // Removing the uploaded archive is best effort; a failure leaves
                                // it in the controller temp folder.
                                await _connection.FileTransfer.DeleteFile(remoteFile).ConfigureAwait(false);
                            }
                            catch { }

                            // The unpacked folder is expected to carry the archive name without
                            // extension, e.g. x.rzo becomes tmpDirOnCtrl/x.
                            restorePath = tmpDirOnCtrl + "/" + Path.GetFileNameWithoutExtension(localFile);
                        }
                        deleteBackup = true;
                    }
                }
                // Starts as OK so that the restore runs unchecked when checkRestore is false.
                var hr = RobHResult.SYS_CTRL_S_OK;

                // Each accepted mismatch adds an ignore flag and repeats the check, so a template
                // mismatch followed by a system mismatch gives up to three checks.
                while (checkRestore)
                {
                    checkRestore = false;
                    var result = await _connection.BackupRestore.CheckRestore(restorePath, _restoreOptions, ignore, includeCtrlSettings, includeSafetySettings, includeUasSettings).ConfigureAwait(false);
                    hr = (RobHResult)result.Status;
                    switch (hr)
                    {
                        case RobHResult.SYS_CTRL_S_OK:
                            break;
                        case RobHResult.SYS_CTRL_E_RESTORE_MISMATCH_TEMPLATE_ID:
                        case RobHResult.SYS_CTRL_E_RESTORE_MISMATCH_SYSTEM_ID:
                            if (mismatchCallback != null)
                            {
                                // Version info from the backup is optional; if reading it fails,
                                // the callback receives the mismatch without it.
                                var mismatchInfo = new RobRestoreMismatchInfo { Mismatch = hr, ErrorInfo = result.Data };

                                try
                                {
                                    mismatchInfo.BackupInfo = await _connection.BackupRestore.GetVersionInfoFromBackup(restorePath).ConfigureAwait(false);
                                }
                                catch { }

                                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                                // The callback runs on the captured context, and its result or
                                // exception comes back through tcs to this await.
                                ctx.Post((_) =>
                                {
                                    try
                                    {
                                        tcs.TrySetResult(mismatchCallback(mismatchInfo));
                                    }
                                    catch (Exception ex)
                                    {
                                        tcs.TrySetException(ex);
                                    }
                                }, null);

                                if (await tcs.Task)
                                {
                                    // A true answer sets the ignore flag for the reported mismatch
                                    // and re-runs the check; a false answer leaves hr on the
                                    // mismatch code.
                                    ignore |= hr == RobHResult.SYS_CTRL_E_RESTORE_MISMATCH_TEMPLATE_ID ? RobRestoreIgnoreMismatch.TemplateId : RobRestoreIgnoreMismatch.SystemId;
                                    checkRestore = true;
                                    break;
                                }
                            }
                            break;
                        default:
                            // Any other status aborts with the controller's own status and data.
                            throw new RobApiException(result.Status, result.Data);
                    }
                }

                if (hr == RobHResult.SYS_CTRL_S_OK)
                {
                    Task restartTask = null;
                    if (waitForRestart)
                    {
                        var tcs = new TaskCompletionSource<object>();
                        // Attached before the restore starts so a reconnection during the restore
                        // is not missed; any state change with the connection up completes tcs.
                        connectionHandler = (d, e) => { if (_connection.IsConnected) tcs.TrySetResult(null); };
                        _connection.ConnectionStateChanged += connectionHandler;
                        restartTask = tcs.Task;
                    }

                    // Up to three attempts, 1 s apart. A timeout is rethrown at once; any other
                    // exception is rethrown only on the third attempt.
                    var retries = 3;
                    for (var i = 1; i <= retries; i++)
                    {
                        try
                        {
                            var start = _connection.BackupRestore.Restore(restorePath, _restoreOptions, ignore, includeCtrlSettings, includeSafetySettings, includeUasSettings, deleteBackup);
                            if (localVC)
                            {
                                // For a local VC the wait also checks that the VC process is still
                                // running, with a 10 minute limit.
                                await WaitWhileCheckingVc(start, 10).ConfigureAwait(false);
                            }
                            else
                            {
                                await start.ConfigureAwait(false);
                            }
                            break;
                        }
                        catch (RobApiException ex) when (ex.RobHResult == RobHResult.ROB_E_TIMEOUT)
                        {
                            // Retry not if timeout
                            throw;
                        }
                        catch
                        {
                            if (i == retries)
                            {
                                throw;
                            }
                            await Task.Delay(1000).ConfigureAwait(false);
                        }
                    }

                    await _connection.MastershipHelper.ClearAsync().ConfigureAwait(false);
                    success = true;

                    if (waitForRestart)
                    {
                        if (localVC)
                        {
                            await WaitWhileCheckingVc(restartTask, 10).ConfigureAwait(false);
                        }
                        else
                        {
                            // Remote controllers get up to ten minutes to reconnect; after a fixed
                            // 5 s pause, an unfinished reconnection becomes a TimeoutException
                            // even though the restore itself succeeded.
                            await Task.WhenAny(restartTask, Task.Delay(TimeSpan.FromMinutes(10))).ConfigureAwait(false);
                        }
                        await Task.Delay(5000).ConfigureAwait(false);
                        if (!restartTask.IsCompleted)
                        {
                            throw new TimeoutException("Restart timeout");
                        }
                    }
                }

            }
            finally
            {
                // The handler is detached and staging paths are removed whether the restore
                // succeeds, declines or throws.
                if (connectionHandler != null)
                {
                    _connection.ConnectionStateChanged -= connectionHandler;
                }
                if (cleanup.Count > 0)
                {
                    await Cleanup(cleanup).ConfigureAwait(false);
                }
            }
            return success;
        }

        /// <summary>
        /// Waits in 10 s slices, at most timeoutMinutes*6 of them (60 for ten minutes). Three
        /// slices in a row with neither RobVC nor VcHost running end the wait early, and any slice
        /// with one of them resets the count. Either timeout passes the task to Observe and throws.
        /// </summary>
        private async Task WaitWhileCheckingVc(Task task, int timeoutMinutes)
        {
            var vcChecks = 3;
            for (var i = 0; i < timeoutMinutes * 6; i++)
            {
                if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))).ConfigureAwait(false) == task)
                {
                    // Awaiting the finished task rethrows its exception, if any.
                    await task;
                    return;
                }
                else if (Process.GetProcessesByName("RobVC").Length == 0 && // VC 5/6
                         Process.GetProcessesByName("VcHost").Length == 0)  // VC 7
                {
                    if (--vcChecks == 0)
                    {
                        task.Observe();
                        throw new RobApiException(RobHResult.ROB_E_TIMEOUT, "RobVC.exe no longer running");
                    }
                }
                else
                {
                    vcChecks = 3;
                }
            }
            task.Observe();
            throw new RobApiException(RobHResult.ROB_E_TIMEOUT, "Restore timeout");
        }

        /// <param name="paths">Paths in local (normal) or controller (ctrl:) format.</param>
        private Task Cleanup(IEnumerable<string> paths, uint subscription = 0)
        {
            // Runs on a thread-pool thread and blocks on controller calls there. A nonzero
            // subscription is dropped first; ctrl: paths are removed as a folder or file, local
            // paths go to ClearPath, and each failure is ignored so later paths are still tried.
            return Task.Run(() =>
            {
                if (subscription != 0)
                {
                    _connection.TryUnsubscribe(subscription);
                }
                foreach (var p in paths)
                {
                    try
                    {
                        if (p.StartsWith("ctrl:"))
                        {
                            if (_connection.FileTransfer.DirectoryExists(p).Result)
                            {
                                _connection.FileTransfer.RemoveDirectoryRecursive(p).Wait();
                            }
                            else
                            {
                                if (_connection.FileTransfer.FileExists(p).Result)
                                {
                                    _connection.FileTransfer.DeleteFile(p).Wait();
                                }
                            }
                        }
                        else
                        {
                            RobFileServices.ClearPath(p);
                        }
                    }
                    catch { }
                }
            });
        }

        /// <summary>
        /// Restarts the controller (as configured in service settings) and waits for connection to be reestablished.
        /// </summary>
        public async Task RestartAndWaitForConnectionAsync(RobRestartMode mode = RobRestartMode.WarmStart)
        {
            var tcs = new TaskCompletionSource<object>();
            // Attached before Restart so a fast reconnection is not missed; with no timeout, the
            // method stays pending until a state change reports the connection as up.
            EventHandler eh = (object s, EventArgs e) =>
            {
                if (_connection.IsConnected)
                {
                    tcs.TrySetResult(null);
                }
            };
            _connection.ConnectionStateChanged += eh;
            try
            {
                await _connection.Restart(mode).ConfigureAwait(false);
                await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                _connection.ConnectionStateChanged -= eh;
            }
        }

        /// <summary>
        /// Check if this is a valid local DRAVEVIO backup.
        /// </summary>
        /// <param name="backupPath">Local path to a backup folder</param>
        public static bool IsBackup(string backupPath)
        {
            // Only the presence of system.xml and BACKINFO/backinfo.txt is checked; no file
            // contents are read.
            if (!File.Exists(Path.Combine(backupPath, "system.xml")))
            {
                return false;
            }

            String backupInfoPath = Path.Combine(backupPath, "BACKINFO", "backinfo.txt");
            if (!File.Exists(backupInfoPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if this is a valid remote DRAVEVIO backup.
        /// </summary>
        /// <param name="backupPath">Remote path (controller format) to a backup folder</param>
        /// <returns>True id it's a unpacked backup.</returns>
        public static async Task<bool> IsBackup(RobControllerConnection conn, string backupPath)
        {
            // Requires system.xml as a file and BACKINFO as a folder in the first listing, then
            // backinfo.txt as a file in a second listing of BACKINFO.
            var backup = await conn.FileTransfer.ListDirectory(backupPath).ConfigureAwait(false);
            if (!backup.Any(i => i.Name == "system.xml" && !i.IsDirectory))
            {
                return false;
            }
            if (!backup.Any(i => i.Name == "BACKINFO" && i.IsDirectory))
            {
                return false;
            }
            backup = await conn.FileTransfer.ListDirectory(backupPath + "/BACKINFO").ConfigureAwait(false);
            if (!backup.Any(i => i.Name == "backinfo.txt" && !i.IsDirectory))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if an action should be enabled and if not return why.
        /// </summary>
        /// <param name="requiredGrants">A list of grants the user must have (if <paramref name="requiresLogon"/> is true)</param>
        /// <param name="requiredMastership">A list of Mastership resources to check for if you haven't got it</param>
        /// <param name="allowedInSysFail">Is this action allowed in SysFail state?</param>
        /// <param name="allowedInExecuting">Is this action allowed while executing a program?</param>
        /// <param name="requiresLogon">Is this action only allowed if a user is logged on?</param>
        /// <param name="allowedInManualFullSpeed">Is this action allowed in manual full speed?</param>
        /// <param name="alwaysCheckGrants">Always require grants (usually only required if in automatic mode or a virtual controller)</param>
        /// <returns>DisableReason why it's disabled</returns>
        public RobDisableReason CheckAvailability(
            IEnumerable<string> requiredGrants,
            IEnumerable<RobMastershipResource> requiredMastership,
            bool allowedInSysFail,
            bool allowedInExecuting,
            bool requiresLogon,
            bool allowedInManualFullSpeed = true,
            bool alwaysCheckGrants = false)
        {
            // Checks run in a fixed order, and the first failing check decides the reason.
            if (!_connection.IsConnected)
                return RobDisableReason.NotConnected;

            var info = _connection.ControllerInfo;
            var s = _connection.GetRetained().State;

            if (!allowedInSysFail)
            {
                if (s.ControllerState == RobControllerState.SystemFailure)
                    return RobDisableReason.InSysFail;
            }
            else
            {
                // When SysFail is allowed and the controller is in SystemFailure, None is returned
                // at once, skipping logon, mastership, motors and grant checks.
                if (s.ControllerState == RobControllerState.SystemFailure)
                    return RobDisableReason.None;
            }

            if (!allowedInManualFullSpeed)
            {
                if (s.OperatingMode == RobControllerOperatingMode.ManualFullSpeed)
                    return RobDisableReason.InManualFullSpeed;
            }

            // A non-empty grant list implies logon even when requiresLogon is false.
            if (requiredGrants != null && requiredGrants.Any())
            {
                requiresLogon = true;
            }

            if (requiresLogon && string.IsNullOrEmpty(_connection.LoggedInUser))
            {
                return RobDisableReason.RequireUserLogon;
            }

            // Mastership is checked only under the Manual policy; a null list skips the check, and
            // an empty list passes.
            if (_connection.MastershipHelper.Policy == RobMastershipPolicy.Manual &&
                requiredMastership != null && !requiredMastership.All(m => s.HasMaster(m)))
            {
                return RobDisableReason.RequireMastership;
            }

            // A Robot controller at MotorsOn level is always disabled, whatever flags are passed.
            if (info.Type == RobCtrlType.Robot && info.Level == RobCtrlLevel.MotorsOn)
                return RobDisableReason.MotorsOn;

            if (!allowedInExecuting)
            {
                if (_connection.GetRetained().Rapid.ControllerExecutionState == RobControllerExecutionState.Running)
                    return RobDisableReason.Executing;
            }

            // Grants are checked for Robot controllers, under the Manual mastership policy, or
            // when alwaysCheckGrants is set; a null list always passes.
            if (((info.Type == RobCtrlType.Robot) || (_connection.MastershipHelper.Policy == RobMastershipPolicy.Manual))
              || alwaysCheckGrants)
            {
                if (requiredGrants != null && !requiredGrants.All(g => s.HasGrant(g)))
                {
                    return RobDisableReason.NoGrants;
                }
            }

            return RobDisableReason.None;
        }
    }
}
