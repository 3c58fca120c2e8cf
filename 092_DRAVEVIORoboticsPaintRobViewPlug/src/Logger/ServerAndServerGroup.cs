/*
 * Keeps one server group named "SignalLogger" for each data server, creating it on the first
 * request for a server name and reusing it afterward. GetGroup finds the server in the plant
 * structure, adds and activates the group, and caches the pair. Remove detaches a group from its
 * server and drops it from the cache, while Clear only empties the cache. Enumeration yields the
 * cached server-group pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger
{
    public class ServerAndServerGroup : IEnumerable<KeyValuePair<IDataServer, IDataServerGroup>>
    {

        public IEnumerator<KeyValuePair<IDataServer, IDataServerGroup>> GetEnumerator()
        {
            return _serverAndGroups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _serverAndGroups.GetEnumerator();
        }

        private string _groupName = "SignalLogger";
        private Dictionary<IDataServer, IDataServerGroup> _serverAndGroups =
                   new Dictionary<IDataServer, IDataServerGroup>();

        internal IDataServerGroup GetGroup(string serverName)
        {
            // Matching is by server Name, not by dictionary key, so finding a cached group takes a
            // linear scan.
            var res = _serverAndGroups.Where(x => x.Key.Name == serverName);
            if (res.Count() > 0)
                return res.ElementAt(0).Value;

            //Get server element
            IDataServer server = API.PlantStructure.GetAllElements<IDataServer>().Where(
                x => x.Name == serverName
                ).FirstOrDefault();

            // A name that is not in the plant structure throws rather than returning null.
            if (server == null)
            {
                throw new NotSupportedException(
                    string.Format("Server named {0} does not exist.\nCheck the PlantStructure and the server tags.",
                    serverName
                    ));
            }

            IDataServerGroup group = server.AddServerGroup(_groupName);
            // The group is activated as soon as it is created, before it is cached.
            group.Active = true;

            _serverAndGroups.Add(server, group);
            return group;
        }

        /// <summary>
        /// The server's group is detached and dropped from the cache; an unknown name does nothing.
        /// </summary>
        internal void Remove(string serverName)
        {
            var res = _serverAndGroups.Where(x => x.Key.Name == serverName);
            if (res.Count() > 0)
            {
                var pair = res.FirstOrDefault();
                pair.Key.RemoveServerGroup(pair.Value);
                _serverAndGroups.Remove(pair.Key);
            }
        }

        internal void Clear()
        {
            // Entries are dropped without calling RemoveServerGroup, so the groups stay attached
            // to their servers.
            this._serverAndGroups.Clear();
        }
    }
}
