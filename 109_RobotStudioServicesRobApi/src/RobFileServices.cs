using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Local temporary files and folders, and controller operations that work on a controller
    /// file: a local file is staged in the controller's temp folder for the operation (upload) or
    /// fetched from it afterwards (download). A path that starts with "ctrl:" is already on the
    /// controller and is used as it is.
    /// </summary>
    public static class RobFileServices
    {
        /// <summary>
        /// A new, not yet existing path in the local temp folder.
        /// </summary>
        public static string GetTempPath()
        {
            return Path.Combine(Path.GetTempPath(), "RobApi_" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Deletes the file or the folder (with its contents) at path, if there is one.
        /// </summary>
        public static void ClearPath(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(path, true);
            }
        }

        public static void CopyFile(string sourceFile, string destFile, bool overwrite)
        {
            string dir = Path.GetDirectoryName(destFile);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.Copy(sourceFile, destFile, overwrite);
            File.SetAttributes(destFile, FileAttributes.Normal);
        }

        /// <summary>
        /// Copies a local folder with all its files and subfolders.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destDir, bool overwrite)
        {
            Directory.CreateDirectory(destDir);
            foreach (var file in Directory.GetFiles(sourceDir))
                CopyFile(file, Path.Combine(destDir, Path.GetFileName(file)), overwrite);
            foreach (var dir in Directory.GetDirectories(sourceDir))
                CopyDirectory(dir, Path.Combine(destDir, Path.GetFileName(dir)), overwrite);
        }

        /// <summary>
        /// Unpacks a zip archive into a new local temp folder and returns that folder.
        /// </summary>
        public static Task<string> ExtractToTmp(string archiveFile)
        {
            return Task.Run(() =>
            {
                string dir = GetTempPath();
                ZipFile.ExtractToDirectory(archiveFile, dir);
                return dir;
            });
        }

        /// <summary>
        /// Uploads localFile to the controller's temp folder, runs action on the controller path,
        /// and deletes the uploaded file afterwards when deleteAfter is set.
        /// </summary>
        public static async Task<T> ExecuteWithUpload<T>(RobControllerConnection conn, string localFile, Func<string, Task<T>> action, bool deleteAfter = true)
        {
            if (localFile.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                return await action(localFile).ConfigureAwait(false);

            string ctrlPath = await GetControllerTempPath(conn, Path.GetFileName(localFile)).ConfigureAwait(false);
            await conn.FileTransfer.PutFile(localFile, ctrlPath).ConfigureAwait(false);
            try
            {
                return await action(ctrlPath).ConfigureAwait(false);
            }
            finally
            {
                if (deleteAfter)
                    await TryDelete(conn, ctrlPath, false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs action on a path in the controller's temp folder and downloads what it wrote there
        /// (a file, or a folder when isDirectory is set) to localDest; the controller copy is
        /// deleted afterwards when deleteAfter is set.
        /// </summary>
        public static async Task<T> ExecuteWithDownload<T>(RobControllerConnection conn, string localDest, Func<string, Task<T>> action, bool deleteAfter = true, bool isDirectory = false)
        {
            if (localDest.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                return await action(localDest).ConfigureAwait(false);

            string ctrlPath = await GetControllerTempPath(conn, Path.GetFileName(localDest.TrimEnd('/', '\\'))).ConfigureAwait(false);
            try
            {
                T result = await action(ctrlPath).ConfigureAwait(false);
                if (isDirectory)
                    await conn.FileTransfer.GetDirectory(ctrlPath, localDest, CancellationToken.None).ConfigureAwait(false);
                else
                    await conn.FileTransfer.GetFile(ctrlPath, localDest).ConfigureAwait(false);
                return result;
            }
            finally
            {
                if (deleteAfter)
                    await TryDelete(conn, ctrlPath, isDirectory).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A unique path in the controller's temp folder: "$TEMP" where the controller resolves
        /// it (virtual root or a controller on this PC), otherwise its TEMP environment variable.
        /// </summary>
        private static async Task<string> GetControllerTempPath(RobControllerConnection conn, string name)
        {
            string temp = "$TEMP";
            if (!conn.VirtualRoot && conn.ControllerInfo.LocationType != RobCtrlLocation.Local)
                temp = (await conn.GetRetained().EnvironmentVars.ConfigureAwait(false)).Temp;
            return temp.TrimEnd('/') + "/" + Guid.NewGuid().ToString("N").Substring(0, 8) + "_" + name;
        }

        private static async Task TryDelete(RobControllerConnection conn, string ctrlPath, bool isDirectory)
        {
            try
            {
                if (isDirectory)
                    await conn.FileTransfer.RemoveDirectoryRecursive(ctrlPath).ConfigureAwait(false);
                else
                    await conn.FileTransfer.DeleteFile(ctrlPath).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, false);
            }
        }
    }
}
