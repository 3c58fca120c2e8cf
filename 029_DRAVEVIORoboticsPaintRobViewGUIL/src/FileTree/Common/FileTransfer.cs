/*
 * Copies one file between the local file system and replica-backed machine storage, picking one of
 * four routines from the runtime types of the source and target items. Each routine catches its
 * own exceptions, logs success or failure through Operator under "File Manager", and returns a
 * bool. When a target replica's file service is not online, the user is asked whether to write
 * into that replica's temp storage instead. In every routine the destination name is target.Path
 * combined with source.Name.
 */
using System.IO;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{

    public class FileTransfer
    {
        /// <summary>
        /// Dispatches on runtime types. FileItem to MachineFileItem uploads, MachineFileItem to
        /// FileItem downloads, and same-kind pairs copy within one side. A pairing that matches no
        /// branch returns false, and callers see only that false; the reason is in the log.
        /// </summary>
        public static bool Copy(IFileItem source, IFileItem target)
        {
            bool copyResult = false;

            if (source is FileItem && target is MachineFileItem)
            {
                copyResult = CopySystemToMachine(source as FileItem, target as MachineFileItem);
            }
            else if (source is MachineFileItem && target is FileItem)
            {
                copyResult = CopyMachineToSystem(source as MachineFileItem, target as FileItem);
            }
            if (source is MachineFileItem && target is MachineFileItem)
            {
                copyResult = CopyMachineToMachine(source as MachineFileItem, target as MachineFileItem);
            }
            else if (source is FileItem && target is FileItem)
            {
                copyResult = CopySystemToSystem(source, target);
            }
            return copyResult;
        }

        /// <summary>
        /// Reads the source through its own replica and writes it to a file object created under
        /// the target replica. When that replica is offline, the file goes into its temp storage if
        /// the user agrees. If the user declines, no file object exists and the result is false,
        /// with nothing logged.
        /// </summary>
        private static bool CopyMachineToMachine(MachineFileItem source, MachineFileItem target)
        {
            Stream sourceStream = null;

            bool copyResult = false;
            try
            {
                IFile file = null;
                if (!IsReplicaOnline(target.Replica))
                {
                    if (ContinueWithTempStorage(target))
                    {
                        file = target.Replica.TempStorage.CreateFile(Path.Combine(target.Path, source.Name));
                    }
                }
                else
                {
                    file = target.Replica.CreateFileObject(Path.Combine(target.Path, source.Name));
                }

                if (file != null)
                {
                    IFile sourceFile = source.Replica.GetFile(source.Path);
                    sourceStream = sourceFile.GetReadStream();
                    file.Write(sourceStream);

                    Operator.LogInformationMessage("File Manager", string.Format("Copied file '{0}' to path '{1}'", source.Path, file.Path));

                    copyResult = true;
                }
            }
            catch (System.Exception ex)
            {
                Operator.LogErrorMessage("File Manager", string.Format("Failed to copy file {0} to path {1}, exception: {2}", source.Path, target.Path, ex.Message));
            }
            finally
            {
                // Only the read stream is closed here, and it is closed even when Write throws.
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
            }
            return copyResult;
        }

        /// <summary>
        /// Uploads a local file by opening source.Path with File.OpenRead and copying it into the
        /// write stream of a new replica file object.
        /// </summary>
        private static bool CopySystemToMachine(IFileItem source, MachineFileItem target)
        {
            Stream targetStream = null;
            bool copyResult = false;
            try
            {
                IFile file = null;
                if (!IsReplicaOnline(target.Replica))
                {
                    if (ContinueWithTempStorage(target))
                    {
                        // The platform separator is turned into '/'. On Windows, target "progs"
                        // and name "a.txt" combine to "progs\a.txt" and become "progs/a.txt".
                        file = target.Replica.TempStorage.CreateFile(Path.Combine(target.Path, source.Name).Replace(Path.DirectorySeparatorChar, '/'));
                    }
                }
                else
                {
                    file = target.Replica.CreateFileObject(Path.Combine(target.Path, source.Name).Replace(Path.DirectorySeparatorChar, '/'));
                }

                if (file != null)
                {
                    targetStream = file.GetWriteStream();
                    using (FileStream sourceStream = System.IO.File.OpenRead(source.Path))
                    {
                        sourceStream.CopyTo(targetStream);
                    }

                    Operator.LogInformationMessage("File Manager", string.Format("Copied file '{0}' to path '{1}'", source.Path, file.Path));

                    copyResult = true;
                }
            }
            catch (System.Exception ex)
            {
                Operator.LogErrorMessage("File Manager", string.Format("Failed to copy file {0} to path {1}, exception: {2}", source.Path, target.Path, ex.Message));
            }
            finally
            {
                if (targetStream != null)
                {
                    targetStream.Close();
                }
            }
            return copyResult;
        }

        /// <summary>
        /// Downloads into target.Path combined with source.Name, and File.Create overwrites any
        /// existing file there. If the replica returns no file, nothing is written or logged and
        /// the result is false.
        /// </summary>
        private static bool CopyMachineToSystem(MachineFileItem source, IFileItem target)
        {
            FileStream targetStream = null;
            Stream sourceStream = null;
            bool copyResult = false;
            string fileName = Path.Combine(target.Path, source.Name);
            try
            {
                IFile sourceFile = source.Replica.GetFile(source.Path);
                if (sourceFile != null)
                {
                    sourceStream = sourceFile.GetReadStream();
                    // A null or empty source stream still creates an empty local file through the
                    // else branch, and that counts as success.
                    if (sourceStream != null && sourceStream.Length > 0)
                    {
                        targetStream = System.IO.File.Create(fileName, (int)sourceStream.Length);

                        // The whole file is buffered in memory. Read may return fewer bytes than
                        // asked, so the loop keeps reading at offset total until the buffer is
                        // full or Read returns 0. For example, a 10-byte stream read as 6 and then
                        // 4 bytes ends with total 10.
                        byte[] buff = new byte[sourceStream.Length];
                        int total = 0, read;
                        while (total < buff.Length && (read = sourceStream.Read(buff, total, buff.Length - total)) > 0)
                        {
                            total += read;
                        }
                        // Only the bytes actually read are written, so a stream that ends early
                        // gives a shorter file instead of trailing zeros.
                        targetStream.Write(buff, 0, total);
                    }
                    else
                    {
                        targetStream = System.IO.File.Create(fileName);
                    }
                    Operator.LogInformationMessage("File Manager", string.Format("Copied file '{0}' to path '{1}'", source.Path, target.Path));
                    copyResult = true;
                }
            }
            catch (System.Exception ex)
            {
                Operator.LogErrorMessage("File Manager", string.Format("Failed to copy file {0} to path {1}, exception: {2}", source.Path, target.Path, ex.Message));
            }
            finally
            {
                if (targetStream != null)
                {
                    targetStream.Close();
                }
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
            }
            return copyResult;
        }

        /// <summary>
        /// Uses a plain local copy with overwrite set to false, so an existing destination file
        /// makes File.Copy throw. That is logged and the method returns false.
        /// </summary>
        private static bool CopySystemToSystem(IFileItem source, IFileItem target)
        {
            bool copyResult = false;
            try
            {
                System.IO.File.Copy(source.Path, Path.Combine(target.Path, source.Name), false);
                Operator.LogInformationMessage("File Manager", string.Format("Copied file '{0}' to path '{1}'", source.Path, target.Path));
                copyResult = true;
            }
            catch (System.Exception ex)
            {
                Operator.LogErrorMessage("File Manager", string.Format("Failed to copy file {0} to path {1}, exception: {2}", source.Path, target.Path, ex.Message));
            }
            return copyResult;
        }

        /// <summary>
        /// Any service state other than Online counts as offline.
        /// </summary>
        private static bool IsReplicaOnline(IReplica replica)
        {
            return (replica.GetFileServiceState() == FileServiceState.Online);
        }

        /// <summary>
        /// Shows a blocking Yes/No prompt naming the replica, and only Yes allows writing to temp
        /// storage.
        /// </summary>
        private static bool ContinueWithTempStorage(MachineFileItem target)
        {
            MessageBox.Result result = MessageBoxPopup.Show("Replicator is offline", string.Format("Replicator '{0}' is offline.\r\nDo you want to continue with TempStorage?", target.Replica.Name), MessageBox.Button.YesNo, MessageBox.Image.Information,string.Empty);
            return result == MessageBox.Result.Yes;
        }
    }
}
