/*
 * Requests, releases, ensures and checks controller mastership for the Configuration and Rapid
 * domains; each domain's state is read from the controller adapter rather than stored. Request,
 * Release and Ensure run under one lock and wrap their work in a hosting operation that is
 * completed only on success. In the two manual modes, Request first obtains RMMP by polling the
 * adapter until a timeout, and Release cancels it after the domains are released. Host
 * notifications translate hosting flags back to API resources, and disposal releases any domain
 * still held.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Hosting;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    // Manages the different master domains
    internal sealed class MastershipManager : ControllerBoundObject
    {
        /// <summary>
        /// One Domain per supported resource; GetDomain maps Rapid, Configuration and All onto
        /// these two, and every state check goes through the controller adapter, so the domains
        /// keep no master flag themselves.
        /// </summary>
        private Domain _rapid;
        private Domain _configuration;

        /// <summary>
        /// The poll cycle is the millisecond interval passed to Thread.Sleep, and the timeout is
        /// multiplied by 1000 in GetRmmpRetryCount. Being static readonly, these values are read
        /// once per process, so configuration changes made after the type is first used are not
        /// seen.
        /// </summary>
        private static readonly int _rmmpPollCycle;
        private static readonly int _rmmpTimeout;

        static MastershipManager()
        {
            // Cache all CapiConfig values to avoid unnecessary calls to CapiConfig.Instance
            _rmmpPollCycle = CapiConfig.Instance.RmmpPollCycle;
            _rmmpTimeout = CapiConfig.Instance.RmmpTimeout;
        }

        /// <summary>
        /// Serialises Check, Request, Release, Ensure and the host notifications; ReleaseRMMP and
        /// Dispose do not take it.
        /// </summary>
        private object _lock = new object();


        public MastershipManager(ControllerInternal controller)
          : base(controller)
        {
            _configuration = new Domain(this, MastershipResource.Configuration);
            _rapid = new Domain(this, MastershipResource.Rapid);
        }

        /// <summary>
        /// True only if every mapped domain reports master: for All, both Configuration and Rapid
        /// must be held. Motion or InfoStream throws ArgumentException from GetDomain.
        /// </summary>
        public bool Check(MastershipResource resource)
        {
            lock (_lock)
            {
                return GetDomain(resource).All(d => d.IsMaster);
            }
        }

        /// <summary>
        /// Translates the hosting flags into API resources and forwards each one to its domains
        /// only when the hosting operation succeeded; a failed operation is ignored. A Motion or
        /// InfoStream flag reaches GetDomain, which throws ArgumentException for it. HostRelease
        /// below follows the same steps.
        /// </summary>
        public void HostRequest(MastershipRequestOperation op, bool success)
        {
            var resources = GetApiResource(op.Resources);
            if (success)
            {
                lock (_lock)
                {
                    foreach (var resource in resources)
                    {
                        var domains = GetDomain(resource);
                        foreach (var domain in domains)
                        {
                            domain.HostRequest();
                        }
                    }
                }
            }
        }

        public void HostRelease(MastershipReleaseOperation op, bool success)
        {
            var resources = GetApiResource(op.Resources);
            if (success)
            {
                lock (_lock)
                {
                    foreach (var resource in resources)
                    {
                        var domains = GetDomain(resource);
                        foreach (var domain in domains)
                        {
                            domain.HostRelease();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order is: mode check, hosting operation started, domains released, then RMMP
        /// cancelled in the manual modes. Complete runs only if every step succeeds, so an
        /// exception leaves the operation disposed without it. Unlike Request, no authenticated
        /// user is demanded.
        /// </summary>
        public void Release(MastershipResource resource)
        {
            lock (_lock)
            {
                var controllerMode = GetControllerMode();
                DemandValidForRequest(controllerMode);
                using (var op = new MastershipReleaseOperation(GetHostResource(resource), ControllerInternal.Info.SystemId, HostingServices.GetHost()))
                {
                    var domains = GetDomain(resource);
                    foreach (var domain in domains)
                    {
                        domain.Release();
                    }

                    if (ModeRequiresRmmp(controllerMode))
                    {
                        ReleaseRmmp();
                    }
                    op.Complete();
                }
            }
        }

        /// <summary>
        /// Sets the adapter's thread user id from the current user before cancelling the RMMP
        /// request; this runs outside _lock and skips the mode check.
        /// </summary>
        public void ReleaseRMMP()
        {
            Adapters.UasAdapter.ThreadId = this.ControllerInternal.Uas.CurrentUser.Id;
            ReleaseRmmp();
        }

        /// <summary>
        /// RMMP is obtained before any domain is requested, so in the manual modes a timeout throws
        /// before any mastership is requested. Domains already held are skipped by Domain.Request.
        /// </summary>
        public void Request(MastershipResource resource)
        {
            lock (_lock)
            {
                ControllerInternal.DemandAuthenticatedUser();
                var controllerMode = GetControllerMode();
                DemandValidForRequest(controllerMode);
                using (var op = new MastershipRequestOperation(GetHostResource(resource), ControllerInternal.Info.SystemId, HostingServices.GetHost()))
                {
                    if (ModeRequiresRmmp(controllerMode))
                    {
                        RequestRmmp();
                    }
                    var domains = GetDomain(resource);
                    foreach (var domain in domains)
                    {
                        domain.Request(controllerMode);
                    }
                    op.Complete();
                }
            }
        }

        /// <summary>
        /// Unlike Request, Ensure checks no operating mode and never touches RMMP; it only asks the
        /// adapter to ensure mastership for domains not yet held.
        /// </summary>
        public void Ensure(MastershipResource resource)
        {
            lock (_lock)
            {
                ControllerInternal.DemandAuthenticatedUser();
                using (var op = new MastershipRequestOperation(GetHostResource(resource), ControllerInternal.Info.SystemId, HostingServices.GetHost()))
                {
                    var domains = GetDomain(resource);
                    foreach (var domain in domains)
                    {
                        domain.Ensure();
                    }
                    op.Complete();
                }
            }
        }

        /// <summary>
        /// Only manual reduced speed, manual full speed and auto pass; any other mode throws
        /// InvalidOperationException before a hosting operation is created.
        /// </summary>
        private void DemandValidForRequest(ControllerOperatingMode mode)
        {
            if (!(mode == ControllerOperatingMode.ManualReducedSpeed ||
                mode == ControllerOperatingMode.ManualFullSpeed ||
                mode == ControllerOperatingMode.Auto))
            {
                throw new InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.WrongModeForMastershipRequest);
            }
        }

        private ControllerOperatingMode GetControllerMode()
        {
            return ControllerInternal.OperatingMode;
        }

        // Translate the resource to the corresponding master domain(s)
        private Domain[] GetDomain(MastershipResource resource)
        {
            switch (resource)
            {
                case MastershipResource.Configuration:
                    return new Domain[] { _configuration };
                case MastershipResource.Rapid:
                    return new Domain[] { _rapid };
                case MastershipResource.All:
                    return new Domain[] { _configuration, _rapid };
                default:
                    throw new ArgumentException(String.Format(DRAVEVIO.Robotics.Controllers.Properties.Resources.MastershipResourceNotSupported, resource), "resource");
            }
        }

        // Transform API resource to Hosting resource
        private MastershipResources GetHostResource(MastershipResource resource)
        {
            // Covers all five API resources, unlike GetDomain, so a hosting operation can be
            // created for Motion or InfoStream even though GetDomain then rejects them.
            switch (resource)
            {
                case MastershipResource.Rapid:                    
                    return MastershipResources.Rapid;
                case MastershipResource.Motion:
                    return MastershipResources.Motion;
                case MastershipResource.InfoStream:
                    return MastershipResources.InfoStream;
                case MastershipResource.Configuration:
                    return MastershipResources.Configuration;
                case MastershipResource.All:
                    return MastershipResources.All;
                default:
                    throw new ArgumentException();
            }
        }

        // Transform Hosting resource to API resource
        private System.Collections.Generic.List<MastershipResource> GetApiResource(MastershipResources resources)
        {
            // Tests each flag on its own, so a combined value gives one entry per set flag in the
            // fixed order Rapid, Motion, InfoStream, Configuration. For example,
            // Rapid|Configuration gives [Rapid, Configuration], and no set flag gives an empty
            // list.
            System.Collections.Generic.List<MastershipResource> mastershipResources = new System.Collections.Generic.List<MastershipResource>();
            if ((resources & MastershipResources.Rapid) == MastershipResources.Rapid)
            {
                mastershipResources.Add(MastershipResource.Rapid);
            }
            if ((resources & MastershipResources.Motion) == MastershipResources.Motion)
            {
                mastershipResources.Add(MastershipResource.Motion);
            }
            if ((resources & MastershipResources.InfoStream) == MastershipResources.InfoStream)
            {
                mastershipResources.Add(MastershipResource.InfoStream);
            }
            if ((resources & MastershipResources.Configuration) == MastershipResources.Configuration)
            {
                mastershipResources.Add(MastershipResource.Configuration);
            }

            return mastershipResources;
        }

        private Adapters.ControllerAdapter GetControllerAdapter()
        {
            return ControllerInternal.ControllerAdapter;
        }

        /// <summary>
        /// Timeout in seconds times 1000, divided by the poll cycle in milliseconds and truncated:
        /// 30 s with a 500 ms cycle gives 60 polls, and 10 s with 3000 ms gives 3. A zero poll
        /// cycle throws DivideByZeroException.
        /// </summary>
        private int GetRmmpRetryCount()
        {
            return (_rmmpTimeout * 1000) / _rmmpPollCycle;
        }

        private bool HasRmmp()
        {
            return GetControllerAdapter().CheckHasRmmp();
        }

        /// <summary>
        /// RMMP is needed only in the two manual modes; auto skips it.
        /// </summary>
        private static bool ModeRequiresRmmp(ControllerOperatingMode mode)
        {
            return (mode == ControllerOperatingMode.ManualFullSpeed || mode == ControllerOperatingMode.ManualReducedSpeed);
        }

        private void ReleaseRmmp()
        {
            GetControllerAdapter().CancelRMMPRequest();
        }

        /// <summary>
        /// Skips the request when RMMP is still held after ValidateRmmpState. With retries 3 and
        /// every poll failing, requests goes from 1 to 2 and from 2 to 3 with a sleep each time.
        /// The third failed poll finds 3&lt;3 false, but the postfix still makes requests 4, so the
        /// loop ends and 4&gt;=3 cancels the request and throws TimeoutException.
        /// </summary>
        private void RequestRmmp()
        {
            ValidateRmmpState();
            if (!HasRmmp())
            {
                int retries = GetRmmpRetryCount();
                int requests = 1;
                var controllerAdapter = GetControllerAdapter();
                controllerAdapter.InitRMMPRequest();
                while (!controllerAdapter.PollRMMPRequest() && (requests++ < retries))
                {
                    Thread.Sleep(_rmmpPollCycle);
                }
                if (requests >= retries)
                {
                    controllerAdapter.CancelRMMPRequest();
                    throw new TimeoutException(DRAVEVIO.Robotics.Controllers.Properties.Resources.RMMPRequestTimedOut);
                }
            }
        }

        /// <summary>
        /// ReleaseRmmp runs only when RMMP is held and the local client holds Rapid mastership, so
        /// RequestRmmp then sees no RMMP and starts a fresh request.
        /// </summary>
        private void ValidateRmmpState()
        {
            // Release RMMP if we are Rapid master
            if (HasRmmp())
            {
                var domains = GetDomain(MastershipResource.Rapid);
                foreach (var domain in domains)
                {
                    if (domain.IsLocalClientMaster)
                    {
                        ReleaseRmmp();
                    }
                }
            }
        }

        // Release all mastership upon disposal
        public override void Dispose()
        {
            // Releases only the domains reported as master, without the lock, mode check or
            // hosting operation that Release uses, and leaves RMMP as it is; base disposal
            // follows.
            var domains = GetDomain(MastershipResource.All);
            foreach (var domain in domains)
            {
                if (domain.IsMaster)
                {
                    domain.Release();
                }
            }

            base.Dispose();
        }

        // Class that interacts with a specific master domain
        private class Domain
        {
            /// <summary>
            /// Holds only the manager and the resource; every query asks the controller adapter
            /// afresh.
            /// </summary>
            private MastershipManager _manager;
            private MastershipResource _resource;

            public Domain(MastershipManager manager, MastershipResource resource)
            {
                _manager = manager;
                _resource = resource;
            }

            public void HostRequest()
            {
            }

            public void HostRelease()
            {
            }

            public bool IsMaster
            {
                get
                {
                    return _manager.GetControllerAdapter().CheckIsMaster(_resource);
                }
            }

            public bool IsLocalClientMaster
            {
                get
                {
                    return _manager.GetControllerAdapter().CheckIsMasterHeldByLocalClient(_resource);
                }
            }

            // Request mastership in this domain
            public void Request(ControllerOperatingMode mode)
            {
                // Requests only when not already master, so repeated calls make no second adapter
                // request.
                if (!IsMaster)
                {
                    _manager.GetControllerAdapter().RequestMastership(_resource);
                }
            }

            // Release master in this domain
            public void Release()
            {
                // Releases only when currently master, so releasing a domain that is not held
                // makes no adapter call.
                if (IsMaster)
                {
                    _manager.GetControllerAdapter().ReleaseMastership(_resource);
                }
            }

            // Ensure mastership in this domain
            public void Ensure()
            {
                if (!IsMaster)
                {
                    _manager.GetControllerAdapter().EnsureMastership(_resource);
                }
            }
        }
    }
}
