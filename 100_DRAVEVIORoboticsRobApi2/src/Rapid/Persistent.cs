using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;
using DRAVEVIO.Robotics.RobApi2.Rapid.Symbol;

namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    /// <summary>
    /// Wraps one persistent symbol. The value is cached in _value, and the form used to write it is
    /// looked up on the first write.
    /// </summary>
    public class Persistent : ResourceBase<ValueChangedEventArgs>
    {
        string _value;
        int[] _dim;
        RobSymbol _robSymbol;
        string _dataUrl;
        FormResourceState _formResource;
        ResourceState _selfResource;

        internal Persistent(RwsTransport transport, RobSymbol robSymbol, string dataUrl)
            : base(transport)
        {
            this._robSymbol = robSymbol;
            this._dataUrl = dataUrl;
        }

        private static string GetValue(Resource resource)
        {
            return resource.GetResourceProperty("value").Value;
        }

        public string SymbUrl
        {
            get
            {
                return _robSymbol.SymbUrl;
            }
        }

        public string Name
        {
            get
            {
                return _robSymbol.Name;
            }
        }

        public RobSymbolType SymbolType
        {
            get
            {
                return _robSymbol.GetRobSymbolType();
            }
        }

        public bool Named
        {
            get
            {
                return _robSymbol.Named.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public string DataType
        {
            get
            {
                return _robSymbol.DataType;
            }
        }

        public int NDim
        {
            get
            {
                int i = 0;
                // Throws FormatException when ndim is not an integer, for example when it is
                // empty.
                if (int.TryParse(_robSymbol.NDim, out i))
                {
                    return i;
                }
                throw new FormatException("Failed to parse 'ndim' parameter!");
            }
        }

        public int[] Dim
        {
            get
            {
                // Sized from NDim once and then cached. It is returned by reference with elements
                // starting at 0, so an ndim of "2" gives [0, 0] shared by all callers.
                if (_dim == null)
                {
                    _dim = new int[NDim];
                }
                return _dim;
            }
        }

        protected override string GetSubscriptionPriority()
        {
            return "2";
        }

        public bool Local
        {
            get
            {
                return _robSymbol.Local.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _robSymbol.GetResourceProperty("rdonly").Value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool TaskPers
        {
            get
            {
                return _robSymbol.GetResourceProperty("taskpers").Value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public string TypUrl
        {
            get
            {
                return _robSymbol.TypUrl;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            private set
            {
                // Lowercasing uses the current culture. A value that differs only in letter case
                // is not treated as a change, and the event fires only on a real change.
                if (_value.ToLower().Equals(value.ToLower()) == false)
                {
                    _value = value;
                    FireChangedEvent();
                }
            }
        }

        public async Task<string> GetValueAsync()
        {
            return await GetValueAsync(GetUrl());
        }

        private async Task<string> GetValueAsync(string url)
        {
            var appState = await Transport.GetAppStateAsync(url);
            var resourceState = appState.State as ResourceState;
            if (resourceState != null)
            {
                // Takes the first resource in the reply. When the reply is not a resource state,
                // the previous cached value is returned. This only updates the cache and raises no
                // event.
                _value = resourceState.Resources.FirstOrDefault().GetResourceProperty("value").Value;
            }
            return _value;
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = data.State as ResourceState;
            var evEvents = resourceState.Resources.Where(x => x.TypeName == "rap-value-ev");
            if (evEvents != null && evEvents.Count() > 0)
            {
                try
                {
                    Task.Run(async () =>
                    {
                        // The value is read again over HTTP instead of from the event payload. The
                        // event then fires even if the value is unchanged.
                        await GetValueAsync();
                        FireChangedEvent();
                    });
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Keeps the previous cached value when the resource or its value property is missing.
        /// </summary>
        private string ResourceStateToValue(Parser.Resource resource)
        {
            if (resource != null)
            {

                var p = resource.GetResourceProperty("value");
                if (p != null)
                {
                    _value = p.Value;
                }
            }
            return _value;
        }

        private string ResourceStateToValue(Parser.ResourceState resourceState)
        {
            if (resourceState != null)
            {
                var r = resourceState.GetResource("value");
                return this.ResourceStateToValue(r);
            }
            return _value;
        }

        protected override string GetUrl()
        {
            return _dataUrl;
        }

        protected override ValueChangedEventArgs GetEventArgs()
        {
            return new ValueChangedEventArgs(_robSymbol, this.Value);
        }

        public async Task<bool> SetStringValueAsync(string value)
        {
            // Wraps the text in double quotes, so abc is sent as "abc".
            return await SetValueAsync("\"" + value + "\"");
        }

        public async Task<bool> SetValueAsync(string value)
        {
            // The form lookup happens once, and its result is reused for the lifetime of this
            // object.
            if (_formResource == null)
            {
                await GetActions();
            }
            var form = _formResource.GetForm("set");
            var formData = new List<KeyValuePair<string, string>>();
            // The value is posted unchanged, so it must already be in the form the controller
            // expects, for example strings quoted as SetStringValueAsync does.
            formData.Add(new KeyValuePair<string, string>("value", value));
            using (var res = await Transport.PostAsync(form.Action, formData))
            {
                if (res.IsSuccessStatusCode==false)
                {
                    Logger.LogDebugMessage(nameof(Persistent), await res.ReadContentAsync());
                }
                return res.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Two requests are made: the self resource, then its action link for the forms. Each
        /// result is cached separately, so if the second request fails, the next call reuses the
        /// first.
        /// </summary>
        private async Task GetActions()
        {
            if (_selfResource == null)
            {
                var result = await GetAppStateAsync();
                _selfResource = result.State as ResourceState;
            }

            if (_formResource == null)
            {
                var result = await Transport.GetAppStateAsync(_selfResource.Action.Href);
                _formResource = result.State as FormResourceState;
            }
        }
    }
}
