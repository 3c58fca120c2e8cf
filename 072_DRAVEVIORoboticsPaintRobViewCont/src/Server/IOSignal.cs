/*
 * Exposes one controller I/O signal as a server tag, resolved from a tag name such as
 * Signal.Digital.DO_2. The constructor parses the name and starts the base class retry loop, which
 * calls OnCreateTag once the controller is connected; that call looks the signal up on the server,
 * caches its value and subscribes to its Changed event. From then on the cached value follows the
 * controller through the event handler, which raises the tag's data-changed notification, while
 * writes go straight to the signal. Dispose unsubscribes and asks the server to drop the signal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    internal class IOSignal : RABServerTag
    {
        #region construction and destruction

        internal IOSignal(RABServer server, string tagName)
            : base(tagName, server)
        {
            // Signal.{type}.{name} 
            //
            // i.e. Signal.Digital.DO_2
            string[] splittedAddress = tagName.Split(new char[] { '.' });
            // Names with fewer than three dot-separated parts leave type and name null, so the
            // later lookup is passed a null name.
            if (splittedAddress.Length >= 3)
            {
                _signalType = splittedAddress[1];
                _signalName = splittedAddress[2];
            }

            // This call comes last so both fields are set before the lookup, which can run
            // synchronously here if the controller is already connected.
            CreateTag(null);
        }
        #endregion //construction and destruction


        /// <summary>
        /// Used as callback for CreateTag
        /// </summary>
        protected override void OnCreateTag()
        {
            CreateIOSignal();
        }

        #region RobotTag Members
        private bool IsDigital()
        {
            return ( 0 == string.Compare( _signalType, "Digital", true ) )?
                true : false;
        }

        /// <summary>
        /// Get or set the value
        /// </summary>
        public override object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Writes convert any input through double to float, so true, false or "1" become 1
                // or 0 by Convert rules. The cached value is not touched here; it changes only
                // when the controller reports the change through the Changed handler.
                try
                {
                    if (_ioSignal != null)
                    {
                        // Captured before the write so the change log records both the old and the
                        // new value.
                        object oldValue = _value;

                        _ioSignal.Value = (float)System.Convert.ToDouble(value);

                        Logger.Change.LogDataChange("IRC5_" + _server.IPAddress + "@" + _server.ParentMachine.Name,
                            this.Name,
                            "IO signal was set by RobView",
                            oldValue,
                            value);
                    }
                    else
                    {
                        Logger.Internal.LogWarningMessage( _server.Name, "Unable to set IOSignal '{0}' since it is null", this.Name );
                    }
                }
                catch (ModeRejectException ex)
                {
                    // Mode rejections are reported to the operator with a hint to check the
                    // signal's access level; other failures go only to the internal log.
                    Logger.Operator.LogMessage(true, Severity.Error, _server.IPAddress, ex.Message);
                    // if you get this message then the access level is set to SYSTEM_INTERNAL in the controller
                    Logger.Operator.LogMessage(true, Severity.Error, _server.IPAddress,
                        "Check the Access Level for the I/O signal named ({0})", _ioSignal.Name);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// sets the value without firing any events or logentries.
        /// </summary>
        /// <param name="value"></param>
        public override void SetValueNoChangeLogEntry(object value)
        {
            // Same write and error handling as the Value setter, without the change log entry.
            try
            {
                if (_ioSignal != null)
                {
                    _ioSignal.Value = (float)System.Convert.ToDouble(value);
                }
                else
                {
                    Logger.Internal.LogWarningMessage( _server.Name, "Unable to set IOSignal '{0}' since it is null", this.Name );
                }
            }
            catch (ModeRejectException ex)
            {
                Logger.Operator.LogMessage(true, Severity.Error, _server.IPAddress, ex.Message);
                // if you get this message then the access level is set to SYSTEM_INTERNAL in the controller
                Logger.Operator.LogMessage(true, Severity.Error, _server.IPAddress,
                    "Check the Access Level for the I/O signal named ({0})", _ioSignal.Name);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        public override string Unit
        {
            get
            {
                return "N/A";
            }

        }

        public override TagQuality Quality
        {
            get
            {
                if (_ioSignal != null)
                {
                    SignalState state = _ioSignal.State;

                    // Any SDK quality other than Good or Bad maps to Uncertain; an unresolved
                    // signal reports Disconnected instead.
                    switch (state.Quality)
                    {
                        case SignalQuality.Good:
                            // TagQualityGood
                            return TagQuality.Good;
                        case SignalQuality.Bad:
                            // TagQualityBad
                            return TagQuality.Bad;
                        default:
                            // TagQualityUncertain
                            return TagQuality.Uncertain;
                    }
                }
                else
                {
                    // signal is null
                    return TagQuality.Disconnected;
                }
            }
        }

        public override TagType Type
        {
            get
            {
                // Reading Type before the signal is resolved reports Unknown.
                if (_ioSignal == null)
                {
                    return TagType.Unknown;
                }
                return GetSignalType( _ioSignal );
            }
        }

        #endregion

        /// <summary>
        /// Digital signals map to Boolean, analog signals to UInt and group signals to UDInt, for
        /// inputs and outputs alike; any other signal type gives Unknown.
        /// </summary>
        public static TagType GetSignalType( Signal signal )
        {
            switch( signal.Type )
            {
                case SignalType.DigitalInput:
                case SignalType.DigitalOutput:
                    return TagType.Boolean;
                case SignalType.AnalogInput:
                case SignalType.AnalogOutput:
                    return TagType.UInt;
                case SignalType.GroupInput:
                case SignalType.GroupOutput:
                    return TagType.UDInt;
                default:
                    return TagType.Unknown;
            }
        }

        private void CreateIOSignal()
        {
            try
            {
                // The signal is resolved only once, so a repeat call after success does nothing. A
                // null result leaves the tag with no signal and no subscription.
                if (_ioSignal == null)
                {
                    _ioSignal = _server.GetIoSignal( _signalName );
                    if ( _ioSignal != null )
                    {
                        // The initial value is cached before subscribing, so reads right after
                        // creation return the controller's value rather than null.
                        _value = _ioSignal.Value;
                        _ioSignal.Changed += m_IOSignal_Changed;
                    }
                }
            }
            catch (Exception ex)
            {
                // This counter is shared with the change handler and throttles logging: counts 0,
                // 1000 and 2000 are logged, so the first failure and every thousandth after it
                // appear.
                if ((m_exceptionCount++ % 1000) == 0)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(System.Exception)")]
        private void m_IOSignal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // The cached value is updated before listeners are notified, so handlers that read
                // Value see the new state.
                _value = e.NewSignalState.Value;
                FireDataChanged();
            }
            catch (Exception ex)
            {
                if ((m_exceptionCount++ % 1000) == 0)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose unsubscribing and removing the signal twice.
            if (disposed)
                return;

            if (disposing)
            {
                if (_ioSignal != null)
                {
                    _ioSignal.Changed -= m_IOSignal_Changed;
                    // The server is told to drop the signal by the same name that was used for the
                    // lookup.
                    _server.RemoveSignal(_signalName);
                    _ioSignal = null;
                }
            }
            disposed = true;
            // The base class then disposes its retry timer.
            base.Dispose(disposing);
        }
        private DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal _ioSignal;
        private string _signalName;
        private string _signalType;
        private bool disposed;
        private int m_exceptionCount;
    }
}
