using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace RobotStudio.API.Internal
{
    [ExcludeFromCodeCoverage]
    public class FileServices
    {
        /// <summary>
        /// Copies files and subfolders of one folder to another one.
        /// The files and subfolders in destination folder that already exists and do not exist in source folder are
        /// left unchanged. When source file exists in destination folder the destination
        /// file is overwritten only if overwrite is set.
        /// </summary>
        /// <param name="src">Source folder path.</param>
        /// <param name="dst">Destination folder path.</param>
        /// <param name="overwrite">Controls overwriting behavior when file exists in destination folder.</param>
        public static void CopyDirectory(string src, string dst, bool overwrite)
        {
            CopyDirectory(src, dst, overwrite, true);
        }

        /// <summary>
        /// Copies files and subfolders of one folder to another one.
        /// The files and subfolders in destination folder that already exists and do not exist in source folder are
        /// left unchanged. When source file exists in destination folder the destination
        /// file is overwritten only if overwrite is set.
        /// </summary>
        /// <param name="src">Source folder path.</param>
        /// <param name="dst">Destination folder path.</param>
        /// <param name="overwrite">Controls overwriting behavior when file exists in destination folder.</param>
        public static void CopyDirectory(string src, string dst, bool overwrite, bool recursive)
        {
            CopyDirectory(src, dst, overwrite, recursive, null);
        }

        /// <summary>
        /// Copies files and subfolders of one folder to another one.
        /// The files and subfolders in destination folder that already exists and do not exist in source folder are
        /// left unchanged. When source file exists in destination folder the destination
        /// file is overwritten only if overwrite is set.
        /// </summary>
        /// <param name="src">Source folder path.</param>
        /// <param name="dst">Destination folder path.</param>
        /// <param name="overwrite">Controls overwriting behavior when file exists in destination folder.</param>
        public static void CopyDirectory(string src, string dst, bool overwrite, bool recursive, Func<string, bool> filter)
        {
            string[] files;

            // A trailing separator is appended so dst always names a folder; an empty dst throws
            // here.
            if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                dst += Path.DirectorySeparatorChar;

            if (!Directory.Exists(dst))
                Directory.CreateDirectory(dst);

            files = Directory.GetFileSystemEntries(src);

            // Entries are copied one level at a time; subfolders recurse below.
            foreach (string ele in files)
            {
                // Thumbnail cache files are never copied.
                if (Path.GetFileName(ele).ToLower() == "thumbs.db")
                    continue;

                // skip this file system element if filter returns false
                if (filter != null && !filter(ele))
                    continue;

                string destPath = Path.Combine(dst, Path.GetFileName(ele));

                // Sub directories
                if (Directory.Exists(ele))
                {
                    // The recursive call passes the filter on, so it applies to entries at every
                    // level.
                    if (recursive)
                        CopyDirectory(ele, destPath, overwrite, recursive, filter);
                }
                // File
                else if (overwrite || !File.Exists(destPath))
                    File.Copy(ele, destPath, overwrite);

                // Remove destination file readonly attribute, if any
                // This avoids UnauthorizedAccessException when overwrite flag is true
                try
                {
                    // Runs for folders and skipped files too; failures, such as a filtered-out
                    // entry whose destination does not exist, are ignored.
                    FileAttributes attr = File.GetAttributes(destPath);
                    if ((attr & FileAttributes.ReadOnly) != 0)
                    {
                        File.SetAttributes(destPath, attr & (~FileAttributes.ReadOnly));
                    }
                }
#pragma warning disable 0168
                catch { }
#pragma warning restore 0168
            }
        }

        /// <summary>
        /// Deletes a directory, optionally all its subdirectories. This functions also clears away 
        /// read-only and other attributes from all files and folders.
        /// </summary>
        /// <param name="path">Path of the directory to remove.</param>
        /// <param name="recursive">Specifies whether to remove all subdirectories.</param>
        public static void DeleteDirectory(string path, bool recursive)
        {
            // Children are deleted first because Directory.Delete fails on a non-empty folder;
            // with recursive false and subfolders present, the final delete throws.
            if (recursive)
                foreach (string subDir in Directory.GetDirectories(path))
                    DeleteDirectory(subDir, recursive);

            foreach (string fileName in Directory.GetFiles(path))
            {
                try
                {
                    // Delete readonly file. IO error means readonly or something else.
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }
#pragma warning disable 0168
                catch { }
#pragma warning restore 0168
                // Deletion errors still propagate; only the attribute reset is allowed to fail.
                File.Delete(fileName);
            }
            Directory.Delete(path);
        }

        /// <summary>
        /// Try to delete a file. Catch errors and fail silently.
        /// </summary>
        /// <param name="path">Path of the file to remove.</param>
        public static void TryDeleteFile(string path)
        {
#pragma warning disable 0168
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch { }
#pragma warning restore 0168
        }

        public static void AllowAllUserAccess(string fileName)
        {
#pragma warning disable 0168
            try
            {
                FileSecurity security = File.GetAccessControl(fileName);
                // Grants Modify to the account named "users"; any failure, including an unknown
                // account name, is swallowed and leaves the ACL unchanged.
                security.AddAccessRule(new FileSystemAccessRule(
                    "users", FileSystemRights.Modify, AccessControlType.Allow));
                File.SetAccessControl(fileName, security);
            }
            catch { }
#pragma warning restore 0168
        }

        public static string GetFileSizeString(Int64 sz)
        {
            // Divides by 1024 per step, e.g. 1536 gives "1.5 KB"; values of 1024 TB or more return
            // an empty string.
            String[] sufix = { " B", " KB", " MB", " GB", " TB" };
            decimal Bytes = Convert.ToDecimal(sz);
            foreach (string suf in sufix)
            {
                if (Bytes < 1024) return Bytes.ToString("0.#") + suf;
                Bytes = Bytes / 1024;
            }
            return "";
        }

#pragma warning disable 0168
        public static string FindFile(string dir, string pattern)
        {
            try
            {
                //Check if pattern has specific folder(s).
                int lastIdx = pattern.LastIndexOf(Path.DirectorySeparatorChar);
                // A pattern with folders, e.g. "sub\*.txt", searches in dir\sub for "*.txt".
                if (lastIdx != -1)
                {
                    dir = Path.Combine(dir, pattern.Substring(0, lastIdx));
                    pattern = pattern.Substring(lastIdx + 1);
                }

                // Returns the ordinally last match, so with versioned names the highest sorting
                // name wins; null when nothing matches or on any error.
                return Directory.GetFiles(dir, pattern)
                    .OrderBy(p => p)
                    .LastOrDefault();
            }
            catch (Exception e) { }
            return null;
        }
#pragma warning restore 0168

        /// <summary>
        /// Removes or replaces each invalid file-name character; a multi-character replace can
        /// lengthen the name.
        /// </summary>
        public static string FixFileName(string fileName, string replace="")
        {
            foreach(char c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(new string(c, 1), replace);
            return fileName;
        }

        public static bool IsValidFileName(string fileName)
        {
            return
                !string.IsNullOrEmpty(fileName)         // Filename must not be empty
                && fileName[0] != '.'                   // Filename must not start with '.'
                && fileName.LastIndexOfAny(Path.GetInvalidFileNameChars()) == -1
                ;
        }

        public static bool IsValidDirectory(string path, bool mustExist = true, bool allowUNC = false, bool checkWriteAccess = true)
        {
            return CheckValidDirectory(path, mustExist, allowUNC, checkWriteAccess) == DirectoryStatus.Ok;
        }

        public static DirectoryStatus CheckValidDirectory(string path, bool mustExist = true, bool allowUNC = false, bool checkWriteAccess = true)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    return DirectoryStatus.InvalidPath;

                if (path.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                    return DirectoryStatus.InvalidPath;

                // Without allowUNC, the path must start with an existing drive root such as "C:\",
                // which also rejects UNC paths.
                if (!allowUNC && !Directory.GetLogicalDrives().Any(d => path.StartsWith(d, StringComparison.OrdinalIgnoreCase)))
                    return DirectoryStatus.UNCNotAllowed;

                if (path.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                    return DirectoryStatus.InvalidPath;

                if (path.IndexOfAny(new char[] { '*', '?' }) != -1)
                    return DirectoryStatus.InvalidPath;

                if (!Path.IsPathRooted(path))
                    return DirectoryStatus.InvalidPath;

                // A colon after the root would address an alternate data stream or be invalid.
                if (path.Substring(Path.GetPathRoot(path).Length).Contains(":"))
                    return DirectoryStatus.InvalidPath;

                // A path segment starting with a space is rejected.
                if (path.Split('\\', '/').Any(s => s.StartsWith(" ")))
                    return DirectoryStatus.InvalidPath;

                if (mustExist && !Directory.Exists(path))
                    return DirectoryStatus.DoesNotExist;

                // An existing file at the path can never be a valid directory.
                if (File.Exists(path))
                    return DirectoryStatus.FileExists;

                if (checkWriteAccess)
                {
                    // Find first existing directory
                    while (!Directory.Exists(path))
                    {
                        // Walks up to the nearest existing ancestor, since a folder that does not
                        // exist yet will be created inside it; stops at the root, where
                        // GetDirectoryName returns null or the same path.
                        string newPath = Path.GetDirectoryName(path);
                        if (newPath == path)
                            break;
                        path = newPath;
                    }

                    bool canRead, canWrite;
                    GetEffectivePermissions(path, out canRead, out canWrite);

                    if (!canWrite)
                        return DirectoryStatus.NotWritable;
                }
            }
            catch
            {
                // Any exception from the path APIs or the access check is reported as an invalid
                // path.
                return DirectoryStatus.InvalidPath;
            }

            return DirectoryStatus.Ok;
        }

        public static bool IsValidFilePath(string path, bool allowUNC = false)
        {
            try
            {
                // The folder is checked with write access and must exist; the name must pass
                // IsValidFileName; the full path must not be an existing folder.
                return
                    IsValidDirectory(Path.GetDirectoryName(path), allowUNC: allowUNC) &&
                    IsValidFileName(Path.GetFileName(path)) &&
                    !Directory.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        public static bool IsNetworkPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            // A leading double backslash is treated as UNC and therefore remote.
            if (path.StartsWith("\\\\"))
                return true;

            try
            {
                string root = Path.GetPathRoot(path);

                // Drive type 4 is DRIVE_REMOTE, a mapped network drive.
                int type = Win32.GetDriveType(root);

                // DRIVE_REMOTE
                return type == 4;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Tries to check if a path is writable
        /// </summary>
        public static bool CheckWriteAccess(string path)
        {
            bool canRead, canWrite;
            GetEffectivePermissions(path, out canRead, out canWrite);

            return canWrite;
        }

        /// <summary>
        /// Read write permission check for a file or directory, done by trying to read from
        /// and write to it.
        /// </summary>
        public static void GetEffectivePermissions(string path, out bool read, out bool write)
        {
            read = write = false;

            if (File.Exists(path))
            {
                try
                {
                    File.OpenRead(path).Dispose();
                    read = true;
                }
#pragma warning disable 0168
                catch { }
#pragma warning restore 0168

                // Up to three write attempts 250 ms apart allow for a file briefly locked by
                // another process; the loop does not stop after a success, so an opened file is
                // reopened.
                for (int i = 0; i < 3; ++i)
                {
                    try
                    {
                        if (i > 0) Thread.Sleep(250);
                        File.OpenWrite(path).Dispose();
                        write = true;
                    }
#pragma warning disable 0168
                    catch { }
#pragma warning restore 0168
                }
            }

            // If path is a directory try to call some directory
            // specific functions to check read and write access.
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.GetFiles(path);
                    read = true;
                }
#pragma warning disable 0168
                catch (Exception e) { }
#pragma warning restore 0168

                try
                {
                    // Try to create a unique file in the directory to see if we got write access
                    string writeTest = Path.Combine(path, Guid.NewGuid().ToString());
                    // Writing a uniquely named probe file tests the actual rights instead of
                    // interpreting ACLs; if the delete fails, write stays true and the probe file
                    // remains.
                    File.Create(writeTest).Dispose();
                    write = true;
                    File.Delete(writeTest);
                }
#pragma warning disable 0168
                catch (Exception e) { }
#pragma warning restore 0168
            }
        }

        public static void ShFileOpDelete(params string[] paths)
        {
            ShFileOpDelete(paths, false, false);
        }

        public static void ShFileOpDelete(string[] paths, bool undoable, bool confirm)
        {
            Win32.SHFILEOPSTRUCT fs = new Win32.SHFILEOPSTRUCT();
            fs.hwnd = IntPtr.Zero;
            fs.wFunc = Win32.FO_Func.FO_DELETE;
            // SHFileOperation expects a list of paths separated by null characters and ended by a
            // double null; the string adds the final one and the terminator adds the other.
            fs.pFrom = Marshal.StringToHGlobalUni(string.Join("\0", paths) + "\0");
            fs.pTo = IntPtr.Zero;
            // Without FOF_ALLOWUNDO the files are deleted permanently rather than sent to the
            // Recycle Bin.
            if (!confirm)
                fs.fFlags |= Win32.FILEOP_FLAGS.FOF_NOCONFIRMATION;
            if (undoable)
                fs.fFlags |= Win32.FILEOP_FLAGS.FOF_ALLOWUNDO;
            // The result code is ignored; callers cannot detect a failed delete.
            int result = Win32.SHFileOperation(ref fs);
            Marshal.FreeHGlobal(fs.pFrom);
        }
        
        /// <summary>
        /// Unblocks a file that was downloaded from another computer.
        /// http://www.howtogeek.com/howto/windows-vista/block-or-unblock-file-access-on-windows-vista/
        /// </summary>
        /// <param name="fileName">File name or directory path.</param>
        /// <returns>True if successful.</returns>
        public static bool UnblockFile(string fileName)
        {
            try
            {
                // Deleting the Zone.Identifier alternate stream removes the
                // downloaded-from-the-internet mark.
                if (Win32.DeleteFile(fileName + ":Zone.Identifier"))
                    return true;
            }
#pragma warning disable 0168
            catch (Exception ex) { }
#pragma warning restore 0168

            // Fall back to the installer executable, which removes the zone information.
            try
            {
                string arg = (fileName ?? "").Replace("\"", "");
                // A trailing backslash would escape the closing quote on the command line, so it
                // is doubled.
                if (arg.EndsWith("\\"))
                    arg += "\\";
                // Resolved relative to the working directory and search path; a missing executable
                // lands in the catch and returns false.
                Process process = Process.Start("RobotStudio.Installer.exe", "UnblockFile \"" + arg + "\"");
                process.WaitForExit();
                return process.ExitCode == 0;
            }
#pragma warning disable 0168
            catch { }
#pragma warning restore 0168

            return false;
        }

        /// <summary>
        /// Explorer extract files from zip if zipped files has read only. Thus, remove read only etc.
        /// Read only attribute causes problems on the in UI.
        /// </summary>
        /// <param name="currentDir">Path with zip content</param>
        public static void ClearAttributes(string currentDir)
        {
            if (Directory.Exists(currentDir))
            {
                String[] Files = Directory.GetFiles(currentDir);
                String[] Dirs = Directory.GetDirectories(currentDir);

                foreach (string file in Files)
                {
                    // Clears all attributes of every file, not only read-only.
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                foreach (string dir in Dirs)
                {
                    ClearAttributes(dir);
                }
            }
        }

        /// <summary>
        /// Recursive folder deletion
        /// </summary>
        /// <param name="path">path to delete</param>
        /// <returns>True if success / False if any failure</returns>
        public static bool TryDeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only reports a PathTooLongException raised while enumerating; otherwise longestPath gets
        /// the longest file path found and the result is false.
        /// </summary>
        public static bool IsPathOrSubPathsTooLong(string path, out string longestPath, out string errorMessage)
        {
            longestPath = path;
            errorMessage = "";

            //use fake pathtoolong error message
            try
            {
                //if it's a file find the length of that.
                if (File.Exists(path))
                {
                    var dir = Path.GetDirectoryName(path);
                    longestPath = path;
                    return false;
                }
                else
                {
                    // Enumeration throws if any nested path exceeds the system limit, which is the
                    // condition being detected.
                    string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        if (longestPath.Length < file.Length)
                            longestPath = file;
                    }
                    //use fake pathtoolong message
                    var dir = Path.GetDirectoryName(longestPath);
                    return false;
                }
            }
            catch (PathTooLongException e)
            {
                errorMessage = e.Message;
                return true;
            }

            return false;
        }
    }
}
