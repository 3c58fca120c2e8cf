/*
 * Hands out the speed ratio, operating mode and controller state objects for one connection. Each
 * is created on first access and the same instance is reused afterwards. The creation functions
 * log any constructor exception and rethrow it.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Panel
{
    public class PanelDomain
    {
        private RwsTransport _transport;
        private RobApi2Connection _connection;
        
        private Lazy<Speedratio> _speedratio;
        private Lazy<Opmode> _opmode;
        private Lazy<Ctrlstate> _ctrlstate;

        internal PanelDomain(RwsTransport transport, RobApi2Connection connection)
        {
            _connection = connection;
            _transport = transport;
            // The true flag makes each Lazy thread-safe, so concurrent first reads still build one
            // instance. If creation throws, Lazy caches that exception and every later read
            // rethrows it.
            _speedratio = new Lazy<Speedratio>(SetupSpeedratio, true);
            _opmode = new Lazy<Opmode>(SetupOpmode, true);
            _ctrlstate = new Lazy<Ctrlstate>(SetupCtrlstate, true);
        }

        internal RobApi2Connection Connection
        {
            get { return _connection; }
        }

        private Speedratio SetupSpeedratio()
        {
            try
            {
                return new Speedratio(_transport);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        private Opmode SetupOpmode()
        {
            try
            {
                return new Opmode(_transport);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        private Ctrlstate SetupCtrlstate()
        {
            try
            {
                return new Ctrlstate(_transport);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        internal RwsTransport Transport => _transport;

        /// <summary>
        /// The first read of each property constructs its object against the shared transport.
        /// </summary>
        public Speedratio Speedratio => _speedratio.Value;
        public Opmode Opmode => _opmode.Value;
        public Ctrlstate Ctrlstate => _ctrlstate.Value;
    }
}
