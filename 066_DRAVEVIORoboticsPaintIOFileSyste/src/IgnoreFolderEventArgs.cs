using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// Event data for <see cref="FileService.FolderIgnored"/>: the folder a listing left out.
    /// </summary>
    public class IgnoreFolderEventArgs : EventArgs
    {
        private string _path;

        public IgnoreFolderEventArgs(string path)
        {
            _path = path;
        }

        public string Path { get { return _path; } }
    }
}
