/*
 * Base for server tags whose controller object can only be created while the controller is
 * connected. CreateTag retries on a one-shot 500 ms timer until the connection is up, then
 * disposes the timer and calls the subclass's OnCreateTag.
 */
using System;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    /// <summary>
    /// Base class for all RABServerTag Classes
    /// </summary>
    internal abstract class RABServerTag : ServerTagBase
    {
        internal RABServer _server;
        private Timer _timer;
        private bool disposed;

        public RABServerTag(string name, RABServer server)
            : base(name)
        {
            _server = server;
        }

        public override string ToString()
        {
            // A null value prints as "(null)", and a RAPID string prints its text rather than the
            // wrapper's own ToString.
            if (this.Value != null)
            {
                if (this.Value is DRAVEVIO.Robotics.Controllers.RapidDomain.String)
                {
                    return ((DRAVEVIO.Robotics.Controllers.RapidDomain.String)this.Value).Value;
                }
                else
                {
                    return this.Value.ToString();
                }
            }
            else
            {
                return "(null)";
            }
        }

        /// <summary>
        /// This is also the timer callback, which is why it takes a state argument; each timer run
        /// either creates the tag or rearms the same timer.
        /// </summary>
        protected void CreateTag(object state = null)
        {
            if (disposed)
            {
                //object is void
                DisposeTimer();
                return;
            }
            if (_server._IRC5Controller.Connected)
            {
                //As soon as controller is connected, create tag
                DisposeTimer();
                OnCreateTag();
                return;
            }
            // The timer is made only while no value has been cached yet; if a value exists and no
            // timer is running, a disconnected call does nothing.
            if (_value == null && _timer == null)
            {
                // first time in function, create timer
                _timer = new Timer(new TimerCallback(CreateTag), null, 500, Timeout.Infinite);
                return;
            }
            if (_timer != null)
            {
                _timer.Change(500, Timeout.Infinite);
            }
        }

        private void DisposeTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            DisposeTimer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Used as callback for CreateTag
        /// </summary>
        protected abstract void OnCreateTag();
    }
}
