/*
 * Builds a tree of groups and signals from dotted tag names, one group per segment, with the last
 * segment stored as a ServerSignal. The root group has no parent and carries the server name.
 * Every node walks up to the root for that name, and FullName joins the group names below the root
 * with dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Data
{
    public class ServerSignalGroup
    {
        private string _name;
        private string _serverName;
        private ServerSignalGroup _parent;
        private List<ServerSignal> _signals = new List<ServerSignal>();
        private List<ServerSignalGroup> _signalGroup = new List<ServerSignalGroup>();

        public ServerSignalGroup(ServerSignalGroup parent, string name)
        {
            _parent = parent;
            _name = name;
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        public List<ServerSignalGroup> Children
        {
            get
            {
                return _signalGroup;
            }
            set
            {
                _signalGroup = value;
            }
        }
        public List<ServerSignal> Signals
        {
            get
            {
                return _signals;
            }
            set
            {
                _signals = value;
            }
        }

        public string Name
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
        public void AddTag(string name)
        {
            // Example: "A.B.X" creates or reuses group A, then group B inside it, then adds signal
            // X to B. A name with no dot, including an empty string, becomes a signal here.
            var tagParts = name.Split('.');

            if (tagParts.Length > 1)
            {
                // The lookup and the insert share one lock on the child list, so concurrent calls
                // with the same first segment reuse one group. Signal names are not checked, so a
                // repeated tag adds a second signal.
                lock (_signalGroup)
                {
                    var gr = _signalGroup.Where(x => x.Name == tagParts[0]).FirstOrDefault();
                    if (gr == null)
                    {
                        gr = new ServerSignalGroup(this, tagParts[0]);
                        _signalGroup.Add(gr);
                    }
                    
                    gr.AddTag(name.Substring(name.IndexOf(".") + 1));
                }
            }
            else
            {
                _signals.Add(new ServerSignal(this, name));
            }
        }

        internal string FullName()
        {
            if (_parent != null)
            {
                if (_parent.FullName() == "")
                {
                    return _name;
                }
                return _parent.FullName() + "." + _name;
            }
            // The root returns an empty string, which tells the groups just below it to leave the
            // root's name out of their path.
            return "";
        }

        internal string GetServerName()
        {
            if (_parent != null)
            {
                return _parent.GetServerName();

            }
            // Only the root's ServerName is used; a value set on a child group is never reached by
            // this walk.
            return _serverName;
        }
    }
}
