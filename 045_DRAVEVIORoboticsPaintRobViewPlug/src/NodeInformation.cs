/*
 * Holds a node's name, path and directory flag, all set by the constructor; afterwards only Name
 * can change, while Path and Directory keep their constructor values.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    class NodeInformation
    {
        #region private fields
        private bool _directory;
        /// <summary>
        /// The empty-string defaults are always overwritten by the constructor, so null arguments
        /// leave these fields null.
        /// </summary>
        private string _name = String.Empty;
        private string _path = String.Empty;
        #endregion //private fields
        #region constructors
        internal NodeInformation(bool Directory, string Name, string Path)
        {
            _directory = Directory;
            _name = Name;
            _path = Path;
        }
        #endregion //constructors
        #region public properties
        internal string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        internal string Path
        {
            get
            {
                return _path;
            }
        }
        internal bool Directory
        {
            get
            {
                return _directory;
            }
        }
        #endregion
    }
}
