/*
 * Reports the live process state of one paint cabinet by combining three sources: four digital I/O
 * tags polled through the controller's data server, material-change engine and robot states pushed
 * from the RobApi2 connection, and plant objects (paint module, machine IPS, job queue) read on
 * demand. The constructor sets up the I/O group synchronously, but it attaches the push handlers
 * on a background task, so the two cached states keep their initial values until the first change
 * arrives. Each pushed change overwrites its cached field and then raises StateChanged and
 * OperationModeChanged with the property name and the new value. Getters that read tags or plant
 * objects catch and log failures and return a neutral value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    public class ProcessStatus : IProcessStatus
    {
        /// <summary>
        /// Raised, together with OperationModeChanged, after each McEngineState or RobotState
        /// change has been stored, carrying the property name and the new value.
        /// </summary>
        public event EventHandler<ProcessStatusEventArgs> StateChanged;
        public event EventHandler<ProcessStatusEventArgs> ConnectionModeChanged;
        public event EventHandler<ProcessStatusEventArgs> JobQueueStateChanged;
        public event EventHandler<ProcessStatusEventArgs> OperationModeChanged;

        /// <summary>
        /// Stays null if SetupIOSignals throws before creating it, and any tag not yet added when
        /// an exception occurs stays null too; the Boolean getters turn the resulting read failure
        /// into a logged false.
        /// </summary>
        private IDataServerGroup _controllerProcessStatusGroup = null;
        private IDataServerTag _robotHomePos = null;
        private IDataServerTag _robotMTRLCHANGEPOS = null;
        private IDataServerTag _robotError = null;
        private IDataServerTag _robotMtrlError = null;
        /// <summary>
        /// Signal paths passed to AddTag; each Boolean getter treats a tag value of exactly 1 as
        /// true.
        /// </summary>
        private string ROBOT_HOMEPOS = "IO.Digital.doHomePos";
        private string ROBOT_MTRLCHANGEPOS = "IO.Digital.doMtrlChangePos";
        private string ROBOT_ROBOTERROR = "IO.Output.RobotError";
        private string ROBOT_MTRLERROR = "IO.Output.MtrlSupplyError";


        private IPaint _paint = null;
        private RW6Controller _controller = null;
        private IMachine _machine = null;
        /// <summary>
        /// Holds default(Status) until the first RobotState change is received.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Status _robotStatus;
        /// <summary>
        /// -1 marks that no McEngineState has been received yet; because ProcessState adds 1 before
        /// switching, this initial value maps to RapidState.Execute.
        /// </summary>
        private MaterialChangeState _materialChangeState = (MaterialChangeState)(-1);
        
        #region  public ProcessStatus(IMachine m, IPaint p, RW6Controller c)

        /// <summary>
        /// ProcessStatus constructor.
        /// </summary>
        /// <param name="paint">The plant module (Paint instance).</param>
        /// <param name="controller">An DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.RW6Controller object representing the controller to communicate with.</param>
        /// <param name="machine">The machine holding the applicators.</param>
        public ProcessStatus(IPaint paint, RW6Controller controller, IMachine machine)
        {
            _paint = paint;
            _controller = controller;
            _machine = machine;
            // Runs synchronously, so the tags exist when the constructor returns; failures are
            // logged, not rethrown.
            SetupIOSignals();

            // Handler registration is async and not awaited, so the constructor returns before the
            // subscriptions are in place and the cached states may keep their initial values for a
            // while.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await _controller.RobApi2Connection.Paint.McEngineState.AddHandlerToChangedEvent(McEngineStateChanged);
                await _controller.RobApi2Connection.Paint.RobotState.AddHandlerToChangedEvent(RobotStateChanged);
            }
            );
        }

        private void SetupIOSignals()
        {
            try
            {
                //Group for different values, update rate etc for the group, update status etc
                _controllerProcessStatusGroup = _controller.DataServer.AddServerGroup("controllerProcessStatusGroup");
                _controllerProcessStatusGroup.UpdateRate = 250;
                _controllerProcessStatusGroup.Active = true;

                // These tags are later read through Value by RobotError, ProcessError,
                // HomePosition and MaterialChangePosition.
                _robotHomePos = _controllerProcessStatusGroup.AddTag(ROBOT_HOMEPOS);
                _robotMTRLCHANGEPOS = _controllerProcessStatusGroup.AddTag(ROBOT_MTRLCHANGEPOS);
                _robotError = _controllerProcessStatusGroup.AddTag(ROBOT_ROBOTERROR);
                _robotMtrlError = _controllerProcessStatusGroup.AddTag(ROBOT_MTRLERROR);
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        #endregion

        #region McEngineStateChanged
        void McEngineStateChanged(object sender, DRAVEVIO.Robotics.RobApi2.Paint.McEngineStateChangedEventArgs e)
        {
            // Converts by enum member name, not by number, so the RobApi2 state and
            // MaterialChangeState must share member names; a name missing from MaterialChangeState
            // makes Enum.Parse throw, and then no events are raised.
            _materialChangeState = (MaterialChangeState)Enum.Parse(typeof(MaterialChangeState), e.State.ToString());
            // The field is set before both events fire, so handlers that read MaterialChangeState
            // or ProcessState see the new value.
            FireStateChangedEvent("McEngineState", _materialChangeState);
            FireOperationModeChangedEvent("McEngineState", _materialChangeState);
        }
        #endregion

        #region RobotStateChanged
        void RobotStateChanged(object sender, DRAVEVIO.Robotics.RobApi2.Paint.RobotStateChangedEventArgs e)
        {
            // Same name-based conversion as for the engine state, here into the plugin's Status
            // enum.
            _robotStatus = (PluginAPI.Process.Paint.Status)Enum.Parse(typeof(PluginAPI.Process.Paint.Status), e.State.ToString());
            FireStateChangedEvent("RobotStatus", _robotStatus);
            FireOperationModeChangedEvent("RobotStatus", _robotStatus);
        }
        #endregion
        /// <summary>
        /// Shortcut to the controller's lazily created, shared connection.
        /// </summary>
        private DRAVEVIO.Robotics.RobApi2.RobApi2Connection RobApi2Connection
        {
            get
            {
                return _controller.RobApi2Connection;
            }
        }

        #region Brush and cavity
        /// <summary>
        /// Created on the first IPS signal read and then reused; _ipsTags caches one tag per signal
        /// name, so later reads of the same signal add no new tag.
        /// </summary>
        private IDataServerGroup _ipsGroup;
        private readonly Dictionary<string, IDataServerTag> _ipsTags = new Dictionary<string, IDataServerTag>();

        public int BrushNumber
        {
            // Reads the brush number from the machine's IPS; 0 means there is no IPS or no value
            // yet, and -1 means the read failed.
            get { return GetIpsSignalValue("ObjectModel.A1Brush.Signal.Number"); }
        }

        public int BrushTable
        {
            get { return GetIpsSignalValue("ObjectModel.A1Brush.Signal.Table"); }
        }

        /// <summary>
        /// The first cavity whose state sorts below NotChanged, else the state of cavity 0; Unknown
        /// without a material change or cavities.
        /// </summary>
        public CavityState CavityState
        {
            get
            {
                // Guards each link, so a missing material change or an empty cavity list yields
                // UNKNOWN instead of throwing.
                if (_paint.MaterialChange != null && _paint.MaterialChange.Cavities != null && _paint.MaterialChange.Cavities.Count > 0)
                {
                    foreach (ICavity cavity in _paint.MaterialChange.Cavities)
                    {
                        // Compares enum values numerically: the first cavity in list order whose
                        // state sorts below UNKNOWN wins; if none does, cavity 0 is reported,
                        // whose state is then UNKNOWN or higher.
                        if (cavity.State < CavityState.UNKNOWN)
                        {
                            return cavity.State;
                        }
                    }
                    return _paint.MaterialChange.Cavities[0].State;
                }
                return CavityState.UNKNOWN;
            }
        }

        /// <summary>The value of an IPS signal of the machine, 0 without an IPS and -1 when it cannot be read.</summary>
        private int GetIpsSignalValue(string signalName)
        {
            try
            {
                // Without a machine or IPS there is nothing to read, so 0 is returned and no group
                // is created.
                if (_machine == null || _machine.IPS == null)
                {
                    return 0;
                }
                IDataServerTag tag;
                // The lock ensures that the group is created once and each signal's tag is added
                // once, even when several threads read at the same time.
                lock (_ipsTags)
                {
                    if (_ipsGroup == null)
                    {
                        // Unlike the cabinet I/O group, this group is given no update rate here.
                        _ipsGroup = _machine.IPS.DataServer.AddServerGroup("ProcessStatus");
                        _ipsGroup.Active = true;
                    }
                    if (!_ipsTags.TryGetValue(signalName, out tag))
                    {
                        tag = _ipsGroup.AddTag(signalName);
                        _ipsTags.Add(signalName, tag);
                    }
                }
                // Example: a tag value of 3 returns 3 and a null value returns 0; a value that
                // Convert.ToInt32 cannot convert throws and is reported as -1 below.
                return tag == null || tag.Value == null ? 0 : Convert.ToInt32(tag.Value);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return -1;
            }
        }
        #endregion

        #region ApplicatorState
        public bool ApplicatorExist
        {
            get
            {
                // Every applicator getter checks this first, so Applicators[0] is only indexed
                // when the list has at least one entry.
                return _machine != null && _machine.IPS != null && _machine.IPS.Applicators != null && _machine.IPS.Applicators.Count > 0;
            }
        }

        public bool ApplicatorEnable
        {
            get
            {
                // Only the first IPS applicator is reported; any further applicators are not
                // looked at here.
                return ApplicatorExist && _machine.IPS.Applicators[0].Enable;
            }
        }

        public bool ApplicatorNeedle
        {
            get
            {
                return ApplicatorExist && _machine.IPS.Applicators[0].Needle;
            }
        }

        public bool ApplicatorError
        {
            get
            {
                return ApplicatorExist && _machine.IPS.Applicators[0].Error;
            }
        }

        public bool ApplicatorConnected
        {
            get
            {
                return ApplicatorExist && _machine.IPS.Applicators[0].Connected;
            }
        }

        public bool ApplicatorHighVoltage
        {
            get
            {
                return ApplicatorExist && _machine.IPS.Applicators[0].HighVoltage;
            }
        }
        #endregion

        #region IProgram Program
        /// <summary>
        /// Returns the program in effect currently in the cabinet.
        /// <remarks><para>Returns a program with number -1 when there is no job queue.</para></remarks>
        /// </summary>
        public IProgram Program
        {
            get
            {
                if (_paint.JobQueue != null)
                {
                    return _paint.JobQueue.Program;
                }
                else
                {
                    // A new placeholder is built on every read, using the RW5 Program type.
                    return new DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5.Program(-1, null);
                }
            }
        }
        #endregion

        #region IMaterial Material
        /// <summary>
        /// Returns the material in effect currently in the cabinet.
        /// <remarks><para>Returns a material with number -1 when there is no job queue.</para></remarks>
        /// </summary>
        public IMaterial Material
        {
            get
            {
                if (_paint.JobQueue != null)
                {
                    return _paint.JobQueue.Material;
                }
                else
                {
                    return new DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5.Material(-1, "Error reading material from Controller");
                }
            }
        }
        #endregion

        #region bool MotorsOn
        public bool MotorsOn
        {
            get
            {
                // Also false when no controller is set, since ControllerState then returns
                // Unknown.
                return ControllerState == PluginAPI.Controllers.ControllerState.MotorsOn;
            }
        }
        #endregion

        #region ControllerConnMode OperationMode
        /// <summary>
        /// Returns the operation mode in effect currently in the cabinet.
        /// <remarks><para>Returns <code>ControllerMode.Unknown</code> when it cannot retrieve anything.</para></remarks>
        /// </summary>
        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ControllerMode OperationMode
        {
            get
            {
                if (_controller != null)
                    return _controller.Mode;

                return PluginAPI.Controllers.ControllerMode.Unknown;
            }
        }
        #endregion

        #region ControllerState ControllerState
        /// <summary>
        /// Returns the current <code>ControllerState</code> of the cabinet.
        /// <remarks><para>Returns <code>ControllerState.Unknown</code> when it cannot retrieve anything.</para></remarks>
        /// </summary>
        public PluginAPI.Controllers.ControllerState ControllerState
        {
            get
            {
                if (_controller != null)
                    return _controller.State;

                return PluginAPI.Controllers.ControllerState.Unknown;
            }
        }
        #endregion

        #region Boolean ReadyForProduction

        /// <summary>
        /// Returns 'true' if the cabinet is in a ready-for-production state.
        /// </summary>
        /// <remarks>
        /// <para>This method checks the process state, the applicators state and the 
        /// robot state.</para>
        /// </remarks>
        public bool ReadyForProduction
        {
            // All three must hold: ProcessState is Ready_Enable only when the engine state has
            // underlying value 0, ApplicatorState needs at least one applicator with every
            // applicator enabled, and RobotState must have been pushed as ExecutingIdle.
            get { return (ProcessState == PluginAPI.Process.Paint.RapidState.Ready_Enable) && 
                    (ApplicatorState == PluginAPI.Process.Paint.RapidState.Ready_Enable) && 
                    (RobotState == Status.ExecutingIdle); }
        }

        #endregion

        #region ApplicatorState
        public RapidState ApplicatorState
        {
            get
            {
                try
                {
                    // Reads the paint module's applicators, not the machine IPS list that the
                    // Applicator* getters use.
                    if (_paint.Applicators == null)
                        return PluginAPI.Process.Paint.RapidState.Disabled;

                    // Starting from Count > 0 makes an empty list Disabled; two applicators with
                    // one of them disabled also leave check false, giving Disabled.
                    bool check = _paint.Applicators.Count > 0;
                    foreach (PluginAPI.IPS.IApplicator app in _paint.Applicators)
                        check = check && app.Enable;

                    return check ? PluginAPI.Process.Paint.RapidState.Ready_Enable : PluginAPI.Process.Paint.RapidState.Disabled;
                }
                catch (Exception error)
                {
                    Internal.LogException(error);
                    return PluginAPI.Process.Paint.RapidState.Disabled;
                }
            }
        }


        #endregion

        #region MaterialChangeState

        public MaterialChangeState MaterialChangeState
        {
            get { return _materialChangeState; }
        } 
        #endregion

        #region RobotStatusState

        public PluginAPI.Process.Paint.Status RobotState
        {
            get { return _robotStatus; }
        }

        #endregion

        #region RobotError

        public bool RobotError
        {
            get
            {
                try
                {
                    // A null tag from a failed setup throws here and is logged as false; a null
                    // Value converts to 0, and any value other than 1, such as 0 or 2, is false.
                    return Convert.ToInt32(_robotError.Value) == 1 ? true : false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                    return false;
                }
            }

        }

        #endregion

        #region MtrlError

        public bool ProcessError
        {
            get
            {
                try
                {
                    // Same 1-means-true reading as RobotError, applied to the material supply
                    // error output.
                    return Convert.ToInt32(_robotMtrlError.Value) == 1 ? true : false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                    return false;
                }
            }

        }

        #endregion

        #region RobotHomePos

        public bool HomePosition
        {
            get
            {
                try
                {
                    // Same 1-means-true reading, applied to the home position output.
                    return Convert.ToInt32(_robotHomePos.Value) == 1 ? true : false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                    return false;
                }
            }
        }

        #endregion
        #region RobotMaterialChangePos

        public bool MaterialChangePosition
        {
            get
            {
                try
                {
                   // Same 1-means-true reading, applied to the material change position output.
                   return Convert.ToInt32(_robotMTRLCHANGEPOS.Value) == 1 ? true : false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                    return false;
                }
            }
        }

        #endregion
             
        #region ProcessState

        public RapidState ProcessState
        {
            get {
                // Shifts by one so that the initial -1 lands on case 0; for example, engine state
                // 0 gives case 1 and Ready_Enable, 8 gives case 9 and Paused, and 1 to 7 fall
                // through.
                switch ((int)MaterialChangeState + 1)
                {
                    case 0: return RapidState.Execute;
                    case 1: return RapidState.Ready_Enable;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8: break;
                    case 9: return RapidState.Paused;
                }
                // Reached for states 1 to 7 and for any value outside -1 to 8.
                return RapidState.Uninizialize;
            
            }
        }
        #endregion

        #region FireStateChangedEvent

        /// <summary>
        /// Handlers run synchronously on the thread that invoked the RobApi2 change handler.
        /// </summary>
        private void FireStateChangedEvent(string propertyName, object value)
        {
            if (StateChanged != null)
                StateChanged(this, new ProcessStatusEventArgs(propertyName, value));
        } 

        private void FireOperationModeChangedEvent(string propertyName, object value)
        {
            if (OperationModeChanged != null)
                OperationModeChanged(this, new ProcessStatusEventArgs(propertyName, value));
        } 
        #endregion
    }
}
