/*
 * Represents one server signal addressed by its path. Value returns the last pushed value while
 * one is cached; otherwise it sends Signal.Read. Writes go out as Signal.Write. Adding the first
 * Changed handler sends Signal.Subscribe through SignalDomain and stores the returned handle,
 * which later reads and writes include. Removing the last handler unsubscribes and clears the
 * cache. OnSubscriptionChange receives pushed values, sets Quality, caches the value and raises
 * Changed with a SignalChanged carrying path, value and timestamp.
 */
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;
using System;

namespace RobICI.NET
{
    public class Signal
    {
        string _path;
        private SignalDomain _signalDomain;
        private JTokenType _type;
        string _unit;
        #region Public
        public Signal (string path, JTokenType type, string unit , SignalDomain signalDomain)
        {
            this._path = path;
            this._type = type;
            this._unit = unit;
            this._signalDomain = signalDomain;
        }


        /// <summary>
        /// Null means there is no subscription or no pushed value yet, so Value goes to the server.
        /// A pushed null cannot be told apart and also triggers a read.
        /// </summary>
        private Object _latest = null;

        /// <summary>
        /// Sends the subscribe request again and, on success, replaces Handle.
        /// </summary>
        internal Boolean Resubscribe ()
        {
            return SetupSubscription ();
        }

        public event EventHandler<SignalChanged> Changed {
            add{
                // Subscribes only for the first handler. If that fails, the handler is still added
                // and Quality keeps its previous value.
                if(_changed == null)
                {
                    SetupSubscription ();                       
                }
                _changed += value;
            }
            remove{
                _changed -= value;
                if(_changed == null)
                {
                    RemoveSubscription ();
                    _latest = null;
                }
            }
        }
        private event EventHandler<SignalChanged> _changed;

        /// <summary>
        /// Starts Unknown. It becomes Good after a successful subscribe or a non-null push, and Bad
        /// after a null push.
        /// </summary>
        public SignalQuality Quality { get; internal set; } = SignalQuality.Unknown;
          
        internal int? Handle { get; set; }
         
        public string Path { get { return _path; } }
        internal JTokenType RobIciInternalType { get { return _type; } }
        /// <summary>
        /// Any type other than Integer or Boolean, strings included, is reported as Float.
        /// </summary>
        public SignalType SignalType {
            get {
                switch (RobIciInternalType) {
                    case JTokenType.Integer:
                        return SignalType.Integer;
                    case JTokenType.Boolean:
                    return SignalType.Boolean;
                    default:
                        return SignalType.Float;
                }
            }
        }
        public string Unit { get { return _unit; } }

        public Object Value {
            get {
                if(_latest != null)
                    return _latest;
                else
                    return ReadSignal (this);
            }
            set {
                // Booleans are written as 1 or 0; other values are sent as given, and the write
                // result is discarded.
                if (value is Boolean)
                    SetSignal (this, (bool)value ? 1 : 0);
                else  
                    SetSignal (this, value);
            }
        }
        #endregion

        #region PrivateMethods
        internal void RemoveSubscription ()
        {
            var req = CreateSubscriptionRequest (false);
            // The reply is not checked, and Handle keeps its old value.
            var res = _signalDomain.ExecuteRemoveSubscription (req,this);
        }
        private Request CreateSubscriptionRequest (bool enable = true)
        {
            var request = new Request ("Signal.Subscribe");
            var param = new JObject (new JProperty ("path", Path));
            // enable is sent only as false, to unsubscribe; a subscribe leaves it out.
            if (!enable) 
                param.Add (new JProperty ("enable", enable));
            request.Parameters = param;
            return request;
        }

        /// <summary>
        /// The value is cached and Changed is raised even when it is null. A null value also marks
        /// Quality Bad and makes the next Value read go to the server.
        /// </summary>
        internal void OnSubscriptionChange(long time,object value)
        {
            if (value == null)
                this.Quality = SignalQuality.Bad;
            else
                this.Quality = SignalQuality.Good;


            _latest = value;
            if (_changed != null) {
                 _changed (this, new SignalChanged (Path, value, time));
            }
        }

        private Object ReadSignal (Signal signal)
        {
            var request = new Request ("Signal.Read");
            var param = new JObject (new JProperty ("path", signal.Path));

            // The handle is included only after a subscription has supplied one.
            if (signal.Handle.HasValue)
                param.Add (new JProperty ("handle", signal.Handle));

            request.Parameters = param;
            var response = _signalDomain.Execute (request, TimeSpan.FromSeconds (1));
            var value = response?.Result == null ? null : response.Result ["Value"];
            // The value is converted to the type given at construction. A null response passes a
            // null token to Utility.Convert.
            return Utility.Convert (value, signal.RobIciInternalType);
        }

        private Boolean SetSignal (Signal signal, Object value)
        {
            var request = new Request ("Signal.Write");
            var param = new JObject (new JProperty ("path", signal.Path) ,
                                     new JProperty("value" , value));

            if (signal.Handle.HasValue)
                param.Add (new JProperty ("handle", signal.Handle));

            request.Parameters = param;
            var response = _signalDomain.Execute (request, TimeSpan.FromSeconds (1));
            var result = response?.Result == null ? null : response.Result ["Result"];
            // True only when the reply's Result holds a boolean "Result" that is true.
            return result != null && result.Type == JTokenType.Boolean ? (bool) result : false;
        }

        private Boolean SetupSubscription ()
        {
            var request = CreateSubscriptionRequest();
            var response = _signalDomain.ExecuteSubscription(request,this);
            var handle = response?.Result == null ? null : response.Result ["handle"];
            if (handle != null) {
                // A handle token that converts to null leaves Handle unchanged, and the method
                // returns false.
                int? tmpHandle = (int?)handle;
                if (tmpHandle != null) {
                    this.Handle = tmpHandle.Value;
                    this.Quality = SignalQuality.Good;
                    return true;
                }

            }
            return false;
        }

        #endregion
    }

    public class SignalChanged : EventArgs
    {
        /// <summary>
        /// local_timestamp is used as DateTime ticks of 100 ns since 0001-01-01, so 0 gives
        /// midnight of that date. A value outside DateTime's range makes the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public SignalChanged (string path,object value, Int64 local_timestamp)
        {
            this.Value = value;
            this.Timestamp = (UInt64)local_timestamp;
            this.DateTimeTimeStamp = new DateTime (local_timestamp);
            this.Path = path;
        }
        public String Path { get; private set; }
        public UInt64 Timestamp { get; private set; }
        public DateTime DateTimeTimeStamp { get; private set; }
        public Object Value { get; private set; }
    }

    
}
