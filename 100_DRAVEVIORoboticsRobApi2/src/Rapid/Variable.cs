using DRAVEVIO.Robotics.RobApi2.Rapid.Symbol;

using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    /// <summary>
    /// A variable symbol whose value is read from its data URL and refreshed when the controller
    /// reports a change.
    /// </summary>
    public class Variable : ResourceBase<ValueChangedEventArgs>
    {
        private string _value;
        private RobSymbol _robSymbol;
        private string _dataUrl;

        /// <summary>
        /// The data URL is the only address used for reads; the symbol supplies the name and the
        /// event payload.
        /// </summary>
        internal Variable(RwsTransport transport, RobSymbol robSymbol, string dataUrl) : base(transport)
        {
            _robSymbol = robSymbol;
            _dataUrl = dataUrl;
        }

        private static string GetValue(Parser.Resource resource)
        {
            return resource.GetResourceProperty("value").Value;
        }

        public string Name
        {
            get
            {
                return _robSymbol.Name;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public async Task<string> GetValueAsync()
        {
            return await GetValueAsync(GetUrl());
        }

        private async Task<string> GetValueAsync(string url)
        {
            Parser.ResourceState resourceState = (await Transport.GetAppStateAsync(url)).State as Parser.ResourceState;
            if (resourceState != null)
            {
                // Takes the first resource in the reply; an empty reply makes FirstOrDefault
                // return null and the next call throws.
                _value = resourceState.Resources.FirstOrDefault().GetResourceProperty("value").Value;
            }
            return _value;
        }

        /// <summary>
        /// Any resource typed "rap-value-ev" counts as a change; its contents are ignored and the
        /// value is fetched again.
        /// </summary>
        protected override void SubscriptionCallBack(Parser.AppState data)
        {
            var notifications = (data.State as Parser.ResourceState).Resources
                .Where(x => x.TypeName == "rap-value-ev");
            if (notifications != null && notifications.Count() > 0)
            {
                try
                {
                    // The try only covers starting the task; failures inside the awaited read are
                    // not caught here.
                    Task.Run(async () =>
                    {
                        // Get the latest value after value has changed
                        await GetValueAsync();
                        FireChangedEvent();
                    });
                }
                catch
                {
                }
            }
        }

        private string ResourceStateToValue(Parser.Resource resource)
        {
            if (resource != null)
            {
                Parser.ResourceProperty property = resource.GetResourceProperty("value");
                if (property != null)
                {
                    _value = property.Value;
                }
            }
            return _value;
        }

        private string ResourceStateToValue(Parser.ResourceState resourceState)
        {
            if (resourceState != null)
            {
                Parser.Resource resource = (Parser.Resource)resourceState.GetResource("value");
                return ResourceStateToValue(resource);
            }
            return _value;
        }


        protected override string GetUrl()
        {
            return _dataUrl;
        }

        /// <summary>
        /// The payload uses the cached value, so it reflects the most recent completed read.
        /// </summary>
        protected override ValueChangedEventArgs GetEventArgs()
        {
            return new ValueChangedEventArgs(_robSymbol, Value);
        }
    }
}
