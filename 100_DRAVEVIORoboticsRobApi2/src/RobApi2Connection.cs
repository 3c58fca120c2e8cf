using System;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.IoSystem;
using DRAVEVIO.Robotics.RobApi2.Mastership;
using DRAVEVIO.Robotics.RobApi2.Paint;
using DRAVEVIO.Robotics.RobApi2.Rapid;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// A representation of a connection to a robot.
    /// </summary>
    public class RobApi2Connection : IDisposable
    {
        private RwsTransport _transport;
        private Lazy<IoSystemDomain> _ioSystemDomain;
        private Lazy<PaintDomain> _paintDomain;
        private Lazy<RapidDomain> _rapidDomain;
        private Lazy<MastershipDomain> _mastershipDomain;
        private bool _disposed;
        private RobApi2ConnectionState _connectionState;

        /// <summary>
        /// Takes the transport factory explicitly; the public constructor below passes
        /// TransportFactory.Current instead.
        /// </summary>
        internal RobApi2Connection(string host, string userName, string password, ITransportFactory factory)
        {
            _transport = new RwsTransport(host, userName, password, factory);

            SetupDomains();
        }

        /// <summary>
        /// Creates a new RobApi2Connection.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <exception cref="System.ArgumentNullException">host, username or password is null</exception>
        /// <exception cref="System.ArgumentException">If host is invalid</exception>
        public RobApi2Connection(string host, string userName, string password)
        {
            _transport = new RwsTransport(host, userName, password, TransportFactory.Current);
            SetupDomains();
        }

        private void SetupDomains()
        {
            // Each domain is built on first access to its property. With the default Lazy mode,
            // construction runs at most once across threads. If a constructor throws, the
            // exception is logged once and cached, so later accesses rethrow it without retrying.
            _ioSystemDomain = new Lazy<IoSystemDomain>(() =>
            {
                try
                {
                    return new IoSystemDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });

            _paintDomain = new Lazy<PaintDomain>(() =>
            {
                try
                {
                    // Unlike the other domains, the paint domain also receives this connection.
                    return new PaintDomain(_transport, this);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });

            _rapidDomain = new Lazy<RapidDomain>(() =>
            {
                try
                {
                    return new RapidDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });

            _mastershipDomain = new Lazy<MastershipDomain>(() =>
            {
                try
                {
                    return new MastershipDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
        }

        /// <summary>
        /// The current state of the connection.
        /// If a connection is indeed possible, <see cref="RobApi2ConnectionState.Connecting"/> will be the first.
        /// If the user requests a <see cref="Dispose()"/>, <see cref="RobApi2ConnectionState.Local"/> will be the last.
        /// </summary>
        public RobApi2ConnectionState ConnectionState => _connectionState;

        private void _transport_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // The state is stored before handlers run, so ConnectionState already shows the new
            // value inside them.
            _connectionState = e.ConnectionState;
            // Subscribers run on the thread pool so the transport's raising thread does not wait
            // on them. Handlers for successive changes may therefore run concurrently or out of
            // order.
            Task.Run(() =>
            {
                _connectionChanged?.Invoke(this, e);
            });
        }

        // These properties are the entrypoints for the respective domains of this NuGet package's API.
        // Note that they lazy-load what they actually request.

        /// <summary>
        /// I/O System subset of the API.
        /// </summary>
        public IoSystemDomain IoSystem => _ioSystemDomain.Value;

        /// <summary>
        /// Paint subset of the API.
        /// </summary>
        public PaintDomain Paint => _paintDomain.Value;

        /// <summary>
        /// RAPID subset of the API. Among other things, it gives you full access to the mastership API.
        /// </summary>
        public RapidDomain Rapid => _rapidDomain.Value;

        /// <summary>
        /// Mastership subset of the API (cfg, motion and rapid mastership).
        /// </summary>
        public MastershipDomain Mastership => _mastershipDomain.Value;

        /// <summary>
        /// Occurs when the connection status with the controller changes.
        /// </summary>
        private event EventHandler<ConnectionChangedEventArgs> _connectionChanged;
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged
        {
            add
            {
                // The transport handler is attached only for the first subscriber, so it is never
                // registered twice and each change is forwarded once.
                if (_connectionChanged == null || _connectionChanged.GetInvocationList().Count() == 0)
                {
                    _connectionChanged += value;
                    _transport.ConnectionChanged += _transport_ConnectionChanged;
                }
                else
                {
                    _connectionChanged += value;
                }
            }
            remove
            {
                _connectionChanged -= value;
                // Removing the last subscriber leaves the delegate null, which detaches the
                // transport handler.
                if (_connectionChanged == null || _connectionChanged.GetInvocationList().Count() == 0)
                {
                    _transport.ConnectionChanged -= _transport_ConnectionChanged;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The _disposed flag and the cleared _transport make repeated Dispose calls no-ops.
            if (disposing && _transport != null)
            {
                _transport.Dispose();
                _transport = null;
            }

            _disposed = true;
        }

        /// <summary>
        /// Disposes this connection instance.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
