/*
 * Backs the generic file editor with file operations: reading and writing editor text through
 * IFile streams or the local disk, and saving, deleting, creating folders, pasting and renaming
 * through an IReplica. Text is always written as ISO-8859-1. Reads first decode as ISO-8859-1 and
 * switch to the default encoding when the decoded text shows signs of UTF-8. SaveFileAs, Delete,
 * NewFolder and Rename catch their exceptions, log them at debug level and post a translated
 * warning to the operator. The stored MainForm is used only for the message boxes of
 * SaveFileToLocalDisk.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using System;
    using System.IO;
    using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

    /// <summary>
    /// This controller handles file operations that are generally independent on GenericEditor.
    /// </summary>
    /// 
    internal class GenericEditorController
    {
        //Reference to GenericEditor (the View) to trigger GUI update
        private MainForm m_genericEditor;

        /// <summary>
        /// The form serves only as owner and dispatcher for the message boxes raised in
        /// SaveFileToLocalDisk.
        /// </summary>
        public GenericEditorController(MainForm genericEditor):base()
        {
            //save the reference
            m_genericEditor = genericEditor;
        }

        /// <summary>
        /// Returns the whole content of file, decoded through GetStreamReader. Returns null when
        /// file is null or reading fails; failures are only logged, so callers must treat null as
        /// nothing loaded.
        /// </summary>
        internal string LoadFile(IFile file)
        {
            string text = null;

            if (file == null)
                return text;
            TextReader reader = null;

            try
            {
                // GetStreamReader has already read the stream once to pick the encoding, so the
                // stream must be seekable for this read to see the content.
                reader = this.GetStreamReader(file.GetReadStream());

                // Read program file into the program text box
                text = reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                // Closing the reader also closes the stream it wraps, so the stream from
                // GetReadStream needs no separate close.
                if (reader != null)
                    reader.Close();
            }

            return text;
        }

        /// <summary>
        /// Chooses the decoder by trial: the stream is decoded in full as ISO-8859-1, and if the
        /// result contains 'Ã' a reader with the default encoding is returned instead. In UTF-8,
        /// accented Latin letters such as é (bytes C3 A9) start with byte C3, which ISO-8859-1
        /// shows as 'Ã', so é would load as 'Ã©'. A real Latin-1 file that contains 'Ã' also takes
        /// the default-encoding path.
        /// </summary>
        private StreamReader GetStreamReader(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"));
            
            string textRead = reader.ReadToEnd();

            // Rewinding lets the next read start again at the first byte; a stream that cannot
            // seek throws here, and LoadFile catches and logs that.
            stream.Position = 0;//reset stream to start again

            //Find some charactes that would have been corrupted (the length of a new TextReader will still be the same)
            if (textRead.Contains("Ã"))
            {
                //Issue: Use the default encoding in TextReader and look if there is corrupt characters
                reader = new StreamReader(stream);
            }

            return reader;
        }

        /// <summary>
        /// Overwrites file with text encoded as ISO-8859-1. A null file is ignored and any failure
        /// is only logged, so the caller gets no sign that the save failed.
        /// </summary>
        internal void SaveFile(IFile file, string text)
        {
            if (file == null)
                return;

            TextWriter writer = null;
            Stream stream = null;
            try
            {
                stream = file.GetWriteStream();
                // Truncating first matters when the new text is shorter than the old content,
                // which would otherwise leave the old tail bytes after it.
                stream.SetLength(0);
                writer = new StreamWriter(stream, Encoding.GetEncoding("iso-8859-1"));
                writer.Write(text);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                // The writer is closed before the stream so its buffered bytes are flushed while
                // the stream is still open.
                if (writer != null)
                {
                    writer.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Encodes text as ISO-8859-1 into a memory buffer and hands that buffer to the replica to
        /// store under path; any error ends as a SaveAsFailed warning.
        /// </summary>
        internal void SaveFileAs(string path, string text, IReplica replica)
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                Byte[] encodedBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(text);
                stream.Write(encodedBytes, 0, encodedBytes.Length);
                replica.Save(path, stream);
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
                Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("SaveAsFailed"));
            }
        }

        /// <summary>
        /// Removes the entry described by fileServiceInfo, choosing DeleteDirectory or DeleteFile
        /// by IsDirectory. Nothing happens when replica is null or the entry has no name. A null
        /// fileServiceInfo throws inside the try and ends as a DeleteFailed warning.
        /// </summary>
        internal void Delete(IFileServiceInfo fileServiceInfo, IReplica replica)
        {
            try
            {
                if (replica != null && !string.IsNullOrEmpty(fileServiceInfo.Name))
                {
                    if (fileServiceInfo.IsDirectory)
                    {
                        replica.DeleteDirectory(fileServiceInfo.Path);
                    }
                    else
                    {
                        replica.DeleteFile(fileServiceInfo.Path);
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
                Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("DeleteFailed"));
            }
        }

        /// <summary>
        /// Creates fullPath as a directory on the replica; a null replica is skipped without a
        /// message, while a failed create becomes a NewFolderFailed warning.
        /// </summary>
        internal void NewFolder(IReplica replica, string fullPath)
        {
            try
            {
                if (replica != null)
                {
                    replica.CreateDirectory(fullPath);
                }
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
                Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("NewFolderFailed"));
            }
        }

        /// <summary>
        /// This method performs a paste operation for file.
        /// </summary>
        /// <param name="folder">Destination</param>
        internal void Paste(IFile originalFile, IReplica originalReplica, IReplica replica, string folder)
        {
            if (originalFile == null || originalReplica == null)
            {
                Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("PasteFailedSource"));
                return;
            }

            // A null replica or an empty folder skips the copy and reaches the destination warning
            // at the end.
            if (replica != null && !string.IsNullOrEmpty(folder))
            {

                string path = Path.Combine(folder, originalFile.Name);
                // Renames the target until FileExist finds no clash. A name without the Copy_
                // prefix gets Copy_1_ prepended, so a.txt becomes Copy_1_a.txt. A Copy_ name whose
                // sixth character is a digit has that counter raised, so Copy_1_a.txt becomes
                // Copy_2_a.txt. A Copy_ name with a non-digit there gets Copy_1_ prepended.
                while (FileExist(replica, path))
                {
                    string name = Path.GetFileName(path);
                    int i = 1;
                    if (name.StartsWith("Copy_") && name.Length > 6)
                    {
                        if (Int32.TryParse(name[5].ToString(), out i))
                        {
                            name = name.Replace("Copy_" + i, "Copy_" + (++i));
                            path = Path.Combine(folder, name);
                        }
                        else
                        {
                            name = "Copy_1_" + name;
                            path = Path.Combine(folder, name);
                        }
                    }
                    else
                    {
                        name = "Copy_" + i + "_" + name;
                        path = Path.Combine(folder, name);
                    }
                }

                // This Save is not inside a try, so its exceptions reach the caller instead of
                // becoming a warning.
                replica.Save(path, originalFile.GetReadStream());
                return;
            }

            Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("PasteFailedDestination"));
        }

        /// <summary>
        /// Reports whether fullPath exists on the replica. An exception is logged and counted as
        /// not existing, which ends Paste's rename loop and lets Paste save at that path.
        /// </summary>
        private static bool FileExist(IReplica replica, string fullPath)
        {
            bool exist = false;
            try
            {
                exist = replica.FileExists(fullPath);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }

            return exist;
        }

        /// <summary>
        /// Asks the replica to move file to newFullPath; errors, including those from a null
        /// replica, are logged at debug level and shown as a RenameFail warning.
        /// </summary>
        internal void Rename(IFile file, string newFullPath, IReplica replica)
        {
            try
            {
                replica.Rename(file, newFullPath);
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
                Operator.LogWarningMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("RenameFail"));
            }
        }

        /// <summary>
        /// Returns an empty string, not null as LoadFile does, when fileName does not exist. The
        /// same 'Ã' test as in GetStreamReader decides whether to re-read with File.ReadAllText's
        /// default, which is UTF-8 with byte-order-mark detection. Read errors are not caught here.
        /// </summary>
        internal string LoadFileFromLocalDisk(string fileName)
        {
            string text = string.Empty;
            if (File.Exists(fileName))
            {
                text = File.ReadAllText(fileName, Encoding.GetEncoding("iso-8859-1"));

                //Find some charactes that would have been corrupted (the length of a new TextReader will still be the same)
                if (text.Contains("Ã"))
                {
                    //Issue: Use the default encoding in TextReader and look if there is corrupt characters
                    text = File.ReadAllText(fileName);
                }
            }
            return text;
        }

        /// <summary>
        /// Writes text to fileName as ISO-8859-1 and returns true only when the write completes. A
        /// read-only file, a full disk and any other error each return false after telling the
        /// user: the first two through a message box on the editor form, the rest through the
        /// operator log.
        /// </summary>
        internal bool SaveFileToLocalDisk(string fileName, string text)
        {
            if (this.IsFileReadOnly(fileName))
            {
                string errText = Translation.GetString("ReadOnlyText", @"The file {0} cannot be saved because it is set to read only.
Please try again with a different name.");
                string caption = Translation.GetString("ReadOnlyCaption", "Save of Read-Only File");

                // This MessageBox should be shown because of a user action, ie BeginInvoke will be enough (if it is shown because of incoming communication, Invoke should be used.
                m_genericEditor.BeginInvokeCheckDisposed(() => { MessageBox.Show(m_genericEditor, string.Format(errText, Path.GetFileName(fileName)), caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); });
                return false;
            }
            try
            {
                // FileMode.Create replaces an existing file's content or creates a new file, so no
                // separate truncation is needed.
                using (StreamWriter writer = new StreamWriter(File.Open(fileName, FileMode.Create), Encoding.GetEncoding("iso-8859-1")) )
                {
                    writer.Write(text);
                }
            }
            catch (IOException e) when ((e.HResult & 0xFFFF) == 0x27 || (e.HResult & 0xFFFF) == 0x70)
            {
                // The filter above keeps only IOExceptions whose HResult holds Win32 code 0x27 or
                // 0x70 in its low 16 bits, the two disk-full codes. Other IOExceptions fall to the
                // general handler below.
                string errText = Translation.GetString("DiskFullText", "The file {0} cannot be saved. There is not enough space on the disk.");
                string caption = Translation.GetString("DiskFullCaption", "Disk is full");

                // This MessageBox should be shown because of a user action, ie BeginInvoke will be enough (if it is shown because of incoming communication, Invoke should be used.
                m_genericEditor.BeginInvokeCheckDisposed(() => { MessageBox.Show(m_genericEditor, string.Format(errText, Path.GetFileName(fileName)), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand); });
                return false;
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                Operator.LogWarningMessage(true, Translation.GetString("PluginName.Generic Editor"), Translation.GetString("SaveErrorOccurred", "Error occurred while trying to save file. See internal log for more details"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// A missing file counts as writable, so saving under a new name is not blocked.
        /// </summary>
        private bool IsFileReadOnly(string fileName)
        {
            if (File.Exists(fileName))
            {
                FileInfo info = new FileInfo(fileName);
                return info.IsReadOnly;
            }

            return false;
        }
    }
}
