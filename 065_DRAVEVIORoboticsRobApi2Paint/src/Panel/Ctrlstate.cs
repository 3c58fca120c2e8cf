/*
 * Tracks the controller state from the panel resource as a string that starts as 'unknown'.
 * GetCtrlstateAsync fetches it on demand, while pnl-ctrlstate-ev subscription events refresh it
 * and raise Changed. Both paths keep the previous value when the expected resource or property is
 * missing.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel
{
    public class Ctrlstate :
        ResourceBase<CtrlstateChangedEventArgs>
    {
        private string _url = "rw/panel/ctrlstate";
        private string _ctrlstate = "unknown";

        internal Ctrlstate(RwsTransport transport) : base(transport)
        {
        }

        /// <summary>
        /// Gets the Ctrlstate asynchronously
        /// </summary>
        /// <returns>Ctrlstate value on success; throws exception if not</returns>
        public async Task<string> GetCtrlstateAsync()
        {
            var appState = await GetAppStateAsync();
            // Casts the state directly, so a state that is not a ResourceState throws
            // InvalidCastException.
            var ctrlstateResource = ((ResourceState) appState.State).GetResource("ctrlstate");
            _ctrlstate = ResourceStateToCtrlstate(ctrlstateResource);
            return _ctrlstate;
        }

        /// <summary>
        /// Falls back to the cached value, not to 'unknown', when the resource or its ctrlstate
        /// property is absent. Once a value has been read, a later response without the property
        /// keeps returning it.
        /// </summary>
        private string ResourceStateToCtrlstate(Resource resource)
        {
            if (resource != null)
            {
                var ctrlstateProp = resource.GetResourceProperty("ctrlstate");
                if (ctrlstateProp != null)
                {
                    return ctrlstateProp.Value;
                }
            }

            return _ctrlstate;
        }

        /// <summary>
        /// Looks up the resource named ctrlstate inside the event or response and defers to the
        /// overload above. A null state also keeps the cached value.
        /// </summary>
        private string ResourceStateToCtrlstate(ResourceState resourceState)
        {
            if (resourceState != null)
            {
                var resource = resourceState.GetResource("ctrlstate");
                return ResourceStateToCtrlstate(resource);
            }

            return _ctrlstate;
        }


        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = (ResourceState) data.State;
            var ctrlstates = resourceState.Resources.AsQueryable().Where(
                delegate(Resource x)
                {
                    return x.TypeName == "pnl-ctrlstate-ev";
                });

            // Updates only when the event holds a pnl-ctrlstate-ev resource. Other events leave
            // the cache and the listeners untouched.
            if (ctrlstates.Count() > 0)
            {
                _ctrlstate = ResourceStateToCtrlstate(resourceState);
                FireChangedEvent();
            }
        }

        protected override CtrlstateChangedEventArgs GetEventArgs()
        {
            // The args receive the cached string as it stands when they are built.
            return new CtrlstateChangedEventArgs(_ctrlstate);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
