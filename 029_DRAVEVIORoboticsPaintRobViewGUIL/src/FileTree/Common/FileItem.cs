using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    /// <summary>
    /// A drive, folder or file on the local disk, as the file system tree shows it. A folder lists
    /// its children when asked (GetChildren): folders first, then files, each in name order.
    /// </summary>
    public class FileItem : IFileItem
    {
        private readonly List<IFileItem> _children = new List<IFileItem>();
        private readonly string _path;
        private readonly string _name;
        private readonly string _size = "";
        private readonly ElementType _element;
        private readonly bool _loadedSuccessfully;
        private bool _childrenLoaded;

        public FileItem(string path)
        {
            _path = path;
            try
            {
                string root = System.IO.Path.GetPathRoot(path);
                if (File.Exists(path))
                {
                    FileInfo info = new FileInfo(path);
                    _name = info.Name;
                    _size = info.Length.ToString();
                    _element = ElementType.File;
                    _childrenLoaded = true;
                    _loadedSuccessfully = true;
                }
                else if (Directory.Exists(path))
                {
                    bool isDrive = string.Equals(root, path, StringComparison.OrdinalIgnoreCase);
                    _name = isDrive ? path : new DirectoryInfo(path).Name;
                    _element = isDrive ? ElementType.Drive : ElementType.Directory;
                    // A folder that cannot be listed is shown as access denied.
                    Directory.GetFileSystemEntries(path);
                    _loadedSuccessfully = true;
                }
                else
                {
                    _name = path;
                    _element = ElementType.AccessDenied;
                }
            }
            catch (Exception)
            {
                _name = _name ?? path;
                _element = ElementType.AccessDenied;
                _childrenLoaded = true;
                _loadedSuccessfully = false;
            }
        }

        public List<IFileItem> Children
        {
            get { return _children; }
        }

        public bool ChildrenLoaded
        {
            get { return _childrenLoaded; }
        }

        public bool LoadedSuccessfully
        {
            get { return _loadedSuccessfully; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Size
        {
            get { return _size; }
        }

        public string Path
        {
            get { return _path; }
        }

        public string DisplayPath
        {
            get { return _path; }
        }

        public ElementType Element
        {
            get { return _element; }
        }

        public System.Drawing.Image Image
        {
            get { return null; }
        }

        public bool HasChild(string path)
        {
            string full = System.IO.Path.Combine(_path, path);
            return File.Exists(full) || Directory.Exists(full);
        }

        public void GetChildren()
        {
            _children.Clear();
            if (_element == ElementType.Drive || _element == ElementType.Directory)
            {
                try
                {
                    string[] directories = Directory.GetDirectories(_path);
                    Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
                    foreach (string directory in directories)
                        _children.Add(new FileItem(directory));
                    string[] files = Directory.GetFiles(_path);
                    Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                    foreach (string file in files)
                        _children.Add(new FileItem(file));
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
            _childrenLoaded = true;
        }
    }
}
