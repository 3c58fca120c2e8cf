/*
 * Tracks and changes which API mastership domains (Rapid and Configuration) the controller grants
 * to this client, and handles the manual-mode RMMP handshake around them. Public Request, Release
 * and Ensure map a MastershipResource to one or both Domain objects. Each of them wraps the work
 * in a host mastership operation that is completed only when every step succeeds, and holds a lock
 * on the manager while it runs. Each Domain asks the controller adapter whether it is master
 * before acting. In the manual modes RMMP is requested before the domains are requested, and
 * released after they are released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.Hosting;
using DRAVEVIO.Robotics.Controllers.Properties;
using DRAVEVIO.Robotics.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class MastershipManager : ControllerBoundObject
	{
		#region Internal class Domain

		/// <summary>
		/// Wraps one MastershipResource and reads and changes its state through the owning
		/// manager's cached controller adapter. No state is kept locally, so every IsMaster read is
		/// a fresh controller query.
		/// </summary>
		private class Domain
		{
			#region Fields

			private MastershipManager _manager;
			private MastershipResource _resource;

			#endregion

			public Domain(MastershipManager manager, MastershipResource resource)
			{
				_manager = manager;
				_resource = resource;
			}

			#region Methods

			public void HostRequest() { }
			public void HostRelease() { }

			#endregion

			#region Properties

			public bool IsMaster
			{
				get
				{
					Adapters.Controller ctrl = _manager.GetControllerAdapter();
					return ctrl.CheckIsMaster(_resource);
				}
			}

			public bool IsTpuMaster
			{
				get
				{
					Adapters.Controller ctrl = _manager.GetControllerAdapter();
					return ctrl.CheckIsTpuMaster(_resource);
				}
			}

			#endregion

			#region Actions

			/// <summary>
			/// Asks the controller for the resource only when it is not already master, so calling
			/// twice issues one request.
			/// </summary>
			public void Request(ControllerOperatingMode mode)
			{
				if (!IsMaster)
				{
					Adapters.Controller ctrl = _manager.GetControllerAdapter();
					ctrl.RequestMastership(_resource);
				}
			}

			/// <summary>
			/// Releases only while master, so releasing a domain that is not held does nothing.
			/// </summary>
			public void Release()
			{
				if (IsMaster)
				{
					Adapters.Controller ctrl = _manager.GetControllerAdapter();
					ctrl.ReleaseMastership(_resource);
				}
			}

			/// <summary>
			/// Calls EnsureMastership rather than RequestMastership, again only when not already
			/// master; this is the path taken by the manager's Ensure.
			/// </summary>
			public void Ensure()
			{
				if (!IsMaster)
				{
					Adapters.Controller ctrl = _manager.GetControllerAdapter();
					ctrl.EnsureMastership(_resource);
				}
			}

			#endregion
		}

		#endregion

		#region Fields

		private Domain _rapid;
		private Domain _configuration;
		/// <summary>
		/// Poll interval, passed to Thread.Sleep and so in milliseconds; read once with the timeout
		/// in the static constructor and shared by every manager.
		/// </summary>
		private static readonly int _rmmpPollCycle;
		/// <summary>
		/// RMMP wait limit; GetRmmpRetryCount multiplies it by 1000 before dividing by the poll
		/// cycle, so it is taken as seconds.
		/// </summary>
		private static readonly int _rmmpTimeout;

		#endregion

		#region Constructors

		static MastershipManager()
		{
			_rmmpPollCycle = CapiConfig.Instance.RmmpPollCycle;
			_rmmpTimeout = CapiConfig.Instance.RmmpTimeout;
		}

		public MastershipManager(Controller controller)
			: base(controller)
		{
			// Configuration is created before Rapid, and GetDomain returns them in that order for
			// All, so configuration is handled first.
			_configuration = new Domain(this, MastershipResource.Configuration);
			_rapid = new Domain(this, MastershipResource.Rapid);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Checks if Api holds the argument mastership.
		/// Asks controller which domains have got Api and combines its response to 'Check'.
		/// </summary>
		/// <param name="resource">resource to check</param>
		public bool Check(MastershipResource resource)
		{
			// The lock serialises Check with Request, Release, Ensure and the host callbacks on
			// this manager.
			lock (this)
			{
				// Resources other than Configuration, Rapid and All make GetDomain throw
				// ArgumentException.
				Domain[] domains = GetDomain(resource);
				bool hasMastership = false;
				foreach (Domain domain in domains)
				{
					// ORs across domains: for All, holding either Rapid or Configuration gives
					// true.
					hasMastership = hasMastership || domain.IsMaster;
				}
				return hasMastership;
			}
		}

		/// <summary>
		/// Host callback after a request operation: the host flags become API resources, and only
		/// on success is each matching domain told through Domain.HostRequest.
		/// </summary>
		public void HostRequest(MastershipRequestOperation op, bool success)
		{
			List<MastershipResource> resources = GetApiResource(op.Resources);
			if (success)
			{
				lock (this)
				{
					foreach (MastershipResource apiResource in resources)
					{
						Domain[] domains = GetDomain(apiResource);
						foreach (Domain domain in domains)
						{
							domain.HostRequest();
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirror of HostRequest for release operations; nothing happens when success is false.
		/// </summary>
		public void HostRelease(MastershipReleaseOperation op, bool success)
		{
			List<MastershipResource> resources = GetApiResource(op.Resources);
			if (success)
			{
				lock (this)
				{
					foreach (MastershipResource apiResource in resources)
					{
						Domain[] domains = GetDomain(apiResource);
						foreach (Domain domain in domains)
						{
							domain.HostRelease();
						}
					}
				}
			}
		}

		public void Release(MastershipResource resource)
		{
			lock (this)
			{
				// Mode is checked first, so outside Auto and the two manual modes nothing is
				// released and InvalidOperationException is thrown.
				ControllerOperatingMode mode = GetControllerMode();
				DemandValidForRequest(mode);

				// If a domain release or the RMMP cancel throws, the operation is disposed without
				// Complete being called.
				using (MastershipReleaseOperation op = new MastershipReleaseOperation(GetHostResource(resource), this.Controller.Info.SystemId, HostingServices.GetHost()))
				{
					Domain[] domains = GetDomain(resource);
					foreach (Domain domain in domains)
					{
						// Domains are released before RMMP, the reverse of Request, which takes
						// RMMP before the domains.
						domain.Release();
					}

					// If the mode is one of the manual modes then RMMP is released.
					if (ModeRequiresRmmp(mode))
					{
						ReleaseRmmp();
					}

					op.Complete();
				}
			}
		}

		/// <summary>
		/// Release (cancel) the RMMP.
		/// </summary>
		public void ReleaseRMMP()
		{
			// The user ID must be set to ensure
			// that the release is done by the user who's requested the mastership.
			Adapters.Uas.ThreadId = this.Controller.Uas.CurrentUser.Id;

			ReleaseRmmp();
		}

		public void Request(MastershipResource resource)
		{
			lock (this)
			{
				// Authentication and mode are checked before the host operation exists, so a
				// failure there throws before any operation is created.
				Controller.DemandAuthenticatedUser();

				ControllerOperatingMode mode = GetControllerMode();
				DemandValidForRequest(mode);

				using (MastershipRequestOperation op = new MastershipRequestOperation(GetHostResource(resource), this.Controller.Info.SystemId, HostingServices.GetHost()))
				{
					// If the mode is one of the manual modes then RMMP is requested.
					if (ModeRequiresRmmp(mode))
					{
						// May block this thread, still holding the lock, for up to the retry count
						// times the poll cycle; a TimeoutException here skips the domain requests
						// and op.Complete.
						RequestRmmp();
					}

					Domain[] domains = GetDomain(resource);
					foreach (Domain domain in domains)
					{
						// Each domain requests only if it is not already master.
						domain.Request(mode);
					}

					op.Complete();
				}
			}
		}

		public void Ensure(MastershipResource resource)
		{
			lock (this)
			{
				// Unlike Request, Ensure makes no operating-mode check and does no RMMP handling;
				// only authentication is demanded before the domains ensure mastership.
				Controller.DemandAuthenticatedUser();

				using (MastershipRequestOperation op = new MastershipRequestOperation(GetHostResource(resource), this.Controller.Info.SystemId, HostingServices.GetHost()))
				{
					Domain[] domains = GetDomain(resource);
					foreach (Domain domain in domains)
					{
						domain.Ensure();
					}
					op.Complete();
				}
			}
		}

		public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler handler)
		{
			// The cached adapter is disposed when the using block ends, after the subscription
			// cookie has been obtained.
			using (Adapters.Controller adapter = this.Controller.AdapterCache.ControllerAdapter)
			{
				return adapter.Subscribe(eventID, sender, handler);
			}
		}

		public MastershipChangedEventArgs UnpackMastershipChangedEventArgs(MastershipResource resource, Controller internalCtrl)
		{
			// Fills a new args object from the controller adapter for the given resource; the
			// adapter is disposed after unpacking.
			MastershipChangedEventArgs arguments = new MastershipChangedEventArgs();
			using (Adapters.Controller adapter = this.Controller.AdapterCache.ControllerAdapter)
			{
				arguments.Unpack(resource, internalCtrl, adapter);
			}
			return arguments;
		}

		public void Unsubscribe(uint cookie)
		{
			using (Adapters.Controller adapter = this.Controller.AdapterCache.ControllerAdapter)
			{
				adapter.Unsubscribe(cookie);
			}
		}

		private void DemandValidForRequest(ControllerOperatingMode mode)
		{
			// Auto and both manual modes are accepted; any other mode throws
			// InvalidOperationException with a localized message.
			bool valid = mode == ControllerOperatingMode.ManualReducedSpeed ||
						 mode == ControllerOperatingMode.ManualFullSpeed ||
						 mode == ControllerOperatingMode.Auto;

			if (!valid)
				throw new InvalidOperationException(Resources.WrongModeForMastershipRequest);
		}

		private ControllerOperatingMode GetControllerMode()
		{
			return this.Controller.OperatingMode;
		}

		private Domain[] GetDomain(MastershipResource resource)
		{
			// Configuration and Rapid map to one domain each, and All maps to both with
			// configuration first; Motion, InfoStream or any other value throws ArgumentException
			// naming the resource.
			switch (resource)
			{
				case MastershipResource.Configuration:
					return new Domain[] { _configuration };
				case MastershipResource.Rapid:
					return new Domain[] { _rapid };
				case MastershipResource.All:
					return new Domain[] { _configuration, _rapid };
				default:
					string msg =
						String.Format(Resources.MastershipResourceNotSupported,
									  resource);
					throw new ArgumentException(msg, "resource");
			}
		}

		private MastershipResources GetHostResource(MastershipResource resource)
		{
			// Maps the API resource to the host flags used by the mastership operations; unlike
			// GetDomain it also accepts Motion and InfoStream.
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

		private List<MastershipResource> GetApiResource(MastershipResources resources)
		{
			// Each flag is tested on its own, so a combination expands in fixed order: Rapid |
			// Configuration gives [Rapid, Configuration]. No flags give an empty list, and the
			// host callbacks then do nothing.
			List<MastershipResource> list = new List<MastershipResource>();
			if ((resources & MastershipResources.Rapid) == MastershipResources.Rapid)
			{
				list.Add(MastershipResource.Rapid);
			}
			if ((resources & MastershipResources.Motion) == MastershipResources.Motion)
			{
				list.Add(MastershipResource.Motion);
			}
			if ((resources & MastershipResources.InfoStream) == MastershipResources.InfoStream)
			{
				list.Add(MastershipResource.InfoStream);
			}
			if ((resources & MastershipResources.Configuration) == MastershipResources.Configuration)
			{
				list.Add(MastershipResource.Configuration);
			}
			return list;
		}

		private Adapters.Controller GetControllerAdapter()
		{
			return this.Controller.AdapterCache.ControllerAdapter;
		}

		private int GetRmmpRetryCount()
		{
			// Number of polls allowed: for example a 10 second timeout and a 500 ms poll cycle
			// give 10 * 1000 / 500 = 20; integer division drops any remainder.
			return _rmmpTimeout * 1000 / _rmmpPollCycle;
		}

		private bool HasRmmp()
		{
			Adapters.Controller ctrl = GetControllerAdapter();
			return ctrl.CheckHasRmmp();
		}

		/// <summary>
		/// Only the two manual modes need RMMP; Auto does not.
		/// </summary>
		private static bool ModeRequiresRmmp(ControllerOperatingMode mode)
		{
			return mode == ControllerOperatingMode.ManualFullSpeed ||
				   mode == ControllerOperatingMode.ManualReducedSpeed;
		}

		private void ReleaseRmmp()
		{
			Adapters.Controller ctrl = GetControllerAdapter();
			ctrl.CancelRMMPRequest();
		}

		private void RequestRmmp()
		{
			// Runs before the HasRmmp check, so that check sees the state after any cancellation
			// made here.
			ValidateRmmpState();
			if (!HasRmmp())
			{
				int maxTimeOut = GetRmmpRetryCount();
				int timeOut = 1;

				Adapters.Controller ctrl = GetControllerAdapter();
				ctrl.InitRMMPRequest();
				// Polls until granted, sleeping one poll cycle between polls; the counter starts
				// at 1 and grows on each test it reaches. With a maximum of 3 and no grant, three
				// polls are made and the counter ends at 4.
				while (!ctrl.PollRMMPRequest() && timeOut++ < maxTimeOut)
				{
					System.Threading.Thread.Sleep(_rmmpPollCycle);
				}
				// Only the counter is tested here: once it has reached the maximum, the pending
				// request is cancelled and TimeoutException is thrown.
				if (timeOut >= maxTimeOut)
				{
					ctrl.CancelRMMPRequest();
					throw new TimeoutException(Resources.RMMPRequestTimedOut);
				}
			}
		}

		private void ValidateRmmpState()
		{
			if (HasRmmp())
			{
				// If there is a TPU master then the RMMP is cancelled to ensure that the
				// reduced system resources will find a new master.
				Domain[] rapidDomains = GetDomain(MastershipResource.Rapid);
				foreach (Domain d in rapidDomains)
				{
					if (d.IsTpuMaster)
					{
						ReleaseRmmp();
					}
				}
			}
		}

		/// <summary>
		/// Swallows any exception from cancelling RMMP, tracing it and returning false instead of
		/// throwing.
		/// </summary>
		private bool TryReleaseRmmp()
		{
			try
			{
				ReleaseRmmp();
				return true;
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[MastershipManager.TryReleaseRmmp]");
			}
			return false;
		}

		#endregion
	}
}
