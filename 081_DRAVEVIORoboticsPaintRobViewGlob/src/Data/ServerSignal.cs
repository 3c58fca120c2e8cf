/*
 * Leaf tag in a ServerSignalGroup tree that builds its dotted path and server name from its parent
 * group. Example: signal X under groups A.B on server S gives "A.B.X@S".
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Data
{
    public class ServerSignal
    {
        private string _name;
        private ServerSignalGroup _parent;

        public ServerSignal(ServerSignalGroup parent, string name)
        {
            _parent = parent;
            _name = name;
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

        internal string FullName()
        {
            // A signal directly under the root group, whose FullName is empty, gives "X@S" with no
            // leading dot.
            if (String.IsNullOrEmpty(_parent.FullName()))
                return _name + "@" + GetServerName();
            else
                return _parent.FullName() + "." + _name + "@" + GetServerName();
        }

        public string GetServerName()
        {
            return _parent.GetServerName();

        }
    }
    
}
