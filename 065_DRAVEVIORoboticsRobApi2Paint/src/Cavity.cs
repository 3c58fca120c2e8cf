/*
 * Reads the paint cavity entries from the controller resource "rw/paint/cavity" and turns every
 * resource whose type name is "cavity-no" into a CavityItem. Direct reads query the controller
 * afresh on each call. Subscription callbacks refresh a cached list, and that list is what
 * changed-event handlers receive.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	public class Cavity : ResourceBase<CavityChangedEventArgs>
	{
		private string _url = "rw/paint/cavity";
		private readonly string TYPE_NAME = "cavity-no";
		/// <summary>
		/// Filled only by SubscriptionCallBack. This same list object is passed into the event
		/// args, so a handler that keeps Cavities sees later clears and refills.
		/// </summary>
		private List<CavityItem> _cavityItems = new List<CavityItem>();
		internal Cavity(RwsTransport transport) : base(transport)
		{
		}

		/// <summary>
		/// With an empty cache the controller is queried first, and the handler is registered only
		/// if at least one cavity comes back; with none, the call returns without subscribing. The
		/// fetched list does not fill the cache.
		/// </summary>
		public override async Task AddHandlerToChangedEvent(EventHandler<CavityChangedEventArgs> changed, CancellationToken token = default)
		{
			if (_cavityItems.Count > 0)
			{
				await base.AddHandlerToChangedEvent(changed, token);
			}
			else
			{
				var cavity = await this.GetCavityEntryList();
				if (cavity.Count > 0)
				{
					await base.AddHandlerToChangedEvent(changed, token);
				}
			}

		}

		public async Task<IEnumerable<Paint.CavityItem>> GetCavitiesAsync()
		{
			return await GetCavityEntryList();
		}

		public async Task<Paint.CavityItem> GetCavityEntryAsync(int no)
		{
			var cavities = await GetCavitiesAsync();
			// Null when no entry has that number; if several share it, the first in resource order
			// is returned.
			return cavities.Where(s => s.No == no).FirstOrDefault();
		}

		private async Task<List<CavityItem>> GetCavityEntryList()
		{
			var appState = await GetAppStateAsync();
			var resourceState = appState.State as ResourceState;
			return ResourceStateToCavityItem(resourceState);
		}

		private List<CavityItem> ResourceStateToCavityItem(ResourceState resourceState)
		{
			var cavities = new List<CavityItem>();
			if (resourceState != null)
			{
				var cav = resourceState.GetResource(_url);

				// Type names are matched case-insensitively, so "Cavity-No" counts as well.
				foreach (var item in resourceState.Resources.Where(x => x.TypeName.Equals(TYPE_NAME, StringComparison.OrdinalIgnoreCase)))
				{
					cavities.Add(new CavityItem(item));
				}
			}
			return cavities;
		}

		protected override void SubscriptionCallBack(AppState data)
		{
			ResourceState value = data.State as ResourceState;

			//check to see if any cavities have been de/keyed
			if (value.Resources.Where(x => x.TypeName.Equals(TYPE_NAME, StringComparison.OrdinalIgnoreCase)).Count() > 0)
			{
				var cavities = this.ResourceStateToCavityItem(value);
				_cavityItems.Clear();
				_cavityItems.AddRange(cavities);
				this.FireChangedEvent();
			}



		}

		protected override CavityChangedEventArgs GetEventArgs()
		{
			return new CavityChangedEventArgs(_cavityItems);
		}

		protected override string GetUrl()
		{
			return _url;
		}
	}
}
