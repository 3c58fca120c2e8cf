/*
 * Path and file helpers for controller and local files. The validators return PathError flags
 * combined with |, so one call can report several problems, e.g. Invalid | TooLong. Other helpers
 * copy streams with progress, copy local directory trees, and rewrite local paths into $TEMP,
 * $BACKUP or $HOME form.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace RobotStudio.Services.RobApi.Internal
{
    public static class FileUtils
    {
        public static PathError CheckControllerFileName(String name)
        {
            var err = PathError.None;

            if (String.IsNullOrWhiteSpace(name))
                err |= PathError.Invalid;

            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                err |= PathError.Invalid;

            if (name.StartsWith("å"))
                err |= PathError.Invalid;

            if (name.Length > 99)
                err |= PathError.TooLong;

            return err;
        }

        public static PathError CheckControllerPath(String path, bool isFile)
        {
            var err = PathError.None;

            // Drops the five-character "ctrl:" prefix and any surrounding slashes before
            // splitting.
            if (path.StartsWith("ctrl:"))
                path = path.Substring(5);

            path = path.Trim('/');

            var pieces = path.Split('/');

            // The first segment is split at its first colon so a device prefix is checked without
            // the colon: "HOME:/dir/f.txt" yields HOME, dir and f.txt. An empty segment, as in
            // "a//b", counts as Invalid.
            pieces = pieces[0].Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries)
                .Concat(pieces.Skip(1))
                .ToArray();

            foreach (var piece in pieces)
            {
                err |= CheckControllerFileName(piece);
            }

            // Length is measured after stripping, with 250 characters allowed for files and 220
            // for directories.
            if (path.Length > (isFile ? 250 : 220))
                err |= PathError.TooLong;

            return err;
        }

        public static PathError CheckLocalFileName(String name)
        {
            var err = PathError.None;

            if (String.IsNullOrWhiteSpace(name))
                err |= PathError.Invalid;

            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                err |= PathError.Invalid;

            return err;
        }

        public static PathError CheckLocalPath(String path)
        {
            var err = PathError.None;

            path = path.Trim('\\');

            // Skip(1) leaves the first segment, such as the drive "C:", unchecked so its colon is
            // not flagged. For "C:\dir\f.txt" only dir and f.txt are checked.
            var pieces = path.Split('\\').Skip(1);

            foreach (var piece in pieces)
            {
                err |= CheckLocalFileName(piece);
            }

            // An over-long local path is reported as Invalid, not TooLong.
            if (path.Length > 260)
                err |= PathError.Invalid;

            return err;
        }

        public static void CopyStream(this Stream src, Stream dst, Action<long> progress, SynchronizationContext ctx, CancellationToken ct)
        {
            var buf = new byte[4096];
            var total = 0L;

            int read;
            // Cancellation is checked before each 4096-byte read and simply stops the copy without
            // throwing. Progress receives the running byte total, posted to ctx when one is given.
            while (!ct.IsCancellationRequested && (read = src.Read(buf, 0, buf.Length)) != 0)
            {
                dst.Write(buf, 0, read);

                if (progress != null)
                {
                    total += read;
                    if (ctx != null)
                        ctx.Post(_ => progress(total), null);
                    else
                        progress(total);
                }
            }
        }

        public static String FixEnvironmentVariablePath(String path)
        {
            // Keeps only the text before the first character from Path.GetInvalidPathChars, so a
            // value ending in a NUL loses the NUL.
            var idx = path.IndexOfAny(Path.GetInvalidPathChars());
            if (idx != -1)
                return path.Substring(0, idx);

            return path;
        }

        public static void CopyLocalDirectory(String src, String dst)
        {
            Directory.CreateDirectory(dst);

            foreach (var item in Directory.GetFileSystemEntries(src))
            {
                var dstPath = Path.Combine(dst, Path.GetFileName(item));
                if (File.Exists(item))
                {
                    // File.Copy without overwrite throws if the target already exists. Each copy
                    // is then set to Normal attributes, which clears read-only.
                    File.Copy(item, dstPath);
                    File.SetAttributes(dstPath, FileAttributes.Normal);
                }
                else
                {
                    CopyLocalDirectory(item, dstPath);
                }
            }
        }

        public static RobFileInfo CreateFileInfo(String path, long size, bool isDir, bool isReadOnly, DateTime modified, DateTime? accessTime, DateTime? creationTime)
        {
            return new RobFileInfo()
            {
                Path = path,
                Size = size,
                IsDirectory = isDir,
                IsReadOnly = isReadOnly,
                Modified = modified,
                AccessTime = accessTime,
                CreationTime = creationTime
            };
        }

        public static String FixVirtualRootPath(this RobControllerConnection conn, string path)
        {
            // Rewrites only when the connection uses a virtual root and the controller is local;
            // otherwise the path comes back unchanged.
            if (conn.VirtualRoot && conn.ControllerInfo.LocationType == RobCtrlLocation.Local)
            {
                // attempt to convert full path to folders to path relative to
                // these virtual folders if they are configured

                if (System.IO.Path.IsPathRooted(path))
                {
                    var normPath = path.Replace('\\', '/');
                    // .Result blocks until the retained environment variables are available.
                    var retained = conn.GetRetained().EnvironmentVars.Result;

                    // Temp is tried before Backup and Home, so a path under several of these
                    // prefixes takes the first match. With Temp "C:/sys/TEMP", "C:\sys\TEMP\a.txt"
                    // becomes "$TEMP/a.txt"; a path matching no prefix keeps its backslashes.
                    if (normPath.StartsWith(retained.Temp, StringComparison.OrdinalIgnoreCase))
                        path = "$TEMP/" + normPath.Substring(retained.Temp.Length).TrimStart('/');

                    else if (normPath.StartsWith(retained.Backup, StringComparison.OrdinalIgnoreCase))
                        path = "$BACKUP/" + normPath.Substring(retained.Backup.Length).TrimStart('/');

                    else if (normPath.StartsWith(retained.Home, StringComparison.OrdinalIgnoreCase))
                        path = "$HOME/" + normPath.Substring(retained.Home.Length).TrimStart('/');
                }

                // convert something that looks like a folder if it has odd characters at start/end

                else
                {
                    // Maps the parenthesized folder forms, such as the "(TEMP$)/..." names that
                    // CfgLoadHelper creates, to the $TEMP style.
                    path = path.Replace("(TEMP$)", "$TEMP").Replace("(TEMP)$", "$TEMP");
                    path = path.Replace("(BACKUP$)", "$BACKUP").Replace("(BACKUP)$", "$BACKUP");
                    path = path.Replace("(HOME$)", "$HOME").Replace("(HOME)$", "$HOME");
                }
            }

            return path;
        }
    }
}
