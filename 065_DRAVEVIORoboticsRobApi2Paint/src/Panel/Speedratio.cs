/*
 * Reads and tracks the controller's speed ratio as an unsigned number, fetched on demand or
 * refreshed by pnl-speedratio-ev subscription events, which then raise Changed. Unlike Opmode and
 * Ctrlstate, a missing or unparsable value resets the cached ratio to 0 instead of keeping the
 * previous one.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel
{
    /// <summary>
    /// Represents speedratio resource defined in RWS. Provides means to read and subscribe changes in speedratio.
    /// </summary>
    public class Speedratio : ResourceBase<SpeedratioChangedEventArgs>
    {
        /// <summary>
        /// Starts at 0 and stays 0 until a fetch or an event supplies a parsable value.
        /// </summary>
        private uint _speedratio;
        private string _url = "rw/panel/speedratio";

        internal Speedratio(RwsTransport transport) : base(transport)
        {
        }

        /// <summary>
        /// Gets the Speedratio asynchronously
        /// </summary>
        /// <returns>Speedratio uint value on success; throws exception if not</returns>
        public async Task<uint> GetSpeedratioAsync()
        {
            var appState = await GetAppStateAsync();
            // A direct cast, so a state of another type throws InvalidCastException.
            var resourceState = (ResourceState) appState.State;
            var resource = resourceState.GetResource("speedratio");
            _speedratio = ResourceStateToSpeedratio(resource);
            return _speedratio;
        }

        private uint ResourceStateToSpeedratio(Resource resource)
        {
            if (resource != null)
            {
                var speedRatio = resource.GetResourceProperty("speedratio");
                if (speedRatio != null)
                {
                    // Only non-negative integer text parses: '100' gives 100, while '-5', '50.5'
                    // or empty text fall through to 0.
                    if (uint.TryParse(speedRatio.Value, out var ratio))
                    {
                        return ratio;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Finds the resource named speedratio and converts it through the overload above. A null
        /// state returns 0.
        /// </summary>
        private uint ResourceStateToSpeedratio(ResourceState resourceState)
        {
            if (resourceState != null)
            {
                var resource = resourceState.GetResource("speedratio");
                return ResourceStateToSpeedratio(resource);
            }

            return 0;
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = (ResourceState) data.State;
            var speedratios = resourceState.Resources.AsQueryable().Where(
                delegate(Resource x)
                {
                    return x.TypeName == "pnl-speedratio-ev";
                });
            // Refreshes only for events carrying a pnl-speedratio-ev resource. Other events leave
            // the value and the listeners alone.
            if (speedratios.Count() > 0)
            {
                _speedratio = ResourceStateToSpeedratio(resourceState);
                FireChangedEvent();
            }
        }

        protected override SpeedratioChangedEventArgs GetEventArgs()
        {
            // The args receive the cached ratio as it stands when the event is raised.
            return new SpeedratioChangedEventArgs(_speedratio);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
