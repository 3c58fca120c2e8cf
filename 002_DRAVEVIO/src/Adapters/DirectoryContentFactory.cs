/*
 * Turns controller file-listing items into ControllerFileEntry objects, keeping only those that
 * the FileListIncludes given to the constructor asks for. Callers add items one at a time and read
 * the accumulated list, the same instance each time, through ToList.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace Adapters
{
    public class DirectoryContentFactory
    {
        private List<ControllerFileEntry> _files;
        private FileListIncludes _include;

        public DirectoryContentFactory(FileListIncludes include)
        {
            _include = include;
            _files = new List<ControllerFileEntry>();
        }

        public void AddDirectoryContentFactory(RobotStudio.Services.RobApi.RobFileInfo rfiItem)
        {

            {
                // Only the directory and read-only bits are carried over. A read-only directory
                // yields Directory | ReadOnly, which IsIncluded then judges by the Directory bit
                // alone.
                UInt32 fileAttrib = 0;
                if (rfiItem.IsDirectory)
                {
                    fileAttrib |= (UInt32)System.IO.FileAttributes.Directory;
                }
                if (rfiItem.IsReadOnly)
                {
                    fileAttrib |= (UInt32)System.IO.FileAttributes.ReadOnly;
                }
                if (IsIncluded((System.IO.FileAttributes)fileAttrib))
                {
                    ControllerFileEntry fileEntry = new ControllerFileEntry()
                    {
                        Name = rfiItem.Name,
                        Attributes = (System.IO.FileAttributes)fileAttrib,
                        Size = rfiItem.Size,
                    };
                    // A missing access or creation time leaves the entry's default value in place,
                    // while the write time is always taken from Modified.
                    if (rfiItem.AccessTime.HasValue) fileEntry.AccessTime = rfiItem.AccessTime.Value;
                    if (rfiItem.CreationTime.HasValue) fileEntry.CreationTime = rfiItem.CreationTime.Value;
                    fileEntry.WriteTime = rfiItem.Modified;

                    _files.Add(fileEntry);
                }
            }
        }

        /// <summary>
        /// Each item counts as either a directory or a file, so an include value with neither flag
        /// admits nothing and one with both admits everything.
        /// </summary>
        public bool IsIncluded(System.IO.FileAttributes attributes)
        {
            bool dir = ((attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory);
            return dir ? ((_include & FileListIncludes.Directories) == FileListIncludes.Directories)
                       : ((_include & FileListIncludes.Files) == FileListIncludes.Files);
        }

        public List<ControllerFileEntry> ToList()
        {
            return _files;
        }
    }
}
