/*
 * Tracks the operating mode from the panel resource as a string that starts as 'unknown'.
 * GetOpmodeAsync reads it on demand, while pnl-opmode-ev subscription events refresh it and raise
 * Changed. When the opmode resource or property is missing, the previous value is kept.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel
{
    public class Opmode :
        ResourceBase<OpmodeChangedEventArgs>
    {
        private string _url = "rw/panel/opmode";
        private string _opmode = "unknown";

        internal Opmode(RwsTransport transport) : base(transport)
        {
        }

        /// <summary>
        /// Gets the Opmode asynchronously
        /// </summary>
        /// <returns>Opmode value on success; throws exception if not</returns>
        public async Task<string> GetOpmodeAsync()
        {
            var appState = await GetAppStateAsync();
            // A direct cast, so a response whose state is not a ResourceState throws
            // InvalidCastException.
            var resourceState = (ResourceState) appState.State;
            var resource = resourceState.GetResource("opmode");
            _opmode = ResourceStateToOpmode(resource);
            return _opmode;
        }

        /// <summary>
        /// Returns the opmode property's value when present, otherwise the cached mode. The cached
        /// mode is 'unknown' only until a first successful read.
        /// </summary>
        private string ResourceStateToOpmode(Resource resource)
        {
            if (resource != null)
            {
                var opmodeProp = resource.GetResourceProperty("opmode");
                if (opmodeProp != null)
                {
                    return opmodeProp.Value;
                }
            }

            return _opmode;
        }

        /// <summary>
        /// Finds the resource named opmode and defers to the overload above. A null state keeps the
        /// cached value.
        /// </summary>
        private string ResourceStateToOpmode(ResourceState resourceState)
        {
            if (resourceState != null)
            {
                var resource = resourceState.GetResource("opmode");
                return ResourceStateToOpmode(resource);
            }

            return _opmode;
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = (ResourceState) data.State;
            var opmodes = resourceState.Resources.AsQueryable().Where(
                delegate(Resource x)
                {
                    return x.TypeName == "pnl-opmode-ev";
                });

            // Acts only on events containing a pnl-opmode-ev resource. Any other event neither
            // changes the cache nor raises Changed.
            if (opmodes.Count() > 0)
            {
                _opmode = ResourceStateToOpmode(resourceState);
                FireChangedEvent();
            }
        }

        protected override OpmodeChangedEventArgs GetEventArgs()
        {
            // Builds the args from the cached mode at the moment the event is raised.
            return new OpmodeChangedEventArgs(_opmode);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
