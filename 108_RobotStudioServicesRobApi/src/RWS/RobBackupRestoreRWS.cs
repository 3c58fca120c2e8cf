/*
 * Runs controller backup, restore, compression and backup inspection as RWS requests sent through
 * the shared connection's client, with each path argument passed through RwsHelper.FixPath before
 * it goes into a form-encoded body. Backup stores the response Location, and
 * SubscribeOnBackupEvents consumes that stored location once, so the subscription must follow a
 * Backup call and each later subscription needs another Backup. CheckRestore and Restore build the
 * same option string. They add the UAS flag only for RC controllers that pass CheckVersion(7, 15),
 * and elsewhere a request to include UAS settings throws. Compress and Decompress await the job at
 * the returned Location before they complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobBackupRestoreRWS : IRobBackupRestore
    {
        /// <summary>
        /// Connection that supplies the RWS client, controller info, version checks and
        /// subscriptions for every request in this class.
        /// </summary>
        RobControllerConnectionRWS _conn;
        /// <summary>
        /// Location from the last Backup response; Backup sets it and SubscribeOnBackupEvents
        /// clears it, so each backup is subscribed to at most once.
        /// </summary>
        string _location;

        public RobBackupRestoreRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public async Task Backup(string path, bool archive)
        {
            path = RwsHelper.FixPath(path); //if relative then it becomes relative to $HOME
            // The archive flag is sent as uppercase TRUE/FALSE, unlike the lowercase true/false
            // used by the restore options.
            var requestBody = $"backup={path}" + $"&archive={(archive ? "TRUE" : "FALSE")}";
            var response = await _conn.RwsClient.PostAsync("/ctrl/backup/create", requestBody).ConfigureAwait(false);
            // Kept for SubscribeOnBackupEvents; a second Backup overwrites a location that was not
            // yet consumed.
            _location = response.Location;
        }


        public async Task<RobApiResult> CheckRestore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore,
                RobRestoreIncludeControllerSettings includeControllerSettings,
                RobRestoreIncludeSafetySettings includeSafetySettings,
                RobRestoreIncludeUasSettings includeUasSettings)
        {
            path = RwsHelper.FixPath(path);
            // ignore maps All, SystemId and TemplateId to their keywords and any other value to
            // none; include maps CFG to cfg, Modules to modules and anything else to all. For
            // example, SystemId with Modules gives "&ignore=system-id...&include=modules".
            string requestBody = $"backup={path}" +
                          $"&ignore={(ignore == RobRestoreIgnoreMismatch.All ? "all" : ignore == RobRestoreIgnoreMismatch.SystemId ? "system-id" : ignore == RobRestoreIgnoreMismatch.TemplateId ? "template-id" : "none")}" +
                          $"&include-cs={(includeControllerSettings == RobRestoreIncludeControllerSettings.Include ? "true" : "false")}" +
                          $"&include-ss={(includeSafetySettings == RobRestoreIncludeSafetySettings.Include ? "true" : "false")}" +
                          $"&include={(include == RobRestoreInclude.CFG ? "cfg" : (include == RobRestoreInclude.Modules ? "modules" : "all"))}";

            // include-uas is sent only to RC controllers that pass CheckVersion(7, 15); elsewhere
            // an Exclude request leaves it out, while Include throws before any request is made.
            if (_conn.ControllerInfo.Type == RobCtrlType.RC && _conn.CheckVersion(7, 15))
            {
                requestBody += $"&include-uas={(includeUasSettings == RobRestoreIncludeUasSettings.Include ? "true" : "false")}";
            }
            else if (includeUasSettings == RobRestoreIncludeUasSettings.Include)
            {
                throw new NotSupportedException("UAS settings can only be restored for RobotWare 7.15 or later");
            }
            IRwsResponse ret = null;
            try
            {
                // A RobApiException from the post becomes a result that carries its RobHResult
                // instead of propagating.
                ret = await _conn.RwsClient.PostAsync("/ctrl/backup/check-restore", requestBody).ConfigureAwait(false);
            }
            catch (RobApiException ex)
            {
                return new RobApiResult(ex.RobHResult, null);
            }
            // Single() requires exactly one item in the response; upper-casing makes the status
            // match independent of case.
            var status = ret.Items.Single()["status"].ToUpperInvariant();
            if (status == "ACCEPTED")
                return new RobApiResult(RobHResult.SYS_CTRL_S_OK, null);
            RobHResult rct;
            // Any other status is looked up as the enum member named SYS_CTRL_E_ plus the status,
            // ignoring case; a status with no such member reaches the throw below.
            if (Enum.TryParse("SYS_CTRL_E_" + status, true, out rct))
                return new RobApiResult(rct, null);
            throw new Exception("CheckRestore(): Invalid response");
        }

        public async Task<string> Compress(string sourcePath, string destPath)
        {
            string reqSrcPath = RwsHelper.FixPath(sourcePath);
            string reqDstPath = RwsHelper.FixPath(destPath);
            var resp = await _conn.RwsClient.PostAsync("/ctrl/compress", $"srcpath={reqSrcPath}&dstpath={reqDstPath}").ConfigureAwait(false);
            // Waits for the compression job at the returned Location to finish before the result
            // path is built.
            await _conn.RwsClient.WaitForCompletion(resp.Location, CancellationToken.None).ConfigureAwait(false);
            // return dest file path
            sourcePath = sourcePath.TrimEnd('\\', '/');
            // Joins the unfixed destPath to the last segment of sourcePath, which keeps its
            // leading separator, and adds .rzo. For example, "HOME/BACKUP/" trims to "HOME/BACKUP"
            // and gives destPath + "/BACKUP.rzo". sourcePath must contain a separator, because
            // LastIndexOfAny returns -1 otherwise and Substring throws.
            return destPath + sourcePath.Substring(sourcePath.LastIndexOfAny(new char[] { '\\', '/' })) + ".rzo";
        }
        
        public async Task Decompress(string filePath, string destPath)
        {
            filePath = RwsHelper.FixPath(filePath);
            destPath = RwsHelper.FixPath(destPath);
            var resp = await _conn.RwsClient.PostAsync("/ctrl/decompress", $"srcpath={filePath}&dstpath={destPath}").ConfigureAwait(false);
            // Completes only after the decompression job at the returned Location has finished.
            await _conn.RwsClient.WaitForCompletion(resp.Location, CancellationToken.None).ConfigureAwait(false);
        }

        

        public async Task<RobBackupState> GetBackupState()
        {
            // Maps the controller's backup-state text onto three states: Backup Ready counts as
            // idle, Init State counts as in progress, and any unrecognised text counts as Error.
            var ret = (await _conn.RwsClient.GetSingleAsync("/ctrl/backup/state").ConfigureAwait(false))["backup-state"];
            switch (ret)
            {
                case "None":
                case "Backup Ready":
                    return RobBackupState.None;
                case "Init State":
                case "Backup in Progress":
                    return RobBackupState.InProgress;
                case "Error during backup":
                default:
                    return RobBackupState.Error;
            }
        }

        public async Task<BackupSystemInformation> GetVersionInfoFromBackup(string ctrlPath)
        {
            ctrlPath = RwsHelper.FixPath(ctrlPath);
            var response = await _conn.RwsClient.GetAsync("/ctrl/backup/info?backup-path=" + ctrlPath).ConfigureAwait(false);
            var itemSystem = response.Items.FirstOrDefault(i => i.Title == "system");
            var itemOptions = response.Items.FirstOrDefault(i => i.Title == "options");
            // The options item's first data value may be a list or a single string. Both become a
            // list, and a missing item or any other type gives an empty list.
            object o = itemOptions?.Data.FirstOrDefault().Value;
            List<string> opts = o as List<string>;
            if (opts == null)
            {
                if (o is string)
                {
                    opts = new List<string>();
                    opts.Add((string)o);
                }
                else
                    opts = new List<string>();
            }
            // The name and RobotControl come from the system item; the last argument is passed as
            // null.
            return new BackupSystemInformation(itemSystem["name"], itemSystem["RobotControl"], opts, null);
        }

        public async Task Restore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore,
            RobRestoreIncludeControllerSettings includeControllerSettings,
            RobRestoreIncludeSafetySettings includeSafetySettings,
            RobRestoreIncludeUasSettings includeUasSettings,
            bool deleteDirectory)
        {
            // Waits until the connection's RestartUnblocked task completes before the request is
            // built and posted.
            await _conn.RestartUnblocked.ConfigureAwait(false);
            path = RwsHelper.FixPath(path);
            // Uses the same mappings as CheckRestore, plus delete-dir taken from deleteDirectory.
            string requestBody = $"backup={path}" +
                          $"&ignore={(ignore == RobRestoreIgnoreMismatch.All ? "all" : ignore == RobRestoreIgnoreMismatch.SystemId ? "system-id" : ignore == RobRestoreIgnoreMismatch.TemplateId ? "template-id" : "none")}" +
                          $"&delete-dir={(deleteDirectory ? "true" : "false")}" +
                          $"&include-cs={(includeControllerSettings == RobRestoreIncludeControllerSettings.Include ? "true" : "false")}" +
                          $"&include-ss={(includeSafetySettings == RobRestoreIncludeSafetySettings.Include ? "true" : "false")}" +
                          $"&include={(include == RobRestoreInclude.CFG ? "cfg" : (include == RobRestoreInclude.Modules ? "modules" : "all"))}";
            // Uses the same UAS rule as CheckRestore, so an unsupported Include throws before the
            // restore is posted.
            if (_conn.ControllerInfo.Type == RobCtrlType.RC && _conn.CheckVersion(7, 15))
            {
                requestBody += $"&include-uas={(includeUasSettings == RobRestoreIncludeUasSettings.Include ? "true" : "false")}";
            }
            else if (includeUasSettings == RobRestoreIncludeUasSettings.Include)
            {
                throw new NotSupportedException("UAS settings can only be restored on real controllers with RobotWare version 7.15 or later");
            }
            await _conn.RwsClient.PostAsync("/ctrl/backup/restore", requestBody).ConfigureAwait(false);
        }

        public Task<UInt32> SubscribeOnBackupEvents(Action<RobBackupEvent, UInt32> callback)
        {
            // Throws unless a Backup call has stored a location that has not been consumed yet.
            if (_location == null)
                throw new InvalidOperationException("Must be called after Backup()");
            var location = _location;
            // Cleared before subscribing, so the local copy is the only reference to this backup's
            // location.
            _location = null;
            return _conn.Subscribe(location, item =>
            {
                int code;
                // A missing or non-numeric code parses to 0, and a negative code wraps when it is
                // cast to UInt32.
                int.TryParse(item["code"], out code);
                // pending, error and ready map to NoResponse, Failure and BackupFinished; any
                // other state produces no callback.
                switch (item["state"])
                {
                    case "pending":
                        callback(RobBackupEvent.NoResponse, (UInt32)code);
                        break;
                    case "error":
                        callback(RobBackupEvent.Failure, (UInt32)code);
                        break;
                    case "ready":
                        callback(RobBackupEvent.BackupFinished, (UInt32)code);
                        break;
                }
            });
        }
    }
}
