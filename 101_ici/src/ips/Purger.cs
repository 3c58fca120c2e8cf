/*
 * Exposes a purge status device's signals as typed properties and change events, plus two
 * PurgeSensor objects for sensors 1 and 2. The constructor only logs unless Safety reports the
 * purge as existing. In that case it waits for the main node to be online, gets the device named
 * PurgeStatus either directly or through the IPS device-creation event, binds its signals by name,
 * and builds both sensors from that same device. Each public event subscribes to its signal's
 * ValueChanged only while it has handlers. PurgeSensor binds its own signals by names built from
 * its index.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using System.Threading;
using System;

namespace ici.ips
{
    public class Purger
    {
        // Signals
        #region Signals 

        private ManualResetEvent _deviceCreated = null;

        /// <summary>
        /// Compared case-insensitively against device names in _ips_OnDeviceCreate.
        /// </summary>
        const string DEVICE_NAME = "PurgeStatus";
        /// <summary>
        /// Each stays null until InitSignals finds a signal with the matching name; the property
        /// and event of a null one throw NullReferenceException.
        /// </summary>
        Signal _sigPurged;
        Signal _sigPurgeState;
        Signal _sigErrorCode;
        Signal _sigCfgTime;
        Signal _sigPurgeTimer;
        Signal _sigDualSensor;

        /// <summary>
        /// Null when the purge does not exist or when building the sensor threw.
        /// </summary>
        public PurgeSensor PurgeSensor1 { get; private set; }
        public PurgeSensor PurgeSensor2 { get; private set; }
        #endregion // Signals

        #region fields
        IPS _ips = null;
        #endregion

        #region constructors and destructor
        public Purger(IPS ips)
        {
            _ips = ips;
            // Each read of IsPurgeExisting sends a command; Unknown and False both take the else
            // branch.
            if(this.IsPurgeExisting == Existing.True)
            {
                _deviceCreated = new ManualResetEvent(false);
                // Create IPS device
                try { this.InitDevice(); }
                catch(Exception e) { Log.Exception(e); }
                // Create IPS signals
                try { this.InitSignals(); }
                catch(Exception e) { Log.Exception(e); }

                // Each step has its own try/catch, so a failure is logged and the later steps
                // still run. The sensors read Device.Signals, so they depend on InitDevice having
                // set Device.
                try { PurgeSensor1 = new PurgeSensor(this, 1); }
                catch(Exception e) { Log.Exception(e); }
                try { PurgeSensor2 = new PurgeSensor(this, 2); }
                catch(Exception e) { Log.Exception(e); }
            }
            else
            {
                // Reads IsPurgeExisting again, so the logged value comes from a second query.
                Log.Msg(Log.Severity.Info, "No purge exists! IsPurgeExisting returned: " + this.IsPurgeExisting.ToString());
            }
        }
        #endregion

        #region methods
        public Existing IsPurgeExisting
        {
            get { return Safety.IsPurgeExisting(_ips.MainNode); } 
        }

        /// <summary>
        /// Set only by _ips_OnDeviceCreate; null until a PurgeStatus device is seen.
        /// </summary>
        internal Device Device 
        { 
            get; 
            set; 
        }
        private void InitDevice()
        {
            try
            {
                // Polls once a second. The break fires when attempts reaches 11, so after about 11
                // seconds it logs an error and carries on anyway.
                int attempts = 0;
                while (_ips.MainNode.State.Equals(NodeState.Online) == false)
                {
                    Thread.Sleep(1000);
                    attempts++;
                    if (10 < attempts)
                    {
                        Log.Msg(Log.Severity.Error, "Purger IPS not online, from (_ips.MainNode.State.Equals(NodeState.Online) == false)");
                        break;
                    }
                    Log.Msg(Log.Severity.Debug, "Purger IPS not online, ");
                }

                // Subscribing before the direct call means a device created in between is still
                // caught by the event; the direct call covers a device that already exists. A null
                // from GetDevice is ignored by the handler.
                _ips.OnDeviceCreate += _ips_OnDeviceCreate;
                _ips_OnDeviceCreate( _ips.GetDevice(DEVICE_NAME) );
                // Waits up to 30 s. On timeout only a debug message is logged, and Device may stay
                // null.
                if (_deviceCreated.WaitOne(30000, false) == false)
                {
                    Log.Msg(Log.Severity.Debug, "Purger:: _deviceCreated waitone timeout");
                }
            }
            catch(Exception e)
            {
                Log.Exception(e);
            }
            finally
            {
                // Unsubscribed in finally, so the handler never outlives initialisation, even when
                // an exception is thrown.
                _ips.OnDeviceCreate -= _ips_OnDeviceCreate;
            }

        }
        private void _ips_OnDeviceCreate(Device dev) 
        {
            // Null devices and devices with other names are ignored. Each matching device
            // overwrites Device and sets the event that InitDevice waits on.
            if (dev != null && dev.Name.Equals(DEVICE_NAME, StringComparison.OrdinalIgnoreCase))
            {
                Log.Msg(Log.Severity.Debug, string.Format("Purger:: _ips_OnDeviceCreate : {0}", dev.ToString()));
                Device = dev;

                _deviceCreated.Set();
            }
        }
        #endregion // Methods
    
        #region On changed signal event section

        /// <summary>
        /// The single-argument form carries only the new value and is the type of every event
        /// below.
        /// </summary>
        public delegate void Handler<TValue>(TValue value);
        public delegate void Handler<TSender, TValue>(TSender sender, TValue value);

        #region PurgedChanged

        /// <summary>
        /// Backing delegate for PurgedChanged. While it is null, this object is not subscribed to
        /// _sigPurged, so the signal only counts it as a subscriber while someone listens.
        /// </summary>
        private event Handler<bool> _purgedChanged;
        public event Handler<bool> PurgedChanged 
        {
            add 
            {
                // The handler is added before the signal subscription on purpose. Subscribing goes
                // through Signal.ValueChanged, whose base adder calls _sigPurged_ValueChanged at
                // once, so the new handler immediately receives the current value.
                if (_purgedChanged == null)
                {
                    _purgedChanged += value;
                    _sigPurged.ValueChanged += _sigPurged_ValueChanged;
                }
                else
                {
                    // Pushes the current value by invoking the whole delegate, so every existing
                    // handler is called again, not just the new one.
                    _purgedChanged += value;
                    _purgedChanged(Purged);
                }
            }
            remove
            {
                _purgedChanged -= value;

                // When the last handler is gone, this object unhooks from the signal so the signal
                // no longer has it as a change handler.
                if (_purgedChanged == null)
                {
                    _sigPurged.ValueChanged -= _sigPurged_ValueChanged;
                }
            }
        }
        /// <summary>
        /// Runs on every signal update and once when the subscription is made; the value is unboxed
        /// as bool.
        /// </summary>
        private void _sigPurged_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_purgedChanged != null)
            {
                _purgedChanged((bool)sender.Value);
            }
        }
        #endregion // PurgedChanged

        #region PurgeStateChanged

        private event Handler<PurgeState> _purgeStateChanged;
        /// <summary>
        /// Same pattern as PurgedChanged, applied to the purge state signal.
        /// </summary>
        public event Handler<PurgeState> PurgeStateChanged
        {
            add
            {
                if (_purgeStateChanged == null)
                {
                    _purgeStateChanged += value;
                    _sigPurgeState.ValueChanged += _sigPurgeState_ValueChanged;
                }
                else
                {
                    _purgeStateChanged += value;
                    _purgeStateChanged(this.PurgeState);
                }
            }
            remove
            {
                _purgeStateChanged -= value;

                if (_purgeStateChanged == null)
                {
                    _sigPurgeState.ValueChanged -= _sigPurgeState_ValueChanged;
                }
            }
        }
        private void _sigPurgeState_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_purgeStateChanged != null)
            {
                // Reads the field rather than sender, which is the same signal object, and casts
                // its value to PurgeState.
                _purgeStateChanged((PurgeState)_sigPurgeState.Value);
            }
        }
        #endregion // PurgeStateChanged
        #region ErrorCodeChanged

        private event Handler<int> _errorCodeChanged;
        /// <summary>
        /// Same pattern as PurgedChanged; the value is unboxed as int, so the signal must hold a
        /// boxed Int32.
        /// </summary>
        public event Handler<int> ErrorCodeChanged 
        {
            add 
            {
                if (_errorCodeChanged == null)
                {
                    _errorCodeChanged += value;
                    _sigErrorCode.ValueChanged += _sigErrorCode_ValueChanged;
                }
                else 
                {
                    _errorCodeChanged += value;
                    _errorCodeChanged(this.ErrorCode);
                }
            }
            remove 
            {
                _errorCodeChanged -= value;

                if (_errorCodeChanged == null)
                {
                     _sigErrorCode.ValueChanged -= _sigErrorCode_ValueChanged;
                }
            }
        }
        private void _sigErrorCode_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_errorCodeChanged != null)
            {
                _errorCodeChanged((int)sender.Value);
            }
        }
        #endregion // ErrorCodeChanged
        #region CfgTimeChanged

        private event Handler<int> _cfgTimeChanged;
        /// <summary>
        /// Same pattern as PurgedChanged, applied to the configured-time signal with an int value.
        /// </summary>
        public event Handler<int> CfgTimeChanged 
        {
            add 
            {
                if (_cfgTimeChanged == null)
                {
                    _cfgTimeChanged += value;
                    _sigCfgTime.ValueChanged += _cfgTime_ValueChanged;
                }
                else
                {
                    _cfgTimeChanged += value;
                    _cfgTimeChanged(this.CfgTime);
                }
            }
            remove 
            {
                _cfgTimeChanged -= value;

                if (_cfgTimeChanged == null)
                {
                    _sigCfgTime.ValueChanged -= _cfgTime_ValueChanged;
                }
            
            }
        }
        private void _cfgTime_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_cfgTimeChanged != null)
            {
                _cfgTimeChanged((int)sender.Value);
            }

        }
        #endregion // CfgTimeChanged
        #region PurgeTimerChanged

        private event Handler<int> _purgeTimerChanged;
        /// <summary>
        /// Same pattern as PurgedChanged, applied to the purge timer signal with an int value.
        /// </summary>
        public event Handler<int> PurgeTimerChanged
        {
            add
            {
                if (_purgeTimerChanged == null)
                {
                    _purgeTimerChanged += value;
                    _sigPurgeTimer.ValueChanged += _sigPurgeTimer_ValueChanged;
                }
                else
                {
                    _purgeTimerChanged += value;
                    _purgeTimerChanged(this.PurgeTimer);
                }
            }
            remove
            {
                _purgeTimerChanged -= value;

                if (_purgeTimerChanged == null)
                {
                    _sigPurgeTimer.ValueChanged -= _sigPurgeTimer_ValueChanged;
                }
            }
        }
        private void _sigPurgeTimer_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_purgeTimerChanged != null)
            {
                _purgeTimerChanged((int)sender.Value);
            }
        }
        #endregion // PurgeTimerChanged
        #region DualSensorChanged

        private event Handler<bool> _dualSensorChanged;
        /// <summary>
        /// Same pattern as PurgedChanged, applied to the dual-sensor flag with a bool value.
        /// </summary>
        public event Handler<bool> DualSensorChanged
        {
            add
            {
                if (_dualSensorChanged == null)
                {
                    _dualSensorChanged += value;
                    _sigDualSensor.ValueChanged += _sigDualSensor_ValueChanged;
                }
                else
                {
                    _dualSensorChanged += value;
                    _dualSensorChanged(this.DualSensor);
                }
            }
            remove
            {
                _dualSensorChanged -= value;

                if (_dualSensorChanged == null)
                {
                    _sigDualSensor.ValueChanged -= _sigDualSensor_ValueChanged;
                }
            }
        }
        private void _sigDualSensor_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_dualSensorChanged != null)
            {
                _dualSensorChanged((bool)sender.Value);
            }
        }
        #endregion // DualSensorChanged

        #endregion // On changed event section

        #region Signal properties
        /// <summary>
        /// Gets or Sets the value "purged ok"
        /// </summary>
        public bool Purged
        {
            get
            {
                // Reading Value may query the device when the signal has no subscribers and its
                // cached value is more than a second old.
                return (bool)_sigPurged.Value;
            }
            private set
            {
                // Writes through to the device; the signal's cached value is not changed by this
                // call.
                _sigPurged.Value = value;
            }
        }
        /// <summary>
        /// Gets or Sets the value "purge state"
        /// </summary>
        public PurgeState PurgeState
        {
            get
            {
                return (PurgeState)_sigPurgeState.Value;
            }
            private set
            {
                // PurgeState is written as its int value, the same form the getter casts back.
                _sigPurgeState.Value = (int)value;
            }
        }
        /// <summary>
        /// Gets or Sets the value "errorcode"
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return (int)_sigErrorCode.Value;
            }
            // Public setter, unlike Purged, PurgeState and DualSensor, whose setters are private.
            set
            {
                _sigErrorCode.Value = value;
            }
        }
        /// <summary>
        /// Gets or Sets the value "configured time"
        /// </summary>
        public int CfgTime
        {
            get
            {
                return (int)_sigCfgTime.Value;
            }
            set
            {
                _sigCfgTime.Value = value;
            }
        }
        /// <summary>
        /// Gets or Sets the value "purge timer"
        /// </summary>
        public int PurgeTimer
        {
            get
            {
                return (int)_sigPurgeTimer.Value;
            }
            set
            {
                _sigPurgeTimer.Value = value;
            }
        }
        /// <summary>
        /// Gets or Sets the value "dual sensor or single sensor"
        /// </summary>
        public bool DualSensor
        {
            get
            {
                return (bool)_sigDualSensor.Value;
            }
            private set
            {
                _sigDualSensor.Value = value;
            }
        }
        #endregion // Signal properties

        #region Internal methods

        private void InitSignals()
        {
            // Throws when Device is null. Matching is exact and case-sensitive: signals with other
            // names are skipped, and a repeated name overwrites the earlier match.
            foreach (Signal item in this.Device.Signals)
            {
                switch (item.Name)
                {
                    case "PURGED_OK":
                        _sigPurged = item;
                        break;

                    case "PurgeState":
                        _sigPurgeState = item;
                        break;

                    case "ErrorCode":
                        _sigErrorCode = item;
                        break;

                    case "CfgTime":
                        _sigCfgTime = item;
                        break;

                    case "PurgeTimer":
                        _sigPurgeTimer = item;
                        break;

                    case "DUAL_SENSOR":
                        _sigDualSensor = item;
                        break;

                    default:
                        break;
                }
            }
        }

        #endregion // Internal methods
    }

    /// <summary>
    /// Per-sensor view on the purger's device: binds four signals whose names contain the sensor
    /// index and wraps them with the same lazy-subscription events Purger uses.
    /// </summary>
    public class PurgeSensor
    {
        #region fields
        readonly Purger _purger = null;

        Signal _sigMax;
        Signal _sigMin;
        Signal _sigFlow;
        Signal _sigStatus;
        #endregion // fields

        #region constructors and destructor
        public PurgeSensor(Purger purger, int index)
        {
            _purger = purger;
            this.Index = index;

            // Runs in the constructor, so the purger's Device must already be set or this throws.
            this.InitSignals();
        }
        #endregion


        public int Index { get; private set; }

        #region On changed signal event section
        /// <summary>
        /// Despite the type parameter's name, the argument passed is the new value, not a sender.
        /// </summary>
        public delegate void Handler<TSender>(TSender sender);

        #region Max

        private event Handler<bool> _maxChanged;
        public event Handler<bool> MaxChanged
        {
            add
            {
                // Same pattern as Purger.PurgedChanged: handlers are added before the signal
                // subscription so its immediate callback reaches them, and later additions
                // re-notify every handler.
                if (_maxChanged == null)
                {
                    _maxChanged += value;
                    _sigMax.ValueChanged += _sigMax_ValueChanged;
                }
                else
                {
                    _maxChanged += value;
                    _maxChanged(this.Max);
                }
            }
            remove
            {
                _maxChanged -= value;

                if (_maxChanged == null)
                {
                    _sigMax.ValueChanged -= _sigMax_ValueChanged;
                }
            }
        }
        private void _sigMax_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_maxChanged != null)
            {
                _maxChanged((bool)sender.Value);
            }
        }
        #endregion // Max
        #region Min

        /// <summary>
        /// Same pattern as MaxChanged, applied to the min-point signal.
        /// </summary>
        private event Handler<bool> _minChanged;
        public event Handler<bool> MinChanged
        {
            add
            {
                if (_minChanged == null)
                {
                    _minChanged += value;
                    _sigMin.ValueChanged += _sigMin_ValueChanged;
                }
                else
                {
                    _minChanged += value;
                    _minChanged(this.Min);
                }
            }
            remove
            {
                _minChanged -= value;

                if (_minChanged == null)
                {
                    _sigMin.ValueChanged -= _sigMin_ValueChanged;
                }
            }
        }
        private void _sigMin_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_minChanged != null)
            {
                _minChanged((bool)sender.Value);
            }
        }
        #endregion // Min
        #region Flow

        /// <summary>
        /// Same pattern as MaxChanged, applied to the flow signal.
        /// </summary>
        private event Handler<bool> _flowChanged;
        public event Handler<bool> FlowChanged
        {
            add
            {
                if (_flowChanged == null)
                {
                    _flowChanged += value;
                    _sigFlow.ValueChanged += _sigFlow_ValueChanged;
                }
                else
                {
                    _flowChanged += value;
                    _flowChanged(this.Flow);
                }
            }
            remove
            {
                _flowChanged -= value;

                if (_flowChanged == null)
                {
                    _sigFlow.ValueChanged -= _sigFlow_ValueChanged;
                }
            }
        }
        private void _sigFlow_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_flowChanged != null)
            {
                _flowChanged((bool)sender.Value);
            }
        }
        #endregion // Flow
        #region Status

        private event Handler<Status> _statusChanged;
        public event Handler<Status> StatusChanged
        {
            add
            {
                // Same pattern as MaxChanged, but the bool signal is reported as a Status value.
                if (_statusChanged == null)
                {
                    _statusChanged += value;
                    _sigStatus.ValueChanged += _sigStatus_ValueChanged;
                }
                else
                {
                    _statusChanged += value;
                    _statusChanged(this.Status);
                }
            }
            remove
            {
                _statusChanged -= value;

                if (_statusChanged == null)
                {
                    _sigStatus.ValueChanged -= _sigStatus_ValueChanged;
                }
            }
        }
        private void _sigStatus_ValueChanged(SignalBase sender) 
        {
            if (sender == null)
                return;

            if (_statusChanged != null)
            {
                // true maps to OK and false to NotOK, the same mapping the Status property uses.
                if ((bool)sender.Value)
                    _statusChanged(Status.OK);
                else
                    _statusChanged(Status.NotOK);
            }
        }
        #endregion // Status

        #endregion // On changed event section

        #region Signal properties

        /// <summary>
        /// Gets the state of max point for the purge sensor
        /// </summary>
        public bool Max
        {
            get 
            {
                return (bool)_sigMax.Value; 
            }
            private set
            {
                _sigMax.Value = value;
            }
        }
        /// <summary>
        /// Gets the state of min point for the purge sensor
        /// </summary>
        public bool Min
        {
            get 
            { 
                return (bool)_sigMin.Value; 
            }
            private set
            {
                _sigMin.Value = value;
            }
        }
        /// <summary>
        /// Gets the state of flow for the purge sensor
        /// </summary>
        public bool Flow
        {
            get 
            { 
                return (bool)_sigFlow.Value; 
            }
            private set
            {
                _sigFlow.Value = value;
            }
        }

        /// <summary>
        /// Gets the state : ok/not_ok
        /// </summary>
        public Status Status
        {
            get 
            {
                if((bool)_sigStatus.Value)
                    return Status.OK;

                return Status.NotOK; 
            }
            private set
            {
                // Stored as a bool: OK becomes true, and any other Status becomes false.
                _sigStatus.Value = value == Status.OK ? true : false;
            }
        }
        #endregion // Signal properties

        /// <summary>
        /// For Index 2 it looks for 2P1MAX, 2P2MIN, 2P3FLOW and Purge_sensor2_ok, matched
        /// case-sensitively. Each slot keeps its first match, and continue skips the remaining
        /// tests once a signal is taken.
        /// </summary>
        private void InitSignals()
        {
            foreach (Signal item in _purger.Device.Signals)
            {
                if (null == _sigMax)
                {
                    if (item.Name.Equals(string.Format("{0}P1MAX", Index.ToString())))
                    {
                        _sigMax = item; continue;
                    }
                }
                if(null == _sigMin)
                {
                    if (item.Name.Equals(string.Format("{0}P2MIN", Index.ToString())))
                    {
                        _sigMin = item; continue;
                    }
                }
                if (null == _sigFlow)
                {
                    if (item.Name.Equals(string.Format("{0}P3FLOW", Index.ToString())))
                    {
                        _sigFlow = item; continue;
                    }
                }
                if (null == _sigStatus)
                {
                    if (item.Name.Equals(string.Format("Purge_sensor{0}_ok", Index.ToString())))
                    {
                        _sigStatus = item; continue;
                    }
                }
            }
        }
    }

}
