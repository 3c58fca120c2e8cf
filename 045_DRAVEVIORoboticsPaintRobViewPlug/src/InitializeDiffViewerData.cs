/*
 * Carries the four inputs a diff viewer needs: the sending plugin's name, the replica, and the
 * left and right version-control files. They are set once in the constructor and exposed only
 * through explicit IDiffViewerInput properties, so callers read them through an interface
 * reference.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    class InitializeDiffViewerData : IDiffViewerInput
    {
        #region Private members
        private string _senderPlugin;
        private IReplica _replica;
        private IVersionControlFile _leftFile;
        private IVersionControlFile _rightFile; 
        #endregion

        /// <summary>
        /// Created a new instance of InitializeDiffViewerData
        /// </summary>
        /// <param name="senderPlugin">The sender plugin</param>
        /// <param name="rep">The replica</param>
        /// <param name="leftFile">The left file</param>
        /// <param name="rightFile">The right file</param>
        internal InitializeDiffViewerData(string senderPlugin, IReplica rep, IVersionControlFile leftFile, IVersionControlFile rightFile)
        {
            _replica = rep;
            _senderPlugin = senderPlugin;
            _leftFile = leftFile;
            _rightFile = rightFile;
        }
        #region IDiffViwerInput interface
        /// <summary>
        /// This is an explicit interface member, so it is reachable only through IDiffViewerInput;
        /// each getter returns its constructor value unchanged.
        /// </summary>
        IReplica IDiffViewerInput.replica
        {
            get { return _replica; }
        }

        string IDiffViewerInput.senderPlugin
        {
            get { return _senderPlugin; }
        }

        IVersionControlFile IDiffViewerInput.leftFile
        {
            get { return _leftFile; }
        }

        IVersionControlFile IDiffViewerInput.rightFile
        {
            get { return _rightFile; }
        }
        #endregion
    }
}
