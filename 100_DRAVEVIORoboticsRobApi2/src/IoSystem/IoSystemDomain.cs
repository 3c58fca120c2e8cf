/*
 * Loads the controller's IO signals from "rw/iosystem/signals" on first use, following page links,
 * and caches them as IoSignal objects sorted by name. GetIoSignalAsync fills that cache through
 * GetSignalsAsync and then searches it.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;


namespace DRAVEVIO.Robotics.RobApi2.IoSystem
{
    /// <summary>
    /// Dedicated class for IO management.
    /// </summary>
    public class IoSystemDomain
    {
      private RwsTransport _transport;
      private List<IoSignal> _signals = new List<IoSignal>();

      /// <summary>
      /// Internal constructor.
      /// </summary>
      /// <param name="_transport">RWS transport</param>
      internal IoSystemDomain(RwsTransport _transport)
      {
        this._transport = _transport;
      }
      #region Public functions

      public async Task<IEnumerable<IoSignal>> GetSignalsAsync()
        {
          // The cache is filled only while it is empty, so if the controller reports no signals,
          // every call fetches again.
          if (_signals.Count() == 0)
            await GetSignalList("rw/iosystem/signals");

            return _signals;
        }

        private async Task GetSignalList(string href)
        {
            var list = new List<IoSignal>();

            var appState = await _transport.GetAppStateAsync(href);

            var resourceState = appState.State as ResourceState;
            if (resourceState != null)
            {
		        foreach (var r in resourceState.Resources)
		        {
		          // IoSignal's constructor throws for a resource of another type, which ends the
		          // whole load.
		          list.Add(new IoSignal(_transport, r));
		        }

		        if (resourceState.HasNext())
		        {
		          // Later pages are added to _signals before this page's list, so the sort below
		          // restores name order.
		          await GetSignalList(resourceState.Next);
		        }
            }

            lock (_signals)
            {
                _signals.AddRange(list);
                _signals.Sort();
            }
        }

        /// <summary>
        /// Returns an IO Signal using its name.
        /// </summary>
        /// <param name="name">Name of the signal</param>
        /// <returns>IoSignal</returns>
        public async Task<IoSignal> GetIoSignalAsync(string name)
        {
            await GetSignalsAsync();

            lock (_signals)
            {
                // Matching ignores case; returns null when no signal has that name.
                return _signals.Where(s => s.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
        }
        #endregion
    }
}
