using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// Event data for <see cref="FileService.RootChanged"/>.
    /// </summary>
    public class RootChangedEventArgs : EventArgs
    {
        private string _newRoot;

        public RootChangedEventArgs(string newRoot)
        {
            _newRoot = newRoot;
        }

        public string NewRoot { get { return _newRoot; } }
    }
}
