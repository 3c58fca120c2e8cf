using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using RobICI.NET;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
	/// <summary>
	/// One named group of tags on a shared connection; activating it notifies the owning server.
	/// </summary>
	public class RobIciServerGroup : DataServerGroupBase
	{
        private string groupName;
        private RobIciServer robIciServer;
        private RobIciConnection _robIciConnection;
        private bool _active;
        public RobIciServerGroup(string groupName, RobIciServer robIciServer, RobIciConnection robIciConnection)
        {
            this.groupName = groupName;
            this.robIciServer = robIciServer;
            this._robIciConnection = robIciConnection;
        }

        public override bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                _active = value;
                // The server checks all its groups, so setting false here does not change the
                // update rate.
                robIciServer.SetActive();
            }
        }

        public override string Name
        {
            get
            {
                return groupName;
            }
        }

        public override IDataServerTag[] TagList
        {
            get
            {
                return _tags.ToArray();
            }
        }

        public override uint UpdateRate
        {
            get
            {
                // Always reports 100; values written to the setter are dropped.
                return 100;
            }

            set
            {
            }
        }

        List<IDataServerTag> _tags = new List<IDataServerTag>();
        public override IDataServerTag AddTag(string TagName)
        {
            RobIciServerTag robIciServerTag = null;
            var signals = robIciServer.GetSignals();
            // Tag names must match a signal path exactly; an unknown name gives null and adds
            // nothing.
            if (signals != null)
            {
                var signal = signals.FirstOrDefault(x => x.Path == TagName);
                if (signal == null)
                    return null;
                robIciServerTag = new RobIciServerTag(signal, this, _robIciConnection);
                // Adding the same name twice creates two tag objects over the same signal.
                _tags.Add(robIciServerTag);
            }
            return robIciServerTag;
        }

        public override bool RemoveAllTags()
        {
            // Reports success without removing anything from the tag list.
            return true;
        }

        public override bool RemoveTag(IDataServerTag Tag)
        {
            return true;
        }
    }
}
