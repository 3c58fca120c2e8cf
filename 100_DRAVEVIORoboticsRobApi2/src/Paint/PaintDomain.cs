using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// A class providing properties and methods for the 'paint' domain in RobAp2. Use this class to 
    /// access resources in this domain.
    /// </summary>
    public class PaintDomain
    {
        /// <summary>
        /// Every resource below is wrapped in a thread-safe Lazy, so nothing is fetched or built
        /// until its property is first read, and concurrent first reads build it only once.
        /// </summary>
        RwsTransport _transport = null;
        System.Lazy<Queue> _queue = null;
        System.Lazy<IpsIp> _ipsIp = null;
        System.Lazy<Command> _command = null;
        System.Lazy<McEngineState> _mcEngineState = null;
        System.Lazy<Cavity> _cavity = null;
        System.Lazy<Cyclestate> _cyclestate = null;
        System.Lazy<Robotstate> _robotstate = null;
        System.Lazy<CycleLog> _cycleLog = null;

        RobApi2Connection _connection = null;

        /// <summary>
        /// Constructor. Do NOT instantiate this class directly! Use Connection.Paint property.
        /// </summary>
        /// <param name="transport"></param>
        /// <param name="connection"></param>
        internal PaintDomain(RwsTransport transport, RobApi2Connection connection)
        {
            _connection = connection;
            _transport = transport;

            // The second argument true selects ExecutionAndPublication mode: one factory run per
            // resource even under races. If a factory throws, Lazy caches that exception and
            // rethrows it on every later read of Value.
            _queue = new System.Lazy<Queue>(SetupQueue, true);
            _ipsIp = new System.Lazy<IpsIp>(SetupIps, true);
            _command = new System.Lazy<Command>(SetupCommand, true);
            _mcEngineState = new System.Lazy<McEngineState>(SetupMcEngineState, true);
            _cavity = new System.Lazy<Cavity>(SetupCavity, true);
            _cyclestate = new System.Lazy<Cyclestate>(SetupCyclestate, true);
            _robotstate = new System.Lazy<Robotstate>(SetupRobotstate, true);
            _cycleLog = new System.Lazy<CycleLog>(SetupCycleLog, true);
        }

        /// <summary>
        /// All Setup methods log a construction failure and rethrow it unchanged, so callers see
        /// the original exception while the log keeps a record.
        /// </summary>
        private CycleLog SetupCycleLog()
        {
            try
            {
                return new CycleLog(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the connection. Same as the connection class that opens this domain.
        /// </summary>
        internal RobApi2Connection Connection
        {
            get
            {
                return _connection;
            }
		}

        Queue SetupQueue()
        {
            try
            {
                return new Queue(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        Robotstate SetupRobotstate()
        {
            try
            {
                return new Robotstate(_transport, _connection);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        Cyclestate SetupCyclestate()
        {
            try
            {
                return new Cyclestate(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }


        IpsIp SetupIps()
        {
            try
            {
                return new IpsIp(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        Command SetupCommand()
        {
            try
            {
                return new Command(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }


        McEngineState SetupMcEngineState()
        {
            try
            {
                return new McEngineState(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        Cavity SetupCavity()
        {
            try
            {
                return new Cavity(_transport);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the HttpTransport object associated to this class. Internal use only.
        /// </summary>
        internal RwsTransport Transport
        {
            get
            {
                return this._transport;
            }
        }
      
		
		/// <summary>
        /// A class providing resources in the 'paint/command' level up in the rws api tree.
        /// </summary>
        public Command Command
        {
            // The first read builds the Command through SetupCommand. Any exception from that
            // build is cached and rethrown on every later read.
            get
            {
                return _command.Value;
            }
        }

        /// <summary>
        /// A class providing resources in the 'paint/queue' level up in the rws api tree.
        /// </summary>
        public Queue JobQueue
        {
            get
            {
                return _queue.Value;
            }
        }


        /// <summary>
		/// A class providing resources in the 'paint/ips-ip' level up in the rws api tree.
		/// </summary>
		public IpsIp IpsIpAddress
        {
            get
            {
                return _ipsIp.Value;
            }
        }


        /// <summary>
		/// A class providing resources in the 'paint/mc-engine-state' level up in the rws api tree.
		/// </summary>
		public McEngineState McEngineState
        {
            get
            {
                return _mcEngineState.Value;
            }
        }

        /// <summary>
		/// A class providing resources in the 'paint/cavity' level up in the rws api tree.
		/// </summary>
		public Cavity Cavity
        {
            get
            {
                return _cavity.Value;
            }
        }

        /// <summary>
		/// A class providing resources in the 'paint/cyclestate' level up in the rws api tree.
		/// </summary>
		public Cyclestate CycleState
        {
            get
            {
                return _cyclestate.Value;
            }
        }

        /// <summary>
		/// A class providing resources in the 'paint/robotstate' level up in the rws api tree.
		/// </summary>
		public Robotstate RobotState
        {
            // Robotstate reaches back through the connection to Paint.CycleState and Rapid, so it
            // relies on the connection exposing this same domain.
            get
            {
                return _robotstate.Value;
            }
        }

        /// <summary>
        /// A class providing resources in the 'paint/cycle-log' level up in the rws api tree.
        /// </summary>
        public CycleLog CycleLog
        {
            get
            {
                return _cycleLog.Value;
            }
        }

    }
}
