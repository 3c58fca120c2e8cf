using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;
using DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.Data
{
    /// <summary>
    /// Data server for one controller that combines two sources: IRC5 data through the RABServer
    /// and IO signals through the RwsServer. Both use the controller IP address as host.
    /// </summary>
    public class Rw6DataServer : DataServerBase
    {
        /// <summary>
        /// Guarded by lock in AddServerGroup, RemoveServerGroup and GetNumberOfGroups.
        /// </summary>
        private List<Rw6ServerGroup> _groups = new List<Rw6ServerGroup>();
        /// <summary>
        /// Collects the browse results of both child servers; SearchComplete locks it because the
        /// two servers can report on different threads.
        /// </summary>
        private List<TagMetadata> _tags = new List<TagMetadata>();

        private RwsServer _rwsServer;
        private RABServer _rabServer;
        private TagSearchComplete _OnTagSearchComplete;
        private int _searchesCompleted;

        public Rw6DataServer(RW6Controller controller)
            : base("RW6/RWS", "RW6_" + controller.IPAddress, controller.IPAddress, controller.IPAddress, controller.IPAddress)
        {
            // Both child servers get the same parent machine, so their alarms and change log
            // entries point to this controller's machine.
            ParentMachine = controller.ParentMachine;

            //the RabServer is used to access IRC5 related data
            _rabServer = new RABServer(controller);
            _rabServer.ParentMachine = controller.ParentMachine;

            //the RwsServer is used to access RW6 (RobotWare 6) RWS (Robot Web Services)
            _rwsServer = new RwsServer(controller.RobApi2Connection, controller.IPAddress);
            _rwsServer.ParentMachine = controller.ParentMachine;
        }


        /// <summary>
        /// Data access and alarm state come only from the RABServer; the RwsServer state is not
        /// part of either status.
        /// </summary>
        public override ServerState DataAccessStatus
        {
            get { return _rabServer.DataAccessStatus; }
        }

        public override ServerState AlarmStatus
        {
            get { return _rabServer.AlarmStatus; }
        }

        /// <summary>
        /// Starts a browse in both child servers; OnTagSearchComplete is called once, after both
        /// have reported through SearchComplete.
        /// </summary>
        public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
        {
            _tags.Clear(); //clear tags from last search
            _searchesCompleted = 0;

            // Stored before both browses start, so a server that completes at once finds the
            // callback.
            _OnTagSearchComplete = OnTagSearchComplete;

            //start tag search in rabServer and rwsServer
            _rabServer.BrowseTags(OnTagFound, SearchComplete);
            _rwsServer.BrowseTags(OnTagFound, SearchComplete);
        }

        /// <summary>
        /// Called once by each child server. The first call only stores its tags; the second adds
        /// its own and reports the combined list. With 5 RAB tags and 3 RWS tags, the caller gets
        /// 8. The calls are counted, so an empty first result still leads to a completion.
        /// </summary>
        private void SearchComplete(IDataServer server, IEnumerable<TagMetadata> tags, SearchResult result)
        {
            lock (_tags)
            {
                if (++_searchesCompleted > 1) //if some server already returned, just add the remaining tags
                {
                    _tags.AddRange(tags);

                    if (_OnTagSearchComplete != null)
                    {
                        //return all tags from the two servers
                        _OnTagSearchComplete(this, _tags, result);
                    }

                    // Cleared so a later SearchComplete call does not report the list again.
                    _OnTagSearchComplete = null; //so we do not return the tags twice
                }

                // Also runs after the combined list was reported, so the second server's tags are
                // added twice to _tags. The list already passed to the caller is the same
                // instance.
                _tags.AddRange(tags);
            }
        }


        /// <summary>
        /// An empty or null name throws. A duplicate name, compared without case, only raises an
        /// alarm, and the group is still created and added.
        /// </summary>
        public override IDataServerGroup AddServerGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("GroupName");
            }

            lock (_groups)
            {
                foreach (Rw6ServerGroup group in _groups)
                {
                    if (group.Name.Equals(groupName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        FireOnAlarmMessage(DateTime.Now, Name, Severity.Error, "Duplicated group name : " + groupName);
                        break;
                    }
                }

                var adsGroup = new Rw6ServerGroup(this, groupName);
                _groups.Add(adsGroup);

                return adsGroup;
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

            lock (_groups)
            {
                var adsGroup = group as Rw6ServerGroup;

                if (_groups.Contains(adsGroup))
                {
                    adsGroup.Dispose();
                    _groups.Remove(adsGroup);
                }
            }
        }

        /// <summary>
        /// Always returns -1; this server does not count tags.
        /// </summary>
        public override int GetNumberOfTags(bool onlyActive)
        {
            return -1;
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

        /// <summary>
        /// Disposes only the two child servers; the groups in _groups are not disposed here.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (_rabServer != null)
                _rabServer.Dispose(disposing);

            if (_rwsServer != null)
                _rwsServer.Dispose(disposing);
        }

        /// <summary>
        /// Sends the tag to the child server named by the first dot-separated part of the name,
        /// ignoring case. "RW" goes to the RwsServer; every other prefix goes to the RABServer. For
        /// example, "rw.io.DI1" becomes an RWS IO tag and "IO.DI1" becomes a RAB tag.
        /// </summary>
        internal ServerTagBase CreateTag(string name)
        {
            //This is used when starting program to create tags to monitor
            DateTime start = DateTime.Now;

            ServerTagBase tag = null;

            //depending on the tag name we know which server to create tag in
            string[] path = name.Split('.');
            // Split always returns at least one element, so this check is always true; an empty
            // name reaches the default case.
            if (path.Length > 0)
            {
                switch (path[0].ToUpper())
                {
                    case "IO":
                    case "RAPID":
                    case "SYSTEM":
                        tag = _rabServer.FindOrCreateTag(name);
                        break;

                    case "RW":
                        // RwsServer.CreateTag throws unless the name has exactly three parts with
                        // "IO" second; the exception reaches the caller.
                        tag = _rwsServer.CreateTag(name);
                        break;

                    default:
                        tag = _rabServer.FindOrCreateTag(name);
                        break;
                }
            }

            Logger.Internal.LogDebugMessage(Name, DateTime.Now.Subtract(start).TotalMilliseconds + " msec to create tag: " + name);
            return tag;
        }
    }
}
