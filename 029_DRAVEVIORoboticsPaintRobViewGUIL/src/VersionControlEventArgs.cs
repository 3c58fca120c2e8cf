using System;


namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// The constructor is internal, so only this assembly creates instances; the path cannot
    /// change.
    /// </summary>
    public class VersionControlEventArgs : EventArgs
    {
        string _path;

        /// <param name="path">the path of a file</param>
        internal VersionControlEventArgs(string path)
        {
            this._path= path;
        }

        /// <summary>
        /// Gets the path of a file
        /// </summary>
        public string Path
        {
            get { return this._path; }
        }
    }
}
