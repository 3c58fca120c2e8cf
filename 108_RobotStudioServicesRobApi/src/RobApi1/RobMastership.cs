/*
 * Requests, releases, queries and watches mastership of controller domains by sending Set and Get
 * commands through the shared connection. Request and release identify this client by the
 * connection's Uid. Query replies and subscription events are unpacked into properties. A holder
 * counts as this client only when the status is not None and the reported uid equals the
 * connection Uid. Subscriptions are registered one resource at a time. The heartbeat picks a
 * watchdog command or an older RWS route depending on the controller version.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    public sealed class RobMastership : IRobMastership
    {
        private readonly RobControllerConnectionRobApi1 _connection;

        internal RobMastership(RobControllerConnectionRobApi1 connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Requests mastership of the specified domain (similar to the RAPID RequestMastership instruction).
        /// </summary>
        public Task Request(RobMastershipResource resource)
        {
            // GetResourceString throws ArgumentException for an unmapped resource before any
            // command is sent.
            return _connection.SendCommand("Set", "", "RequestMaster2",
                string.Format("-Domain {0} -Uid {1}", GetResourceString(resource), _connection.Uid)
            );
        }

        /// <summary>
        /// Tries to release mastership if previously granted.
        /// </summary>
        public Task TryRelease(RobMastershipResource resource)
        {
            // This sends the same command and arguments as Release; only the sending call differs.
            return _connection.TrySendCommand("Set", "", "ReleaseMaster2",
                string.Format("-Domain {0} -Uid {1}", GetResourceString(resource), _connection.Uid)
            );
        }

        public Task Release(RobMastershipResource resource)
        {
            return _connection.SendCommand("Set", "", "ReleaseMaster2",
                string.Format("-Domain {0} -Uid {1}", GetResourceString(resource), _connection.Uid)
            );
        }

        public Task<RobMastershipInfo> GetInfo(RobMastershipResource resource)
        {
            // Only the domain is sent, and the reply text is turned into a RobMastershipInfo by
            // ParseMastershipInfo.
            return _connection.SendCommand("Get", "", "CurrentMaster2",
                string.Format("-Domain {0}", GetResourceString(resource)),
                s => { return ParseMastershipInfo(s); }
            );
        }

        private RobMastershipInfo ParseMastershipInfo(string s)
        {
            var info = RobLoginInfo.Create(s);
            var properties = Unpack.UnpackProperties(s);
            var status = ParseMastershipStatus(properties["status"]);
            // A missing uid defaults to 0. UInt32.Parse throws on a non-numeric value, unlike the
            // TryParse in the subscription handler.
            var uid = properties.ContainsKey("uid") ? UInt32.Parse(properties["uid"]) : 0;
            // For example, HeldRemote with uid 5 and connection Uid 5 gives true, while NoMaster
            // gives false whatever the uid.
            var isMaster = (status != RobMastershipStatus.None) && (uid == _connection.Uid);
            return new RobMastershipInfo(info, status, isMaster);
        }

        private static RobMastershipStatus ParseMastershipStatus(string status)
        {
            switch (status)
            {
                case "NoMaster":
                    return RobMastershipStatus.None;
                case "HeldRemote":
                    return RobMastershipStatus.HeldRemote;
                case "HeldLocal":
                    return RobMastershipStatus.HeldLocal;
                case "HeldInternal":
                    return RobMastershipStatus.HeldInternal;
            }
            // An unknown or null status is reported as an internal error and then treated as None,
            // so isMaster comes out false.
            RobHostServices.OnInternalError("Invalid mastership status '" + status + "'");
            return RobMastershipStatus.None;
        }

        public Task<uint[]> Subscribe(RobMastershipResource[] resources, Action<RobMastershipResource, RobMastershipStatus, uint, bool> callback)
        {
            // we need to subscribe separately for each resource in order to know which is for which
            return Task.WhenAll(from resource in resources select Subscribe(resource));

            Task<uint> Subscribe(RobMastershipResource resource)
            {
                string filter;
                switch (resource)
                {
                    case RobMastershipResource.RAPID:
                        filter = "-Domain RAPID";
                        break;
                    case RobMastershipResource.CFG:
                        filter = "-Domain CFG";
                        break;
                    case RobMastershipResource.Motion:
                        filter = "-Domain MOTION";
                        break;
                    default:
                        // InfoStream has no filter here, so it yields a faulted task rather than a
                        // synchronous throw.
                        return TaskUtils.Fail<uint>(new ArgumentException("resource"));
                }

                return _connection.Subscribe(
                    "", 0, 0,
                    "CurrentMasterUid", filter,
                    ROBCTRL_EVENT_FILTER.REF_EVENT_ON_CONTROLLER, RobContainData.Data,
                    data =>
                    {
                        // This handler runs for every event on that domain and rebuilds the master
                        // state from the event's properties.
                        var props = Unpack.UnpackProperties(data.Data);
                        // The keys here are capitalized, unlike the ones read in
                        // ParseMastershipInfo.
                        var uid = 0u;
                        if (props.ContainsKey("Uid"))
                        {
                            // A missing or unparsable Uid leaves uid at 0, which only matches a
                            // connection Uid of 0.
                            UInt32.TryParse(props["Uid"], out uid);
                        }
                        string status;
                        // A missing Status leaves null, which ParseMastershipStatus reports and
                        // maps to None.
                        props.TryGetValue("Status", out status);
                        var s = ParseMastershipStatus(status);

                        var isMaster = (s != RobMastershipStatus.None) && (uid == _connection.Uid);
                        callback(resource, s, uid, isMaster);
                    }
                );
            }        
        }

        /// <summary>
        /// This maps a resource to the domain name used in command arguments; unlike the
        /// subscription filter, it accepts InfoStream.
        /// </summary>
        private string GetResourceString(RobMastershipResource resource)
        {
            switch (resource)
            {
                case RobMastershipResource.RAPID:
                    return "RAPID";
                case RobMastershipResource.CFG:
                    return "CFG";
                case RobMastershipResource.Motion:
                    return "MOTION";
                case RobMastershipResource.InfoStream:
                    return "INFOSTREAM";
                default:
                    throw new ArgumentException("resource");
            }
        }

        public Task SendHeartBeat()
        {
            // When CheckVersion(7, 10, 0) passes, the heartbeat is a MasterWatchdog Set command;
            // otherwise it goes through the RWS mastership service.
            if (_connection.CheckVersion(7, 10, 0))
            {
                return _connection.SendCommand("Set", "", "MasterWatchdog", "");
            }
            else
            {
                // Fallback for old controllers
                return _connection.GetRWS().Mastership.SendHeartBeat();
            }

        }
    }
}
