/*
 * Event arguments carrying one version-control file found in history; the file is set in the
 * constructor and only read afterwards.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl
{
    public class VersionControlFoundFileInHistoryEventArgs : EventArgs
    {
        IVersionControlFile _versionControlFile;
        public VersionControlFoundFileInHistoryEventArgs(IVersionControlFile versionControlFile)
        {
            _versionControlFile = versionControlFile;
        }
        public IVersionControlFile VersionControlFile
        {
            get
            {
                return _versionControlFile;
            }
        }
    }
}
