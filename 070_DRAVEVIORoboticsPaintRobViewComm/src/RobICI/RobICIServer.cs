/*
 * Connects the host's data-server interface to one controller reached over TCP at the address
 * given as node. The server owns the connection, sets its state from ConnectionChanged, and
 * creates groups that share that connection and call back through SetActive and GetSignals.
 * Signals are read once and cached, and both browsing and tag creation use that cached list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using RobICI.NET;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
	[ServerInfo("RobIci", "Northwind Automation")]
	public class RobIciServer : DataServerBase
	{
		/// <summary>
		/// Runs once before the type is first used, so the library logs through RobIciLogger before
		/// any connection exists.
		/// </summary>
		static RobIciServer()
		{
			global::RobICI.NET.Log.RegisterLogger(new RobIciLogger());
		}


        private RobIciConnection _robIciConnection;
        private List<IDataServerGroup> _group = new List<IDataServerGroup>();
		private List<RobIciServerTag> _tags = new List<RobIciServerTag>();
		private ServerState _dataAccessStatus = ServerState.Disconnected;
		
		public RobIciServer(string protocol, string name, string node, string dataProgId, string alarmProgId)
		: base(protocol, name, node, dataProgId, alarmProgId)
        {
            // IPAddress.Parse throws FormatException when node is not a literal IPv4 or IPv6
            // address, so host names fail here.
            _robIciConnection = new RobIciConnection(System.Net.IPAddress.Parse(node), ConnectionType.TCP);
            _robIciConnection.ConnectionChanged += _robIciConnection_ConnectionChanged;
        }

        internal void SetActive()
        {
            // One active group is enough to set the signal update rate to 0; with no active group
            // nothing is changed.
            if (_group.Any(x => x.Active))
            {
                _robIciConnection.Signals.SetUpdateRate(0);
            }
        }

        private void _robIciConnection_ConnectionChanged(object sender, RobIciConnectionEventArgs e)
        {
            if(e.Connected)
            {
                _dataAccessStatus = ServerState.Connected;
            }
            else
            {
                _dataAccessStatus = ServerState.Disconnected;
            }
        }

        private List<Signal> signals;
        /// <summary>
        /// The first call fetches the list from the connection; later calls return that same list
        /// without asking again.
        /// </summary>
        internal IEnumerable<Signal> GetSignals()
        {
            if (signals == null)
                signals = _robIciConnection.Signals.GetSignals().ToList();
            return signals;
        }

        public override ServerState DataAccessStatus
        {
            get { return _dataAccessStatus; }
        }

        public override ServerState AlarmStatus
        {
            get { return _dataAccessStatus; }
        }

        public override IDataServerGroup AddServerGroup(string groupName)
        {
            RobIciServerGroup robIciServerGroup = new RobIciServerGroup(groupName, this, _robIciConnection);
            _group.Add(robIciServerGroup);
            return robIciServerGroup;
        }

        public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
		{
			// Runs on the thread pool and returns at once; each signal goes to OnTagFound as it is
			// read, then the full list to OnTagSearchComplete. If anything throws, the exception
			// is logged and completion reports Failure with a null list.
			Task.Run(() =>
			{
				try
				{
					List<TagMetadata> result = new List<TagMetadata>();
					foreach (var item in GetSignals())
					{
						TagMetadata tagMetadata = new TagMetadata(item.Path, TagType.Unknown);
						result.Add(tagMetadata);
						OnTagFound(this, tagMetadata);
					}

					OnTagSearchComplete(this, result, SearchResult.Success);

				}
				catch (Exception e)
				{
					PluginAPI.Logger.Internal.LogException(e);
					OnTagSearchComplete(this, null, SearchResult.Failure);
				}
			});
		}

        public override int GetNumberOfGroups(bool onlyActive)
        {
            return _group.Count;
        }

        public override int GetNumberOfTags(bool onlyActive)
        {
            return _group.Sum(x => x.TagList.Length);
        }

        public override void RemoveServerGroup(IDataServerGroup group)
        {
            _group.Remove(group);
        }

        public override void Dispose(bool disposing)
        {
            if (disposing && _robIciConnection != null)
            {
                // The handler is detached before disposing, and the field is nulled so a second
                // call does nothing.
                _robIciConnection.ConnectionChanged -= _robIciConnection_ConnectionChanged;
                _robIciConnection.Dispose();
                _robIciConnection = null;
            }
        }
    }
}
