/*
 * Owns one transport and the three domains that send requests through its Execute. For TCP the
 * transport is created per instance; for UDP it comes from UdpConnection.FindOrCreate.
 * Notifications and connection changes come from static events on the Connection type, so each
 * instance keeps only those whose sender is its own transport. The ConnectionChanged hook is
 * attached for the first handler and removed when no handlers remain. Dispose detaches the static
 * handlers and disposes the transport, and later Execute calls throw ObjectDisposedException.
 */
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;
using RobICI.NET.Transport;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace RobICI.NET
{
    public class RobIciConnection : IDisposable
    {
        private Connection _connection;
        private IPAddress _iPAddress;
        private JsonRpcDomain _jsonRpcDomain;
        private ConfigDomain _configDomain;
        private SignalDomain _signalDomain;

        /// <summary>
        /// The first add attaches the static ConnectionChanged hook. Each new handler is called at
        /// once with the current Connected state, so it does not wait for the next change.
        /// </summary>
        public event EventHandler<RobIciConnectionEventArgs> ConnectionChanged {
            add{
                if(_connectionChanged == null)
                {
                    SetupSubscription();                       
                }
                if(value != null) {
                    _connectionChanged += value;
                    value(this, new RobIciConnectionEventArgs(_connection,Connected));                        
                }
                    
            }
            remove{
                _connectionChanged -= value;
                // Detaching the static hook once no handlers remain stops the static event from
                // keeping this instance referenced for it.
                if(_connectionChanged == null)
                {
                    RemoveSubscription ();
                }
            }
        }
        private event EventHandler<RobIciConnectionEventArgs> _connectionChanged;

        public event EventHandler<NotificationEventArgs> Notification;

        public RobIciConnection (IPAddress iPAddress) : this (iPAddress, ConnectionType.TCP)
        {
        }

        /// <summary>
        /// Callbacks registered through SetupCallback. They get every notification for this
        /// transport before the public Notification event. Access is under a lock on the list
        /// itself.
        /// </summary>
        private List<Action<Notification>> _subscriptionCallback = new List<Action<Notification>>();
        private bool disposedValue = false;

        public ConnectionType _connectionType { get; private set; }
        public RobIciConnection (IPAddress iPAddress, ConnectionType connectionType)
        {
            this._iPAddress = iPAddress;
            this._connectionType = connectionType;
            if(connectionType == ConnectionType.TCP)
                _connection = new TcpConnection(iPAddress);
            else            
                _connection = UdpConnection.FindOrCreate (iPAddress);

            // A static subscription that only Dispose removes.
            Connection.Notification += Connection_Notification;

            _signalDomain = new SignalDomain (this);
            _jsonRpcDomain = new JsonRpcDomain (this);
            _configDomain = new ConfigDomain (this);
        }

        public bool Connected { get {
                return _connection.Connected;
        } }

        public JsonRpcDomain JsonRpcDomain {  get {
                return _jsonRpcDomain;
            }
        }

        public SignalDomain Signals {   get { return _signalDomain;} }

        public ConfigDomain ConfigDomain { get => _configDomain; }
        internal IPAddress IPAddress { get => _iPAddress; private set => _iPAddress = value; }

        /// <summary>
        /// Checks disposal first, then connection state, then passes the request and timeout to the
        /// transport.
        /// </summary>
        internal Response Execute (Request request, TimeSpan timeSpan)
        {
            if (disposedValue)
                throw new ObjectDisposedException ("RobIciConnection is Disposed");
            if (!Connected)
                throw new RobIciConnectionException ("Not possible to send data, no conection to: " + IPAddress.ToString());
            return _connection.Execute (request,timeSpan );
        }

        internal void SetupCallback (Action<Notification> onSubscriptionChange)
        {
            lock (_subscriptionCallback) {
                _subscriptionCallback.Add (onSubscriptionChange);
            }
        }

        private void Connection_ConnectionChanged (Connection connection)
        {
            // The static event fires for all transports, so only this instance's transport is
            // relayed.
            if (this._connection == connection)
                FireConnectionChanged ();

        }

        private void FireConnectionChanged ()
        {
            if (_connectionChanged != null) {
                _connectionChanged (this,new RobIciConnectionEventArgs (this._connection,this.Connected));
            }
        }


        /// <summary>
        /// Each callback runs in its own try/catch, so one that throws is logged and the rest still
        /// run. The public event is raised after the lock is released and is also guarded. Every
        /// notification is written to the console.
        /// </summary>
        private void Connection_Notification (Connection connection, JsonRpc.Notification notification)
        {
            if (connection == this._connection) {
                lock (_subscriptionCallback) {
                    foreach (var item in _subscriptionCallback) {
                        try {
                            Console.WriteLine (notification.ToString ());
                            item (notification);
                        }
                        catch (Exception ex) {
                            Log.LogException (ex);
                        }
                    }
                }

                try {
                    if(this.Notification != null)
                        this.Notification (this, new NotificationEventArgs (notification));

                  
                } catch (Exception ex) {
                    Log.LogException (ex);
                }
                
            }

        }

        private void RemoveSubscription ()
        {
            Connection.ConnectionChanged -= Connection_ConnectionChanged;
        }

        private void SetupSubscription ()
        {
            Connection.ConnectionChanged += Connection_ConnectionChanged;
        }

        #region IDisposable Support
        /// <summary>
        /// The transport is disposed and the static Notification and ConnectionChanged handlers
        /// are removed, so a disposed instance is no longer referenced.
        /// </summary>
        protected virtual void Dispose (bool disposing)
        {
            if (!disposedValue) {
                if (disposing) {
                    Connection.Notification -= Connection_Notification;
                    RemoveSubscription ();
                    _connection.Dispose ();
                }

               
                disposedValue = true;
            }
        }


        /// <summary>
        /// No finalizer; a second call does nothing because disposedValue is already set.
        /// </summary>
        public void Dispose ()
        {
            Dispose (true);
        }

        #endregion
    }
}
