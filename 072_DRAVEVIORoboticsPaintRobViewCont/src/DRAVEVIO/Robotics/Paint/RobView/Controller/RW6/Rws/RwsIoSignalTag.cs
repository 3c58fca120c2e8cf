/*
 * Exposes one controller IO signal as a server tag. The base class ties each tag to its RwsServer
 * and removes it from that server on dispose. The signal tag takes the signal name from the tag
 * name and starts a lookup through the server's connection. Once the signal is found, its change
 * events update the cached value and raise data-changed notifications, and writes go straight to
 * the signal.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.IoSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws
{
    abstract internal class RwsServerTag : ServerTagBase
    {
        //reference to RwsServer
        internal RwsServer _server;
        private Timer _timer;
        private bool disposed;

        protected abstract void OnCreateTag();

        public RwsServerTag(string name, RwsServer server)
            : base(name)
        {
            _server = server;
        }

        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            else
                return "(null)";
        }

        /// <summary>
        /// Releases any timer first, then runs the derived creation step, unless the tag has been
        /// disposed.
        /// </summary>
        protected void CreateTag(object state)
        {
            if (disposed)
            {
                DisposeTimer();
                return;
            }

            DisposeTimer();
            OnCreateTag();
        }

        private void DisposeTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }


        /// <summary>
        /// After the base cleanup, takes this tag out of the owning server's tag list and releases
        /// the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            _server.RemoveTag(this);

            DisposeTimer();
        }
    }


    /// <summary>
    /// An IO Signal tag
    /// </summary>
    internal class RwsIoSignalTag : RwsServerTag
    {
        private IoSignal _ioSignal;
        private String _signalName;
        private String _signalType;
        /// <summary>
        /// Shared by the signal lookup and the change handler to throttle their exception logging.
        /// </summary>
        private int m_exceptionCount;

        internal RwsIoSignalTag(RwsServer server, string tagName)
            : base(tagName, server)
        {
            // Format of strUri expected
            // RW.IO.DI1_1 (name)
            //   or
            // RW.IO.DI.1_1 (Type.Name)

            String[] segments = tagName.Split('.');
            // For "RW.IO.DI1_1" the segments are "RW", "IO" and "DI1_1", which give type "IO" and
            // name "DI1_1". A name with fewer than three segments leaves both fields null.
            if (segments.Length >= 3)
            {
                _signalType = segments[1];
                _signalName = segments[2];
            }

            // The lookup is not awaited, so the constructor returns before the signal is found.
            // Until then Quality is Uncertain and writes only log a warning.
            CreateTag(null);
        }

        /// <summary>
        /// Requests the IOSignal from the robot controller.
        /// </summary>
        protected override void OnCreateTag()
        {
            CreateIOSignal();
        }

        public override object Value
        {
            get
            {
                return _value;
            }
            set
            {
                try
                {
                    if (_ioSignal != null)
                    {
                        object old = _value;

                        // A value that is not a string throws here. The catch logs it, and no
                        // change-log entry is written.
                        _ioSignal.Value = (string)value;

                        //log change
                        Logger.Change.LogDataChange("IRC5_"+_server.IPAddress+"@"+_server.ParentMachine.Name, Name, "IO signal was set by RobView", old, value);

                    }
                    else
                    {
                        Logger.Internal.LogWarningMessage(_server.Name, "Unable to set IOSignal '{0}' since it is null", Name);
                    }
                }
                catch (Exception e)
                {
                    Logger.Internal.LogException(e);
                }
            }
        }

        /// <summary>
        /// Does the same write as the Value setter but leaves no change-log entry.
        /// </summary>
        public override void SetValueNoChangeLogEntry(object value)
        {
            try
            {
                if (_ioSignal != null)
                {
                    _ioSignal.Value = (string)value;
                }
                else
                {
                    Logger.Internal.LogWarningMessage(_server.Name, "Unable to set IOSignal '{0}' since it is null", Name);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        public override string Unit
        {
            get
            {
                return "N/A";
            }
        }

        /// <summary>
        /// Good only while a signal is held. It reads Uncertain before the lookup succeeds and
        /// again after dispose clears the signal.
        /// </summary>
        public override TagQuality Quality
        {
            get
            {
                if (_ioSignal != null)
                    return TagQuality.Good;
                else
                    return TagQuality.Uncertain;
            }
        }

        public override TagType Type
        {
            get
            {
                return GetSignalType(_ioSignal);
            }
        }

        /// <summary>
        /// A signal type starting with "D", such as "DI" or "DO", maps to Boolean. Any other type,
        /// a null type or a null signal gives String.
        /// </summary>
        public static TagType GetSignalType(IoSignal signal)
        {
            if (signal != null && signal.Type != null)
            {
                if (signal.Type.StartsWith("D"))
                {
                    return TagType.Boolean;
                }
            }

            return TagType.String;
        }

        private async Task CreateIOSignal()
        {
            try
            {
                // Once a signal is held the lookup is skipped, so a repeated call does not
                // register a second change handler.
                if (_ioSignal == null)
                {
                    IoSignal signal = await _server.Connection.IoSystem.GetIoSignalAsync(_signalName);
                    // If the controller returns no signal, nothing is stored and the tag stays
                    // Uncertain.
                    if (signal != null)
                    {
                        // Awaited: the tag shows its value and takes writes only once the controller
                        // sends the signal's changes, else a first write's change event is lost.
                        await signal.AddHandlerToChangedEvent(_ioSignal_Changed);
                        // The value is cached before _ioSignal is set, so any reader that sees the
                        // signal also sees an initial value.
                        _value = signal.Value;
                        _ioSignal = signal;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the 1st, 1001st, 2001st exception and so on, as the count before the
                // increment is 0, 1000, 2000.
                if (m_exceptionCount++ % 1000 == 0)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Runs on each change notification from the signal: it caches the new value, then notifies
        /// subscribers.
        /// </summary>
        private void _ioSignal_Changed(object sender, IoSignalChangedEventArgs e)
        {
            try
            {
                _value = e.Value;
                FireDataChanged();
            }
            catch (Exception exc)
            {
                if (m_exceptionCount++ % 1000 == 0)
                {
                    Logger.Internal.LogException(exc);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns here, so the tag is not removed from the server twice.
            if (disposed)
                return;

            if (disposing)
            {
                if (_ioSignal != null)
                {
                    _ioSignal.Changed -= _ioSignal_Changed;
                    _ioSignal = null;
                }
            }

            //tell the base class to dispose
            disposed = true;
            // The base override removes the tag from the server and releases the timer; disposed
            // is already set by then.
            base.Dispose(disposing);
        }
        private bool disposed = false;
    }
}
