/*
 * Exposes file and directory operations on the controller through the connection's
 * IRobFileTransfer service: create, copy, rename, delete, existence checks, listing, and file and
 * directory transfers. Every operation goes through FileTransferDemandLoggedin, which throws when
 * there is no connection. Each operation then blocks on the returned task and rethrows any failure
 * through ExceptionManager.Create. ListDirectory splits a slash-separated filter into a directory
 * and an optional wildcard pattern, then filters the returned entries. GetDirectoryEntry and
 * GetFileEntry build on it: they list the parent and match the last name in the path.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics;
using RAPI= RobotStudio.Services.RobApi;
using System.Threading;

namespace Adapters

{
    internal class FileBrowser : Adapter
    {

        internal FileBrowser(ControllerInternal ctrl, Url url) : base(ctrl, url)
        {
        }

        /// <summary>
        /// Returns the connection's file transfer service, raising the coded error from
        /// ExceptionManager when Connection is null, so every caller fails the same way before any
        /// transfer starts.
        /// </summary>
        internal RAPI.IRobFileTransfer FileTransferDemandLoggedin
        {
            get
            {
                if (Connection == null)
                {
                    throw ExceptionManager.Create(0xC0048423);
                }
                
                return Connection.FileTransfer;
            }
        }

        public void CreateDirectory(string name)
        {
            try
            {
                FileTransferDemandLoggedin.CreateDirectory(name).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void CopyLocalDirectory(string source, string dest)
        {
            try
            {
                FileTransferDemandLoggedin.CopyDirectory(source, dest).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void CopyLocalFile(string source, string dest)
        {
            try
            {
                FileTransferDemandLoggedin.CopyFile(source, dest).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void Download(string sourceFileName, string destinationFileName)
        {
            try
            {
                // Uses the desktop extension GetFile, which writes sourceFileName to
                // destinationFileName, and blocks until the transfer ends or fails.
                RAPI.RobFileTransferDesktopExtensionMethods.GetFile(FileTransferDemandLoggedin, sourceFileName, destinationFileName).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void DownloadDirectory(string source, string destination)
        {
            try
            {
                // Passes CancellationToken.None, so the directory transfer cannot be cancelled
                // from here and this call blocks until it ends or fails.
                RAPI.RobFileTransferDesktopExtensionMethods.GetDirectory(FileTransferDemandLoggedin, source, destination, CancellationToken.None).Wait();
            }
            catch(Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public bool DirectoryExists(string path)
        {
            if (FileTransferDemandLoggedin == null)
            {
                throw ExceptionManager.Create(0xC0048423);
            }
            try
            {
                return FileTransferDemandLoggedin.DirectoryExists(path).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public bool FileExists(string path)
        {
            try
            {
                return FileTransferDemandLoggedin.FileExists(path).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public ControllerFileEntry GetDirectoryEntry(string path)
        {
            return GetEntry(path, true);
        }

        public ControllerFileEntry GetFileEntry(string path)
        {
            return GetEntry(path, false);
        }

        public List<ControllerFileEntry> ListDirectory(string filter)
        {
            return ListDirectory(filter, FileListIncludes.Directories | FileListIncludes.Files);
        }
      
        public List<ControllerFileEntry> ListDirectory(string filter, FileListIncludes include)
        {
            try
            {
                string[] dir = filter.Split(new Char[] { '/' });

                string path = string.Empty;
                string pattern = null;
                string lastElement = dir[dir.Length - 1]; //fw2017/*.cfg
       
                // Only a last element containing '*' or '?' becomes the pattern passed to the
                // listing call; otherwise null is passed.
                if (lastElement.Contains("*") || lastElement.Contains("?"))
                {
                    pattern = lastElement;
                }

                if (string.IsNullOrEmpty(lastElement))
                {
                   path = filter;

                }
                else
                {
                    int lastSlash = filter.LastIndexOf('/');
                    path = lastSlash >= 0 ? filter.Substring(0, lastSlash) : filter;
                }

                RAPI.RobFileInfo[] directoryContent = RAPI.RobFileTransferExtensionMethods.ListDirectory(FileTransferDemandLoggedin, path, pattern).Result;

                // The include flags are handed to the factory, which builds the returned list from
                // the entries kept below.
                DirectoryContentFactory dirFactory = new DirectoryContentFactory(include);

                foreach (RAPI.RobFileInfo rfi in directoryContent)
                {
                    // Keeps an entry when the last element has no dot, when it names that entry
                    // exactly (ordinal, case-sensitive), or when it is a dotted wildcard pattern.
                    // A wildcard without a dot, e.g. "cfg*", falls under the first case.
                    if ((!lastElement.Contains(".")) ||
                        (lastElement.Contains(".") && lastElement.Equals(rfi.Name, StringComparison.Ordinal)) ||
                        (lastElement.Contains(".") && (pattern != null)))
                    {

                        dirFactory.AddDirectoryContentFactory(rfi);
                        
                    }
                    
                }

                return dirFactory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }
        public void Move(string currentName, string newName)
        {
            try
            {
                FileTransferDemandLoggedin.RenameFile(currentName, newName).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void RemoveDirectoryW(string name, bool recursive)
        {
            try
            {
                if (recursive)
                {
                   RAPI.RobFileTransferExtensionMethods.RemoveDirectoryRecursive(FileTransferDemandLoggedin, name).Wait();
                }
                else
                {
                    RAPI.RobFileTransferExtensionMethods.RemoveDirectory(FileTransferDemandLoggedin, name).Wait();
                }
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void RemoveFile(string name)
        {
            try
            {
                RAPI.RobFileTransferExtensionMethods.DeleteFile(FileTransferDemandLoggedin, name).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void Upload(string sourceFileName, string destinationFileName)
        {
            try
            {
                RAPI.RobFileTransferDesktopExtensionMethods.PutFile(FileTransferDemandLoggedin, sourceFileName, destinationFileName).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public void UploadDirectory(string sourceDirectory, string destinationDirectory)
        {
            try
            {
                RAPI.RobFileTransferDesktopExtensionMethods.PutDirectory(FileTransferDemandLoggedin, sourceDirectory, destinationDirectory).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        /// <summary>
        /// Lists the parent of path, restricted to files or directories, and returns the first
        /// entry whose Name equals the last segment of path (ordinal ==), with Path set to the path
        /// given. For example, "HOME/sub" lists HOME for directories and looks for "sub". No match
        /// throws an ArgumentException named "path", while a failed listing throws from
        /// ListDirectory instead.
        /// </summary>
        private ControllerFileEntry GetEntry(string path, bool directory)
        {

            bool found = false;
            ControllerFileEntry result = default(ControllerFileEntry);
            List<ControllerFileEntry> list = new List<ControllerFileEntry>();
            if (!directory)
            {
                list = ListDirectory(path, FileListIncludes.Files);
            }
            else
            {
                list = ListDirectory(path, FileListIncludes.Directories);
            }

            if (list != null)
            {
                string name = GetName(path);
                for (int i = 0; i < list.Count; i++)
                {
                    if (name == list[i].Name)
                    {
                        result = list[i];
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                throw new ArgumentException("path");
            }
            result.Path = path;
            return result;
        }

        /// <summary>
        /// Returns the text after the last '/'. It falls back to the last '\' only when there is no
        /// '/', and returns the whole path when neither occurs. For example, "HOME/a.cfg" gives
        /// "a.cfg" and "a.cfg" gives itself.
        /// </summary>
        private string GetName(string path)
        {
            int separatorIndex;
            separatorIndex = path.LastIndexOf('/');
            
            if (separatorIndex < 0)
            {
                separatorIndex = path.LastIndexOf('\\');
            }
            if (separatorIndex < 0)
            {
                return path;
            }
            return path.Substring(separatorIndex + 1);
        }
    }
}
