using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// This class handles reading the cavities.
    /// </summary>
    public class Cavity : ResourceBase<CavityChangedEventArgs>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="transport">RWS connection</param>
        internal Cavity(RwsTransport transport)
          : base(transport)
        {
        }

        private string _url = "rw/paint/cavity";
        private List<CavityItem> _cavityItems = new List<CavityItem>();

        /// <summary>
        /// Reads the current state from the controller on every call; nothing is cached here.
        /// </summary>
        public async Task<IEnumerable<CavityItem>> GetCavitiesAsync()
        {
            return await GetCavityEntryList();
        }

        /// <summary>
        /// Gets a single cavity entry from the controller
        /// </summary>
        /// <returns>A task containing the cavity entry or null</returns>
        public async Task<CavityItem> GetCavityEntryAsync(int no)
        {
            IEnumerable<CavityItem> items = await GetCavitiesAsync();
            // Returns null when no cavity has this number; if several share it, the first in
            // resource order wins.
            return items.Where(s => s.No == no).FirstOrDefault();
        }

        /// <summary>
        /// Gets a list of cavities from the controller
        /// </summary>
        /// <returns>A task containing the cavity list</returns>
        private async Task<List<CavityItem>> GetCavityEntryList()
        {
            AppState state = await GetAppStateAsync();
            // A state that is not a ResourceState becomes null here and yields an empty list
            // below.
            ResourceState resourceState = state.State as ResourceState;
            return ResourceStateToCavityItem(resourceState);
        }

        /// <summary>
        /// Convert a RWS application state resource list to a list of 
        /// cavityitems
        /// </summary>
        /// <param name="resourceState">list of resources</param>
        /// <returns>list of cavity items</returns>
        private List<CavityItem> ResourceStateToCavityItem(ResourceState resourceState)
        {
            List<CavityItem> cavities = new List<CavityItem>();
            if (resourceState != null)
            {
                Resource res = resourceState.GetResource(_url);
                // Matches the type name case-insensitively, so "Cavity" and "cavity" both count.
                var itemRes = resourceState.Resources.Where(x => x.TypeName.Equals("cavity", StringComparison.InvariantCultureIgnoreCase));

                // Each matching resource becomes one item; an empty resource state gives an empty
                // list, never null.
                foreach (Resource item in itemRes)
                {
                    cavities.Add(new CavityItem(item));
                }
            }
            return cavities;
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = data.State as ResourceState;
            // This check is case-sensitive, unlike the conversion, so a type name differing only
            // in case skips the update and raises no event.
            var itemRes = resourceState.Resources.Where(x => x.TypeName == "cavity");
            if (itemRes.Count() > 0)
            {
                var receivedItems = ResourceStateToCavityItem(resourceState);
                // The list is replaced in place, so event args created earlier see the new
                // contents.
                _cavityItems.Clear();
                _cavityItems.AddRange(receivedItems);
                // Only raised when at least one cavity arrived; an update without cavities leaves
                // the previous list untouched.
                FireChangedEvent();
            }
        }

        protected override CavityChangedEventArgs GetEventArgs()
        {
            // Passes the shared list itself, not a copy.
            return new CavityChangedEventArgs(_cavityItems);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
