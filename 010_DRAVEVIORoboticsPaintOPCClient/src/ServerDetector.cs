/*
 * Finds OPC data access and alarm-and-event servers registered on one or more hosts by querying
 * each host's OPC server list over COM, and collects the results as ServerLocation entries in this
 * collection. Start queues one thread-pool work item per host, while DoSyncronSearch runs a single
 * host on the caller's thread. Each host run enumerates data servers and then alarm servers into
 * one local list. It then pairs a data server and an alarm server that share a class id (or, with
 * autoMerge, a lookalike name) into one combined entry, and adds the unpaired rest. COM failures
 * during enumeration are recorded as Fault entries, and the completion callback fires once the
 * last host finishes.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
    /// <summary>
    /// Only DataServer and AlarmServer are used by the search below; they select which half of a
    /// ServerLocation gets filled.
    /// </summary>
    public enum ServerCategories { DataServer, AlarmServer, Combined, Merged, None };

    /// <summary>
    /// Instances come only from Start or DoSyncronSearch because the constructor is private; the
    /// indexer, IndexOf and Contains see whatever the workers have added so far.
    /// </summary>
    public sealed class ServerDetector : CollectionBase
    {
        /// <summary>
        /// Number of host searches still outstanding; each finished AddServersFrom run decrements
        /// it with Interlocked.
        /// </summary>
        private int mLocationCount;

        public ServerLocation this[int index]
        {
            get
            {
                return (ServerLocation)this.InnerList[index];
            }
        }

        public int IndexOf(ServerLocation location)
        {
            return this.InnerList.IndexOf(location);
        }

        public bool Contains(ServerLocation location)
        {
            return this.InnerList.Contains(location);
        }

        public void Remove(ServerLocation location)
        {
            this.InnerList.Remove(location);
        }

        public delegate void SearchCompleteCallback(ServerDetector detector);
        public delegate void LocationFoundCallback(ServerLocation location);

        public static void Start(SearchCompleteCallback completionCallback)
        {
            // The null host becomes the one-element array {null}, which AddServersFrom maps to
            // localhost.
            ServerDetector.Start(completionCallback, (String)null);
        }

        public static void Start(SearchCompleteCallback completionCallback, String hostLocation)
        {
            ServerDetector.Start(completionCallback, hostLocation, null);
        }

        public static void Start(SearchCompleteCallback completionCallback, String[] hostLocations)
        {
            ServerDetector.Start(completionCallback, hostLocations, null);
        }

        public static void Start(SearchCompleteCallback completionCallback, LocationFoundCallback serverFoundCallback)
        {
            ServerDetector.Start(completionCallback, (String)null, serverFoundCallback);
        }

        public static void Start(SearchCompleteCallback completionCallback, String hostLocation, LocationFoundCallback serverFoundCallback)
        {
            String[] locations = { hostLocation };
            ServerDetector.Start(completionCallback, locations, serverFoundCallback);
        }

        public static void Start(SearchCompleteCallback completionCallback, String[] hostLocations, LocationFoundCallback serverFoundCallback)
        {
            // autoMerge defaults to true, so name-based pairing is on unless the four-argument
            // overload is used.
            ServerDetector.Start(completionCallback, hostLocations, serverFoundCallback, true);
        }

        /// <summary>
        /// Returns immediately; completionCallback is invoked later on a thread-pool thread by
        /// whichever host search finishes last, and serverFoundCallback may be called from several
        /// worker threads at once.
        /// </summary>
        public static void Start(SearchCompleteCallback completionCallback, String[] hostLocations, LocationFoundCallback serverFoundCallback, bool autoMerge)
        {
            // An empty host array would queue no work, so the completion callback would never run;
            // it is rejected here along with a missing callback.
            if (completionCallback == null || hostLocations.Length == 0)
            {
                throw new ArgumentNullException();
            }

            // The counter starts at the number of array elements, duplicates and nulls included,
            // and each element gets its own work item.
            ServerDetector detector = new ServerDetector(completionCallback, serverFoundCallback,
                hostLocations.Length, autoMerge);
            foreach (string location in hostLocations)
            {
                ThreadPool.QueueUserWorkItem(detector.AddServersFrom, location);
            }
        }

        public static ServerDetector DoSyncronSearch(string hostLocation)
        {
            return ServerDetector.DoSyncronSearch(hostLocation, null);
        }

        public static ServerDetector DoSyncronSearch(string hostLocation, LocationFoundCallback serverFoundCallback)
        {
            return ServerDetector.DoSyncronSearch(hostLocation, serverFoundCallback, true);
        }

        /// <summary>
        /// Runs on the calling thread and returns when the host is done; no completion callback is
        /// stored, so the result is only the returned detector.
        /// </summary>
        public static ServerDetector DoSyncronSearch(string hostLocation, LocationFoundCallback serverFoundCallback, bool autoMerge)
        {
            ServerDetector detector = new ServerDetector(null, serverFoundCallback, 1, autoMerge);
            detector.AddServersFrom(hostLocation);
            return detector;
        }

        /// <summary>
        /// A synchronized wrapper because several thread-pool workers can add faults for different
        /// hosts at the same time.
        /// </summary>
        private ArrayList mDetectionFaults = ArrayList.Synchronized(new ArrayList());
        public struct Fault
        {
            public readonly string Location;
            public readonly string Description;
            public Fault(string location, string description)
            {
                this.Location = location;
                this.Description = description;
            }
        }
        /// <summary>
        /// Returns a new array copied from the fault list, so faults added later do not appear in
        /// an earlier snapshot.
        /// </summary>
        public Fault[] Faults
        {
            get
            {
                return (Fault[])this.mDetectionFaults.ToArray(typeof(Fault));
            }
        }

        private SearchCompleteCallback mCompletion;
        private LocationFoundCallback mServerFound;
        private readonly bool mAutoMerge;

        private ServerDetector(SearchCompleteCallback completionCallback, LocationFoundCallback serverFoundCallback,
            int numberOfLocations, bool automerge)
        {
            this.mCompletion = completionCallback;
            this.mServerFound = serverFoundCallback;
            this.mAutoMerge = automerge;
            this.mLocationCount = numberOfLocations;
        }

        private void AddServersFrom(object argument)
        {
            string hostLocation = (string)argument;

            // Null, empty and "." all mean the local machine, so Start(cb) with no host searches
            // localhost.
            if (String.IsNullOrEmpty(hostLocation) || hostLocation == ".")
            {
                hostLocation = "localhost";
            }

            // Data access servers of both listed categories come from one call and alarm-and-event
            // servers from a second, all into the same list so MergeServers can pair across them.
            Guid[] dataguids = { typeof(OPCDA.CATID_OPCDAServer10).GUID, typeof(OPCDA.CATID_OPCDAServer20).GUID };
            List<ServerLocation> all_servers = new List<ServerLocation>();
            this.AddServersFrom(hostLocation, dataguids, ServerCategories.DataServer, all_servers);

            Guid[] aeguids = { typeof(OPC_AE.OPCEventServerCATID).GUID };
            this.AddServersFrom(hostLocation, aeguids, ServerCategories.AlarmServer, all_servers);

            this.MergeServers(all_servers);

            // Count and Faults span every host this detector has handled so far, so with several
            // hosts this fault is added only while the whole detector is still empty and
            // fault-free.
            if (this.Count == 0 && this.Faults.Length == 0)
            {
                this.mDetectionFaults.Add(new Fault(hostLocation, "No servers found"));
            }
            // Only the work item that takes the counter from 1 to 0 calls the completion callback;
            // with three hosts, the third to finish does it.
            if (Interlocked.Decrement(ref this.mLocationCount) == 0 && this.mCompletion != null)
            {
                this.mCompletion(this);
            }
            if (this.mLocationCount < 0)
            {
                throw new ApplicationException("Disasterous bug in ServerDetector Class");
            }
        }

        /// <summary>
        /// Builds a new entry from the data half of da and the alarm half of ae, reports it and
        /// adds it, then clears both class ids; MergeIfEqual returns early on an empty id, and
        /// AddRemainders skips entries whose ClassId is empty.
        /// </summary>
        private void MergeServers(ServerLocation da, ServerLocation ae)
        {
            ServerLocation combi = new ServerLocation();
            combi.DataLocation = da.DataLocation;
            combi.AlarmLocation = ae.AlarmLocation;
            if (this.mServerFound != null)
            {
                this.mServerFound(combi);
            }

            lock (this.InnerList.SyncRoot)
            {
                this.InnerList.Add(combi);
            }
            da.DataLocation.ClassId = ae.AlarmLocation.ClassId = Guid.Empty;
        }

        /// <summary>
        /// Adds each entry from the host's list whose ClassId is not empty, reporting it through
        /// the found callback before adding it.
        /// </summary>
        private void AddRemainders(List<ServerLocation> servers)
        {
            foreach (ServerLocation item in servers)
            {
                if (item.ClassId != Guid.Empty)
                {
                    if (this.mServerFound != null)
                    {
                        this.mServerFound(item);
                    }

                    lock (this.InnerList.SyncRoot)
                    {
                        this.InnerList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Lowercases the name and removes the generic words, dots and spaces; "Plant OPC Data
        /// Server" and "Plant OPC Alarm Server" both become "plant" and so compare equal.
        /// </summary>
        private string strip(string s)
        {
            s = s.ToLower();
            s = s.Replace("opc", "");
            s = s.Replace("data", "");
            s = s.Replace("alarm", "");
            s = s.Replace("event", "");
            s = s.Replace("server", "");
            s = s.Replace(".", "");
            s = s.Replace(" ", "");
            return (s);
        }

        /// <summary>
        /// Null on either side counts as no match, so a missing name never pairs two servers.
        /// </summary>
        private bool NamesLookalike(string s1, string s2)
        {
            if (s1 == null || s2 == null)
            {
                return false;
            }
            string sa = this.strip(s1);
            string sb = this.strip(s2);
            return (sa == sb);
        }

        /// <summary>
        /// A match on either the display name or the ProgID is enough.
        /// </summary>
        private bool NamesLookalike(ServerLocationData s1, ServerLocationData s2)
        {
            return (this.NamesLookalike(s1.ServerName, s2.ServerName) || this.NamesLookalike(s1.ServerProgId, s2.ServerProgId));
        }

        /// <summary>
        /// Pairs by exact class id first; name similarity is tried only when autoMerge is on and
        /// the ids differ.
        /// </summary>
        private void MergeIfEqual(ServerLocation da, ServerLocation ae)
        {
            if (da.DataLocation.ClassId == Guid.Empty || ae.AlarmLocation.ClassId == Guid.Empty)
            {
                return;
            }
            if (da.DataLocation.ClassId == ae.AlarmLocation.ClassId)
            {
                this.MergeServers(da, ae);
            }
            else if (this.mAutoMerge)
            {
                if (this.NamesLookalike(da.DataLocation, ae.AlarmLocation))
                {
                    this.MergeServers(da, ae);
                }
            }
        }

        /// <summary>
        /// Every entry is compared with every other, so each data/alarm pair is visited twice, once
        /// in each order; the outer loop walks a copy of the list.
        /// </summary>
        private void MergeServers(List<ServerLocation> server_list)
        {
            List<ServerLocation> list = new List<ServerLocation>(server_list);
            foreach (ServerLocation item in list)
            {
                foreach (ServerLocation ae in server_list)
                {
                    if (item.Category == ServerCategories.DataServer && ae.Category == ServerCategories.AlarmServer)
                    {
                        this.MergeIfEqual(item, ae);
                    }
                    else if (ae.Category == ServerCategories.DataServer && item.Category == ServerCategories.AlarmServer)
                    {
                        this.MergeIfEqual(ae, item);
                    }
                }
            }
            // Runs after all pairing, so the entries it adds are the ones whose class ids were not
            // cleared by a merge.
            this.AddRemainders(server_list);
        }

        /// <summary>
        /// Asks the OPC server list object on hostLocation for classes implementing any of guids
        /// and appends one ServerLocation per class to result, filling the data or the alarm half
        /// depending on category.
        /// </summary>
        private void AddServersFrom(string hostLocation, Guid[] guids, ServerCategories category, List<ServerLocation> result)
        {
            OpcEnumLib.IOPCServerList list;
            OpcEnumLib.IEnumGUID guidlist;
            try
            {
                // With a host name, the type built from the server list CLSID makes Activator
                // create the object on that machine through COM; any exception here is logged,
                // recorded as a Fault for the host, and ends this category's search.
                Type serverlistClass = Type.GetTypeFromCLSID(typeof(OpcEnumLib.OpcServerListClass).GUID, hostLocation);
                list = (OpcEnumLib.IOPCServerList)Activator.CreateInstance(serverlistClass);
                // Passing guids[0] by ref hands the whole array as the implemented-category list;
                // zero required categories adds no further filter.
                list.EnumClassesOfCategories((uint)guids.Length, ref guids[0], 0, ref guids[0], out guidlist);

            }
            catch (Exception e)
            {
                Log.Exception(e);
                this.mDetectionFaults.Add(new Fault(hostLocation, e.Message));
                return;
            }

            // The category array is reused as a 32-slot buffer for the returned class ids.
            guids = new Guid[32];
            uint count = (uint)guids.Length;

            // Fetching continues while the last batch was full, so 70 classes arrive as 32, 32 and
            // 6; exactly 32 needs one more call that returns 0 to stop.
            while (count == guids.Length)
            {
                try
                {
                    // On failure, the entries already appended to result stay there.
                    guidlist.Next(count, out guids[0], out count);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                    this.mDetectionFaults.Add(new Fault(hostLocation, e.Message));
                    break;
                }
                for (uint i = 0; i < count; i++)
                {
                    ServerLocation server = new ServerLocation();
                    bool alarm = category == ServerCategories.AlarmServer;
                    if (alarm)
                    {
                        server.AlarmLocation.ClassId = guids[i];
                        server.AlarmLocation.HostMachine = hostLocation;
                    }
                    else
                    {
                        server.DataLocation.ClassId = guids[i];
                        server.DataLocation.HostMachine = hostLocation;
                    }

                    // If the details lookup fails, the entry is still added, with only the class
                    // id and host set.
                    try
                    {
                        string progId, serverName;
                        list.GetClassDetails(ref guids[i], out progId, out serverName);

                        if (alarm)
                        {
                            server.AlarmLocation.ServerProgId = progId;
                            server.AlarmLocation.ServerName = serverName;
                        }
                        else
                        {
                            server.DataLocation.ServerProgId = progId;
                            server.DataLocation.ServerName = serverName;
                        }
                    }
                    catch (Exception e) { Log.Exception(e); }
                    result.Add(server);
                }
            }
        }
    }
}
