/*
 * Coordinates mastership over the controller's Configuration and Rapid domains. Each domain is
 * wrapped by a nested Domain that queries and changes mastership through the controller adapter.
 * Request, Release and Ensure take the instance lock and run inside a hosting operation that is
 * completed only when every step succeeds, acting on the domains GetDomain selects. In manual
 * modes a request first obtains RMMP by polling the controller until it grants it or a configured
 * timeout expires, and a release gives RMMP back after the domains are released. HostRequest and
 * HostRelease turn hosting resource flags back into API resources and forward them to the matching
 * domains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using DRAVEVIO.Robotics.Controllers;

using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;
using CapiHosting = DRAVEVIO.Robotics.Controllers.Hosting;
using Properties = DRAVEVIO.Robotics.Controllers.Properties;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class MastershipManager : ControllerBoundObject
	{
		/// <summary>
		/// Poll interval used as the Thread.Sleep delay, in milliseconds, between RMMP polls.
		/// </summary>
		static readonly Int32 _rmmpPollCycle;
		/// <summary>
		/// RMMP timeout, multiplied by 1000 in GetRmmpRetryCount before it is divided by the poll
		/// cycle.
		/// </summary>
		static readonly Int32 _rmmpTimeout;

		/// <summary>
		/// Both values are read from CapiConfig once per process, so later configuration changes do
		/// not reach any manager.
		/// </summary>
		static MastershipManager()
		{
			_rmmpPollCycle = CapiConfig.Instance.RmmpPollCycle;
			_rmmpTimeout = CapiConfig.Instance.RmmpTimeout;
		}

		/// <summary>
		/// Serializes Check, Request, Release, Ensure and successful host notifications, so domain
		/// mastership and RMMP are not changed concurrently through this instance.
		/// </summary>
		private readonly object _lock = new object();
		private Domain _rapid;
		private Domain _configuration;

		public MastershipManager(ControllerInternal controller)
			: base (controller)
		{
			_configuration = new Domain(this, MastershipResource.Configuration);
			_rapid = new Domain(this, MastershipResource.Rapid);
		}

		/// <summary>
		/// Returns true when at least one selected domain reports mastership; for All that means
		/// Configuration or Rapid. IsMaster queries the controller on every read, and once one
		/// domain is true the || skips querying the rest.
		/// </summary>
		public Boolean Check(MastershipResource resource)
		{
			lock(_lock)
			{
				Domain[] domains = GetDomain(resource);

				Boolean isMaster = false;

				foreach(Domain domain in domains)
				{
					isMaster = isMaster || domain.IsMaster;
				}

				return isMaster;
			}
		}

		/// <summary>
		/// A failed host operation is ignored. Flags become API resources outside the lock, then
		/// each resolved domain is notified under it; GetDomain throws ArgumentException if a
		/// Motion or InfoStream flag is present.
		/// </summary>
		public void HostRequest(DRAVEVIO.Robotics.Controllers.Hosting.MastershipRequestOperation op, Boolean success)
		{
			List<MastershipResource> resources = GetApiResource(op.Resources);

			if(success)
			{
				lock(_lock)
				{
					foreach(MastershipResource resource in resources)
					{
						Domain[] domains = GetDomain(resource);

						foreach(Domain domain in domains)
						{
							domain.HostRequest();
						}
					}
				}
			}
			else { }
		}

		/// <summary>
		/// Mirrors HostRequest for releases: nothing happens when the host operation failed,
		/// otherwise each domain for the set flags gets HostRelease under the lock.
		/// </summary>
		public void HostRelease(CapiHosting.MastershipReleaseOperation op, Boolean success)
		{
			List<MastershipResource> resources = GetApiResource(op.Resources);

			if(success)
			{
				lock(_lock)
				{
					foreach(MastershipResource resource in resources)
					{
						Domain[] domains = GetDomain(resource);

						foreach(Domain domain in domains)
						{
							domain.HostRelease();
						}
					}
				}
			}
			else { }
		}

		/// <summary>
		/// Only manual reduced speed, manual full speed and auto are accepted. Domains are released
		/// before RMMP, the reverse of Request, and op.Complete runs only if every step succeeded;
		/// an exception leaves the operation disposed without completion.
		/// </summary>
		public void Release(MastershipResource resource)
		{
			lock(_lock)
			{
				ControllerOperatingMode mode = GetControllerMode();

				DemandValidForRequest(mode);

				using(DRAVEVIO.Robotics.Controllers.Hosting.MastershipReleaseOperation op = new DRAVEVIO.Robotics.Controllers.Hosting.MastershipReleaseOperation(GetHostResource(resource), Controller.Info.SystemId, DRAVEVIO.Robotics.Controllers.Hosting.HostingServices.GetHost()))
				{
					Domain[] domains = GetDomain(resource);

					foreach(Domain domain in domains)
					{
						domain.Release();
					}

					if(ModeRequiresRmmp(mode))
					{
						ReleaseRmmp();
					}
					else { }

					op.Complete();
				}
			}
		}

		/// <summary>
		/// Unlike the private ReleaseRmmp, this entry point first records the current user's id on
		/// the Uas adapter, and it runs without taking the instance lock.
		/// </summary>
		public void ReleaseRMMP()
		{
			Adapters.Uas.ThreadId = Controller.Uas.CurrentUser.Id;
			ReleaseRmmp();
		}

		/// <summary>
		/// Authentication and mode are checked before any controller write. In manual modes RMMP is
		/// obtained first, so an RMMP timeout throws before any domain is requested; domains
		/// already mastered are skipped by Domain.Request.
		/// </summary>
		public void Request(MastershipResource resource)
		{
			lock(_lock)
			{
				Controller.DemandAuthenticatedUser();
				ControllerOperatingMode mode = GetControllerMode();

				DemandValidForRequest(mode);

				using(DRAVEVIO.Robotics.Controllers.Hosting.MastershipRequestOperation op = new DRAVEVIO.Robotics.Controllers.Hosting.MastershipRequestOperation(GetHostResource(resource), Controller.Info.SystemId, DRAVEVIO.Robotics.Controllers.Hosting.HostingServices.GetHost()))
				{
					if(ModeRequiresRmmp(mode))
					{
						RequestRmmp();
					}
					else { }

					Domain[] domains = GetDomain(resource);

					foreach(Domain domain in domains)
					{
						domain.Request(mode);
					}

					op.Complete();
				}
			}
		}

		/// <summary>
		/// Skips the operating mode check and RMMP entirely and asks the controller to ensure
		/// mastership only for domains not already mastered, completing the host operation on
		/// success.
		/// </summary>
		public void Ensure(MastershipResource resource)
		{
			lock(_lock)
			{
				Controller.DemandAuthenticatedUser();

				using(DRAVEVIO.Robotics.Controllers.Hosting.MastershipRequestOperation op = new DRAVEVIO.Robotics.Controllers.Hosting.MastershipRequestOperation(GetHostResource(resource), Controller.Info.SystemId, DRAVEVIO.Robotics.Controllers.Hosting.HostingServices.GetHost()))
				{
					Domain[] domains = GetDomain(resource);

					foreach(Domain domain in domains)
					{
						domain.Ensure();
					}

					op.Complete();
				}
			}
		}

		/// <summary>
		/// Subscribe and Unsubscribe each fetch the controller adapter from the cache and dispose
		/// that wrapper when the call returns; the returned cookie is the value Unsubscribe takes.
		/// </summary>
		public UInt32 Subscribe(Adapters.EventId eventID, Object sender, EventHandler handler)
		{
			using(Adapters.Controller ctrlCapi = Controller.AdapterCache.ControllerAdapter)
			{
				return ctrlCapi.Subscribe(eventID, sender, handler);
			}
		}

		/// <summary>
		/// Fills a new event args instance from the controller adapter for the given resource and
		/// controller, disposing the adapter wrapper before returning.
		/// </summary>
		public MastershipChangedEventArgs UnpackMastershipChangedEventArgs(MastershipResource resource, ControllerInternal InternalCtrl)
		{
			MastershipChangedEventArgs args = new MastershipChangedEventArgs();
			using(Adapters.Controller ctrlCapi = Controller.AdapterCache.ControllerAdapter)
			{
				args.Unpack(resource, InternalCtrl, ctrlCapi);
			}

			return args;
		}

		public void Unsubscribe(UInt32 cookie)
		{
			using(Adapters.Controller ctrlCapi = Controller.AdapterCache.ControllerAdapter)
			{
				ctrlCapi.Unsubscribe(cookie);
			}
		}

		private void DemandValidForRequest(ControllerOperatingMode mode)
		{
			// Any mode other than these three throws InvalidOperationException with the wrong-mode
			// resource message.
			Boolean valid = mode == ControllerOperatingMode.ManualReducedSpeed || mode == ControllerOperatingMode.ManualFullSpeed || mode == ControllerOperatingMode.Auto;

			if(valid == false)
			{
				throw new InvalidOperationException(Properties.Resources.WrongModeForMastershipRequest);
			}
		}

		private ControllerOperatingMode GetControllerMode()
		{
			return Controller.OperatingMode;
		}

		/// <summary>
		/// All yields Configuration then Rapid, so loops over several domains act on Configuration
		/// first. Motion and InfoStream have no domain and throw ArgumentException naming the
		/// resource.
		/// </summary>
		private Domain[] GetDomain(MastershipResource resource)
		{
			switch(resource)
			{
				case MastershipResource.Configuration:
					return new Domain[] {_configuration};

				case MastershipResource.Rapid:
					return new Domain[] {_rapid};

				case MastershipResource.All:
					return new Domain[] {_configuration, _rapid};

				case MastershipResource.Motion:
				case MastershipResource.InfoStream:
				default:
					String message = String.Format(Properties.Resources.MastershipResourceNotSupported, resource);
					throw new ArgumentException(message, nameof(resource));
			}
		}

		/// <summary>
		/// Unlike GetDomain, every listed resource, Motion and InfoStream included, has a hosting
		/// equivalent here; any other value throws.
		/// </summary>
		private DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources GetHostResource(MastershipResource resource)
		{
			switch(resource)
			{
				case MastershipResource.Rapid: return DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Rapid;
				case MastershipResource.Motion: return DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Motion;
				case MastershipResource.InfoStream: return DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.InfoStream;
				case MastershipResource.Configuration: return DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Configuration;
				case MastershipResource.All: return DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.All;
				default: throw new ArgumentException();
			}
		}

		/// <summary>
		/// Tests each hosting flag on its own, so a combined value yields several API resources in
		/// the order Rapid, Motion, InfoStream, Configuration; a value with none of these bits
		/// yields an empty list, and the host callbacks then do nothing.
		/// </summary>
		private List<MastershipResource> GetApiResource(DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources resources)
		{
			List<MastershipResource> resource = new List<MastershipResource>();

			if((resources & DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Rapid) == DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Rapid)
				resource.Add(MastershipResource.Rapid);
			if((resources & DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Motion) == DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Motion)
				resource.Add(MastershipResource.Motion);
			if((resources & DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.InfoStream) == DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.InfoStream)
				resource.Add(MastershipResource.InfoStream);
			if((resources & DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Configuration) == DRAVEVIO.Robotics.Controllers.Hosting.MastershipResources.Configuration)
				resource.Add(MastershipResource.Configuration);

			return resource;
		}

		private Adapters.Controller GetControllerAdapter()
		{
			return Controller.AdapterCache.ControllerAdapter;
		}

		private Int32 GetRmmpRetryCount()
		{
			// Converts the timeout into a poll count: a timeout of 10 with a 500 ms cycle gives
			// 10000 / 500 = 20 polls. Integer division truncates, and a zero poll cycle throws
			// DivideByZeroException.
			return (_rmmpTimeout * 1000) / _rmmpPollCycle;
		}

		private Boolean HasRmmp()
		{
			Adapters.Controller ctrlCapi = GetControllerAdapter();
			return ctrlCapi.CheckHasRmmp();
		}

		/// <summary>
		/// RMMP is involved only in the two manual modes; Auto requests and releases skip it.
		/// </summary>
		private static Boolean ModeRequiresRmmp(ControllerOperatingMode mode)
		{
			return mode == ControllerOperatingMode.ManualFullSpeed || mode == ControllerOperatingMode.ManualReducedSpeed;
		}

		private void ReleaseRmmp()
		{
			Adapters.Controller ctrlCapi = GetControllerAdapter();
			ctrlCapi.CancelRMMPRequest();
		}

		/// <summary>
		/// Runs under the instance lock from Request, so the thread keeps holding the lock while it
		/// sleeps between polls.
		/// </summary>
		private void RequestRmmp()
		{
			// If RMMP is held while the Rapid domain reports IsTpuMaster, RMMP is given back here,
			// so the HasRmmp check below starts a new request.
			ValidateRmmpState();

			if(HasRmmp() == false)
			{
				// get retryCount before writing to controller.
				Int32 retryCount = GetRmmpRetryCount();

				Int32 counter = 1;

				Adapters.Controller ctrlCapi = GetControllerAdapter();

				ctrlCapi.InitRMMPRequest();

				// Polls until the controller grants RMMP or the counter reaches retryCount,
				// sleeping one poll cycle between attempts.
				while(ctrlCapi.PollRMMPRequest() == false && counter++ < retryCount)
				{
					Thread.Sleep(_rmmpPollCycle);
				}

				// Reaching the retry limit cancels the pending request on the controller before
				// TimeoutException is thrown, so no request stays open.
				if(counter >= retryCount)
				{
					ctrlCapi.CancelRMMPRequest();
					throw new TimeoutException(Properties.Resources.RMMPRequestTimedOut);
				}
				else { }
			}
			else { }
		}

		private void ValidateRmmpState()
		{
			if(HasRmmp())
			{
				Domain[] domains = GetDomain(MastershipResource.Rapid);

				foreach(Domain domain in domains)
				{
					if(domain.IsTpuMaster)
					{
						ReleaseRmmp();
					}
					else { }
				}
			}
			else { }
		}

		private Boolean TryReleaseRmmp()
		{
			try
			{
				ReleaseRmmp();
				return true;
			}
			catch(Exception exception)
			{
				CapiDebug.TraceException(exception, "[MastershipManager.TryReleaseRmmp]");
				return false;
			}
		}

		/// <summary>
		/// Per-resource view of mastership that stores only the manager and the resource; each
		/// property reads the controller's current answer through the manager's adapter.
		/// </summary>
		private class Domain
		{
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

			public Boolean IsMaster
			{
				get
				{
					Adapters.Controller ctrlCapi = _manager.GetControllerAdapter();
					return ctrlCapi.CheckIsMaster(_resource);
				}
			}

			public Boolean IsTpuMaster
			{
				get
				{
					Adapters.Controller ctrlCapi = _manager.GetControllerAdapter();
					return ctrlCapi.CheckIsTpuMaster(_resource);
				}
			}

			/// <summary>
			/// Asks the controller only when mastership is not already held, so a repeated request
			/// sends nothing.
			/// </summary>
			public void Request(ControllerOperatingMode mode)
			{
				if(IsMaster == false)
				{
					Adapters.Controller ctrlCapi = _manager.GetControllerAdapter();
					ctrlCapi.RequestMastership(_resource);
				}
				else { }
			}

			/// <summary>
			/// Releases only when mastership is currently held, so releasing an unowned domain does
			/// nothing.
			/// </summary>
			public void Release()
			{
				if(IsMaster)
				{
					Adapters.Controller ctrlCapi = _manager.GetControllerAdapter();
					ctrlCapi.ReleaseMastership(_resource);
				}
				else { }
			}

			/// <summary>
			/// Uses the same already-master check as Request but calls EnsureMastership instead.
			/// </summary>
			public void Ensure()
			{
				if(IsMaster == false)
				{
					Adapters.Controller ctrlCapi = _manager.GetControllerAdapter();
					ctrlCapi.EnsureMastership(_resource);
				}
				else { }
			}
		}
	}
}
