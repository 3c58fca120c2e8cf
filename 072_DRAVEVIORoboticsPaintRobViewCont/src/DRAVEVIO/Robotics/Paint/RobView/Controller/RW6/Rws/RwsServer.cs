using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.RobApi2.IoSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws
{
    /// <summary>
    ///   Class implements an Data Server for the RobotWare 6 RWS (Robot Web Services) API.
    ///   The Data Server class contains a collections of tags (values) that can be read and written.
    ///   A tag is identified with a name (string).
    /// </summary>
    public class RwsServer : DataServerBase
    {
        #region DataMembers
        private bool disposed;
        private RobApi2Connection _robApi2Connection;
        private List<RwsServerGroup> _groups = new List<RwsServerGroup>();
        private List<RwsServerTag> _tags = new List<RwsServerTag>();
        #endregion

        // only create server, no browsing.
        public RwsServer(RobApi2Connection robApi2Connection, string hostId) :
            base("RW6/RWS", "RW6_" + hostId, hostId, hostId, hostId)
        {
            _robApi2Connection = robApi2Connection;
            _robApi2Connection.ConnectionChanged += _transport_ConnectionChanged;
        }

        // Event Handler
        private void _transport_ConnectionChanged(object sender, RobApi2.ConnectionChangedEventArgs e)
        {
            if (e.ConnectionState == RobApi2ConnectionState.StatlessConnected || e.ConnectionState == RobApi2ConnectionState.WebsocketOpen)
            {
                FireOnServerStateChanged(ServerState.Connected);
            }
            else
            {
                FireOnServerStateChanged(ServerState.Disconnected);
            }
        }

        public RobApi2Connection Connection
        {
            get
            {
                return _robApi2Connection;
            }
        }

        /// <summary>
        ///   Starts browsing for tags in the DataServer.
        ///   Execution is done asynchronously as some parts of the plug in framework requires.
        /// </summary>
        /// <param name="OnTagFound">
        ///   Delegate of type "TagFound" that will be
        ///   executed when browser finds a new tag.
        /// </param>
        /// <param name="OnTagSearchComplete">
        ///   Delegate of type "TagSearchComplete" that will be
        ///   executed when browser is complete.
        /// </param>
        public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
        {
            // The list is filled on a worker thread and passed to OnTagSearchComplete only when
            // the search is finished.
            var tags = new List<TagMetadata>();

            // do this on a new thread since all calls are async and can't be non awaited. 
            Task.Run(async delegate 
            {
                SearchResult result = SearchResult.Success;
                try
                {
                    //get all IOS signal names
                    IEnumerable<IoSignal> signals = await Connection.IoSystem.GetSignalsAsync();

                    //report back the found tags
                    foreach (IoSignal signal in signals)
                    {
                        // Names are reported as "rw.io.<signal>"; Rw6DataServer.CreateTag sends this
                        // prefix back here, ignoring case. The Double type only affects browsing; the
                        // tag created later reports its type from the signal.
                        TagMetadata metadata = new TagMetadata("rw.io." + signal.Name, TagType.Double);

                        tags.Add(metadata);

                        if (OnTagFound != null)
                            OnTagFound(this, metadata);
                    }
                }
                catch (Exception e)
                {
                    // e.g. the controller cannot be reached: the search still completes, with the
                    // tags found so far.
                    Logger.Internal.LogException(e);
                    result = SearchResult.Failure;
                }

                //tell framework that we are done
                if (OnTagSearchComplete != null)
                {
                    OnTagSearchComplete(this, tags, result);
                }
            });
        }

        /// <summary>
        /// Same rules as Rw6DataServer.AddServerGroup: a duplicate name raises an alarm but is
        /// still added.
        /// </summary>
        public override IDataServerGroup AddServerGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("GroupName");
            }

            lock (_groups)
            {
                foreach (RwsServerGroup group in _groups)
                {
                    if (string.Compare(group.Name, groupName, true) == 0)
                    {
                        FireOnAlarmMessage(DateTime.Now, Name, Severity.Error, "Duplicated group name : " + groupName);
                        break;
                    }
                }

                var opcGroup = new RwsServerGroup(this, groupName);
                _groups.Add(opcGroup);

                return opcGroup;
            }
        }

        /// <summary>
        ///   Removes specified group.
        ///   Group MUST be leaf group.
        /// </summary>
        /// <param name="group">Group to remove.</param>
        public override void RemoveServerGroup(IDataServerGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            // The cast throws InvalidCastException for a group of a different server type.
            RwsServerGroup opcGroup = (RwsServerGroup)group;

            lock (_groups)
            {
                if (_groups.Contains(opcGroup))
                {
                    opcGroup.Dispose();
                    _groups.Remove(opcGroup);
                }
            }
        }

        public override int GetNumberOfGroups(bool onlyActive)
        {
            lock (_groups)
            {
                if (onlyActive)
                {
                    int numActives = 0;
                    foreach (var group in _groups)
                    {
                        if (group.Active)
                            numActives++;
                    }
                    return numActives;
                }
                else
                {
                    return _groups.Count;
                }
            }
        }

        public override int GetNumberOfTags(bool onlyActive)
        {
            lock (_tags)
            {
                return _tags.Count;
            }
        }

        /// <summary>
        /// Always reported as Success, whatever the connection state.
        /// </summary>
        public override ServerState DataAccessStatus
        {
            get { return ServerState.Connected; }
        }

        public override ServerState AlarmStatus
        {
            get { return DataAccessStatus; }
        }


        private void AddTagName(string tagPath, List<TagMetadata> tags, TagFound OnTagFound)
        {
            AddTagName(tagPath, tags, TagType.String, OnTagFound);
        }

        private void AddTagName(string tagPath, List<TagMetadata> tags, TagType type, TagFound OnTagFound)
        {
            tags.Add(new TagMetadata(tagPath, type));

            if (OnTagFound != null)
                OnTagFound(this, new TagMetadata(tagPath, type));
        }

        /// <summary>
        /// Disposes the groups and the connection only once; the connection is set to null, so
        /// Connection returns null afterwards.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                lock (_groups)
                {
                    foreach (RwsServerGroup group in _groups)
                    {
                        group.Dispose();
                    }
                }

                if (_robApi2Connection != null)
                {
                    _robApi2Connection.ConnectionChanged -= _transport_ConnectionChanged;
                    _robApi2Connection.Dispose();
                    _robApi2Connection = null;
                }
            }

            disposed = true;
        }

        internal void RemoveTag(RwsServerTag tag)
        {
            lock (_tags)
            {
                _tags.Remove(tag);
            }
        }

        /// <summary>
        /// Accepts three-part names with "IO" second, ignoring case, such as "RW.IO.DI1", and RAPID
        /// persistents as "RW.PER.task.symbol[.index]". Any other name throws. Created tags are not
        /// added to _tags here.
        /// </summary>
        internal RwsServerTag CreateTag(string name)
        {
            // We treat all tags as STRING here as actual conversion to int/float/bool is done internally in RobApi2!

            string[] path = name.Split('.');

            if (path.Length < 3)
                throw new Exception("Not a valid signal Name");

            // Find tag type
            switch (path[1].ToUpper())
            {
                case "IO":
                    if (path.Length != 3)
                        throw new Exception("Not a valid signal Name");
                    return new RwsIoSignalTag(this, name);

                case "PER":
                    return new RwsRapidTag(this, name);

                default:
                    throw new Exception("Not a valid signal Name");
            }
        }
    }
}
