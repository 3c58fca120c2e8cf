/*
 * Builds a tree of server signals from dot-separated tag names and gives each signal a qualified
 * name of the form "group.sub.signal@server". AddTag, called on a root group, walks the name one
 * segment at a time, reusing or creating child groups, and stores the last segment as a
 * ServerSignal. Only the root group's ServerName is ever read: GetServerName and FullName climb
 * parent links up to the root. The root's own name is left out of qualified names because its
 * FullName is always empty.
 */
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Data
{
    /// <summary>
    /// A leaf of the tree; it holds a back-reference to its owning group so its qualified name can
    /// be computed on demand rather than stored.
    /// </summary>
    public class ServerSignal
    {
        private string _name;
        private ServerSignalGroup _parent;
        private TagType _type;

        public ServerSignal(ServerSignalGroup parent, string name, TagType type)
        {
            _type = type;
            _parent = parent;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public TagType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// When the parent is the root, its FullName is empty, so no leading dot is added. For
        /// example, signal "x" directly under the root with server "S" gives "x@S".
        /// </summary>
        internal string FullName()
        {
            string name =_parent.FullName();
            if(string.IsNullOrEmpty(name))
            {
                return _name+"@"+GetServerName();
            }
            return _parent.FullName() + "." + _name+"@" + GetServerName();
        }
        public string GetServerName()
        {
            return _parent.GetServerName();
        }
    }
    public class ServerSignalGroup
    {
        private string _name;
        private string _serverName;
        private ServerSignalGroup _parent = null;
        private List<ServerSignal> _signals = new List<ServerSignal>();
        private List<ServerSignalGroup> _signalGroup = new List<ServerSignalGroup>();
        public ServerSignalGroup(ServerSignalGroup parent, string name)
        {
            _parent = parent;
            _name = name;
        }

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }
        
        public List<ServerSignalGroup> Children
        {
            get { return _signalGroup; }
            set { _signalGroup = value; }
        }

        public List<ServerSignal> Signals
        {
            get { return _signals; }
            set { _signals = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        /// <summary>
        /// For example, "A.B.x" is split into three parts. Child "A" is found or created, and the
        /// call recurses with "B.x", then with "x", which lands in group B as a signal. A name with
        /// no dot adds a signal here without checking for an existing one, so repeating a tag adds
        /// a duplicate.
        /// </summary>
        public void AddTag(string name, TagType type)
        {
            string[] tagParts = name.Split('.');
            if(tagParts.Length>1)
            {
                var group = _signalGroup.Where(x => x.Name == tagParts[0]).FirstOrDefault();
                if(group==null)
                {
                    group = new ServerSignalGroup(this, tagParts[0]);
                    _signalGroup.Add(group);
                }
                // IndexOf finds the first dot, so only the leading segment is stripped and the
                // remainder keeps its later dots for the next level.
                group.AddTag(name.Substring(name.IndexOf(".")+1), type);
            
            }
            else
            {
                _signals.Add(new ServerSignal(this, name, type));
            }
        }
        internal string FullName()
        {
            // A null parent marks the root, whose name is excluded from every qualified name.
            if (_parent != null)
            {
                if( _parent.FullName() == "")
                {
                    return _name;
                }
                return _parent.FullName()+"." + _name;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Only the root's _serverName counts; ServerName set on a child group is ignored here.
        /// </summary>
        internal string GetServerName()
        {
            if (_parent != null)
            {
                return _parent.GetServerName();
            }
            else
            {
                return _serverName;
            }
        }

    }
}
