/*
 * Tracks the paint process status of one machine from pushed updates and polling, and passes
 * changes on through four events that carry a property name and a value. The constructor hooks
 * machine events for IPS and controller creation and removal, creates a "ProcessStatus" data
 * server group on the IPS and on the controller, keeps their tags in two dictionaries, hooks job
 * queue changes and starts a timer. Tag changes and connection changes go out at once from their
 * handlers. Applicator, operation mode and cavity values are polled by the timer and compared with
 * cached copies. The properties read the tag dictionaries or the machine objects when asked and
 * return fixed fallback values when a source is missing or a read throws.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using RAPID = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    /// <summary>
    /// Implements IProcessStatus for the IRC5 controller. Its state can be read through the
    /// properties at any time, and listeners are told about changes through the events.
    /// </summary>
    internal class ProcessStatus : IProcessStatus
    {
        #region privates

        /// <summary>
        /// Guards only the _runing flag, so that at most one timer callback runs the polling body
        /// at a time.
        /// </summary>
        private readonly object _lockObject = new object();
        private System.Threading.Timer _timer;
        /// <summary>
        /// These five fields and _operationMode are the values CheckForUpdates saw on its last
        /// tick. They start at their defaults (false, or the enum's zero value), so the first tick
        /// raises an event for any polled value that already differs from that default.
        /// </summary>
        private CavityState _cavityState;
        private bool _applicatorConnected;
        private bool _applicatorEnable;
        private bool _applicatorError;
        private bool _applicatorHighVoltage;
        private bool _applicatorNeedle;
        private ControllerMode _operationMode;
        /// <summary>
        /// Set while a CheckForUpdates call is running, and read and written only under
        /// _lockObject.
        /// </summary>
        private bool _runing;
        private IPaint _paint;
        private IMachine _machine;
        private IRC5Controller _controller;
        /// <summary>
        /// Group created on the IPS data server for the two brush tags. It is replaced on each
        /// SetupIPSSignals call and removed by RemoveIpsSignals.
        /// </summary>
        private IDataServerGroup _ipsProcessStatusGroup;
        private IDataServerGroup _controllerProcessStatusGroup;
        /// <summary>
        /// Null until SetupIPSSignals runs, and null again after the IPS is removed.
        /// GetIpsSignalValue uses null as its cue to rebuild the signals. After RemoveIpsSignals
        /// the dictionary is empty but not null, so it is not rebuilt.
        /// </summary>
        private Dictionary<string, IDataServerTag> _ipsSignals;
        /// <summary>
        /// Controller tags keyed by their full tag path. Created once and only cleared, never
        /// replaced, so the handlers hooked to it stay valid.
        /// </summary>
        private readonly Dictionary<string, IDataServerTag> _robotSignals = new Dictionary<string, IDataServerTag>();
        /// <summary>
        /// Counts IPS group updates in which the brush table tag had bad quality. It is never
        /// reset.
        /// </summary>
        private int count;
        #region strings

        private readonly string BRUSH_TABLE = "ObjectModel.A1Brush.Signal.Table";
        private readonly string BRUSH_NUMBER = "ObjectModel.A1Brush.Signal.Number";
        private readonly string ROBOT_ROBOTSTATE = "Rapid.pnttask.global.nRobotState";
        private readonly string ROBOT_PROCESSSTATE = "Rapid.pnttask.global.nProcessState";
        private readonly string ROBOT_HOMEPOS = "IO.Digital.doHomePos";
        private readonly string ROBOT_MTRLCHANGEPOS = "IO.Digital.doMtrlChangePos";
        private readonly string ROBOT_ROBOTERROR = "IO.Output.RobotError";
        private readonly string ROBOT_MTRLERROR = "IO.Output.MtrlSupplyError";
        private readonly string ROBOT_MCSTATE = "Rapid.mctask1.mcglobal.nMCState";

        #endregion

        #endregion 

        #region ctors
        /// <summary>
        /// Steps run in order: machine create and remove hooks, then the signal groups for whatever
        /// IPS and controller already exist, then the job queue hooks, and last the timer. The
        /// timer has a due time of 0 and a period of 500 ms, so polling starts at once on a thread
        /// pool thread. An exception in any step is logged and skips the steps after it, timer
        /// included.
        /// </summary>
        internal ProcessStatus(IPaint paint, IRC5Controller controller, IMachine machine)
        {
            DateTime now = DateTime.Now;
            try
            {
                _machine = machine;
                _controller = controller;
                _paint = paint;

                SetupCreateAndRemoveEvents();
                SetupSignalsOnIpsAndController();
                SetupJobQueueEvents();

                _timer = new System.Threading.Timer(CheckForUpdates, null, 0, 500);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            Logger.Internal.LogDebugMessage("ProcessStatus", "Time in ctor " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
        }


        /// <summary>
        /// Hooks only when a job queue exists at construction time. A job queue created later is
        /// not hooked here. A null _paint makes the property access throw, and the constructor's
        /// catch handles it.
        /// </summary>
        private void SetupJobQueueEvents()
        {
            if (_paint.JobQueue != null)
            {
                _paint.JobQueue.ProgramChanged += JobQueue_ProgramChanged;
                _paint.JobQueue.MaterialChanged += JobQueue_MaterialChanged;
            }
        }

        /// <summary>
        /// Hooks all four machine events, or none of them if paint or machine is missing. Without
        /// these hooks, an IPS or controller that appears later would never get its signals set up.
        /// </summary>
        private void SetupCreateAndRemoveEvents()
        {
            if (_paint != null && _machine != null)
            {
                _machine.IPSCreated += Machine_IPSCreated;
                _machine.IPSRemoved += Machine_IPSRemoved;

                _machine.ControllerCreated += Machine_ControllerCreated;
                _machine.ControllerRemoved += Machine_ControllerRemoved;
            }
        }

        /// <summary>
        /// Builds the controller group and tags for the newly created controller through the same
        /// path the constructor uses.
        /// </summary>
        private void Machine_ControllerCreated(IMachine element, IController content)
        {
            SetupControllerSignals();
        }

        /// <summary>
        /// Clears the dictionary so that the properties reading controller tags hit a missing key
        /// and return their fallback values.
        /// </summary>
        private void Machine_ControllerRemoved(IMachine element, IController content)
        {
            _robotSignals.Clear();
        }

        /// <summary>
        /// Unhooks the connection handler only if the machine still exposes an IPS at this point.
        /// Nulling _ipsSignals lets GetIpsSignalValue rebuild the signals lazily once an IPS is
        /// present again.
        /// </summary>
        private void Machine_IPSRemoved(IMachine element, IIPS content)
        {

            if (_paint != null && _machine != null && _machine.IPS != null)
            {
                _machine.IPS.ConnectionChanged -= IPS_ConnectionChanged;
            }

            _ipsSignals = null;
        }

        /// <summary>
        /// Hooks the connection handler for the new IPS, then builds a fresh group and tag
        /// dictionary for it.
        /// </summary>
        private void Machine_IPSCreated(IMachine element, IIPS content)
        {

            if (_paint != null && _machine != null && _machine.IPS != null)
            {
                _machine.IPS.ConnectionChanged += IPS_ConnectionChanged;
            }
            SetupIPSSignals();
        }

        /// <summary>
        /// An IPS connect or disconnect is reported under the same "IPSConnected" name on both
        /// events, with the bool as the value.
        /// </summary>
        private void IPS_ConnectionChanged(IIPS ips, bool connected)
        {
            FireConnectionModeChangedEvent("IPSConnected", connected);
            FireStateChangedEvent("IPSConnected", connected);
        }

        /// <summary>
        /// Material and program changes from the job queue are raised on both StateChanged and
        /// JobQueueStateChanged.
        /// </summary>
        private void JobQueue_MaterialChanged(object sender, IMaterial value)
        {
            FireStateChangedEvent("Material", value);
            FireJobQueueStateChangedEvent("Material", value);
        }

        private void JobQueue_ProgramChanged(object sender, IProgram value)
        {
            FireStateChangedEvent("Program", value);
            FireJobQueueStateChangedEvent("Program", value);
        }

        private void JobQueue_JobQueueStateChanged(object sender, RAPID.RapidState value)
        {
            FireStateChangedEvent("Program", value);
            FireJobQueueStateChangedEvent("Program", value);
        }
        #endregion

        /// <summary>
        /// Runs during construction for an IPS and controller that exist before any create event.
        /// Signal setup runs even without an IPS, and SetupIPSSignals then does nothing but log its
        /// timing.
        /// </summary>
        private void SetupSignalsOnIpsAndController()
        {
            if (_paint != null && _machine != null && _machine.IPS != null)
            {
                _machine.IPS.ConnectionChanged += IPS_ConnectionChanged;
            }
            SetupIPSSignals();
            SetupControllerSignals();
        }

        /// <summary>
        /// Hooks the controller's state and connection events, creates the group, adds the seven
        /// tags one by one and logs how long each took, and only then sets the group active. The
        /// group is activated after all tags are added. An exception in the middle is logged and
        /// leaves the group inactive.
        /// </summary>
        private void SetupControllerSignals()
        {
            DateTime now = DateTime.Now;

            if (_machine.Controller != null)
            {
                try
                {
                    _machine.Controller.StateChanged += Controller_StateChanged;
                    _machine.Controller.ConnectionChanged += Controller_ConnectionChanged;

                    _controllerProcessStatusGroup = _machine.Controller.DataServer.AddServerGroup("ProcessStatus");
                    var start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_ROBOTSTATE);
                    Logger.Internal.LogDebugMessage("ProcessStatus",DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_ROBOTSTATE);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_PROCESSSTATE);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_PROCESSSTATE);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_HOMEPOS);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_HOMEPOS);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_MTRLCHANGEPOS);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_MTRLCHANGEPOS);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_MTRLERROR);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_MTRLERROR);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_ROBOTERROR);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_ROBOTERROR);

                    start = DateTime.Now;
                    ConnectControllerSignal(ROBOT_MCSTATE);
                    Logger.Internal.LogDebugMessage("ProcessStatus", DateTime.Now.Subtract(start).TotalMilliseconds + "msTime to create " + ROBOT_MCSTATE);

                    _controllerProcessStatusGroup.Active = true;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            Logger.Internal.LogDebugMessage("ProcessStatus", "Time to SetupControllerSignals "+DateTime.Now.Subtract(now).TotalMilliseconds+"ms");
        }

        /// <summary>
        /// Stores the tag even when AddTag returns null; the null check only skips the change
        /// handler. A tag name already in the dictionary makes Dictionary.Add throw, and the catch
        /// logs it and keeps the earlier tag. The caller then moves on to the next tag.
        /// </summary>
        private void ConnectControllerSignal(string tagName)
        {
            try
            {
                _robotSignals.Add(tagName, _controllerProcessStatusGroup.AddTag(tagName));

                if (_robotSignals[tagName] != null)
                {
                    _robotSignals[tagName].OnDataChanged += OnDataServerTagUpdate;
                }
            }
            catch(Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Creates a new dictionary before touching the data server. A failure later in the block
        /// is logged and leaves an empty, non-null dictionary, so lookups return 0 and no lazy
        /// rebuild follows. The group update handler is hooked before the tags are added, so it can
        /// watch the brush table tag's quality.
        /// </summary>
        private void SetupIPSSignals()
        {
            DateTime now = DateTime.Now;
            if (_paint != null && _machine != null && _machine.IPS != null)
            {
                try
                {
                    _ipsSignals = new Dictionary<string, IDataServerTag>();
                    _ipsProcessStatusGroup = _machine.IPS.DataServer.AddServerGroup("ProcessStatus");
                    _ipsProcessStatusGroup.OnGroupUpdate += m_ipsProcessStatusGroup_OnGroupUpdate;

                    _ipsSignals.Add(BRUSH_TABLE, _ipsProcessStatusGroup.AddTag(BRUSH_TABLE));
                    _ipsSignals.Add(BRUSH_NUMBER, _ipsProcessStatusGroup.AddTag(BRUSH_NUMBER));

                    _ipsSignals[BRUSH_TABLE].OnDataChanged += OnDataServerTagUpdate;
                    _ipsSignals[BRUSH_NUMBER].OnDataChanged += OnDataServerTagUpdate;

                    _ipsProcessStatusGroup.Active = true;
                }
                catch(Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            
           
            Logger.Internal.LogDebugMessage("ProcessStatus", "Time to SetupIPSSignals " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
        }

        /// <summary>
        /// Watches only the brush table tag. On the first update with quality other than Bad the
        /// handler unhooks itself, and the IPS signals stay. Each Bad update counts up; on the
        /// 501st, count passes 500 and the group is removed.
        /// </summary>
        private void m_ipsProcessStatusGroup_OnGroupUpdate(IDataServerGroup group)
        {
            if (_ipsSignals[BRUSH_TABLE].Quality == TagQuality.Bad)
            {
                count++;
                if (count > 500)
                {
                    RemoveIpsSignals();
                }
            }
            else
            {
                _ipsProcessStatusGroup.OnGroupUpdate -= m_ipsProcessStatusGroup_OnGroupUpdate;
            }
        }

        /// <summary>
        /// Deactivates the group before unhooking the handlers and removing tags, so that no
        /// updates arrive while it is being taken apart. The group is then removed from the IPS
        /// data server, and the emptied dictionary makes BrushNumber and BrushTable return 0.
        /// </summary>
        private void RemoveIpsSignals()
        {
             Logger.Internal.LogDebugMessage("ProcessStatus", "Removing IPS signals as they could not be found, maybe this is a dooropener");
            _ipsProcessStatusGroup.Active = false;

            _ipsSignals[BRUSH_TABLE].OnDataChanged -= OnDataServerTagUpdate;
            _ipsSignals[BRUSH_NUMBER].OnDataChanged -= OnDataServerTagUpdate;

            _ipsProcessStatusGroup.OnGroupUpdate -= m_ipsProcessStatusGroup_OnGroupUpdate;
            _ipsProcessStatusGroup.RemoveAllTags();
            _machine.IPS.DataServer.RemoveServerGroup(_ipsProcessStatusGroup);

            _ipsSignals.Clear();
        }

        /// <summary>
        /// Controller connection changes go to both StateChanged and ConnectionModeChanged as
        /// "ControllerConnected".
        /// </summary>
        private void Controller_ConnectionChanged(IController controller, bool connected)
        {
            FireStateChangedEvent("ControllerConnected", connected);
            FireConnectionModeChangedEvent("ControllerConnected", connected);
        }

        private void Controller_StateChanged(IController controller, ControllerState state)
        {
            FireStateChangedEvent("State", state);
        }

        /// <summary>
        /// Shared by every IPS and controller tag. Each change is raised on StateChanged with the
        /// full tag path as the property name. Only the material change state, robot state, robot
        /// error and process state tags are also raised on OperationModeChanged. Events are raised
        /// on the thread that delivered the tag update.
        /// </summary>
        private void OnDataServerTagUpdate(IDataServerTag tag)
        {
            FireStateChangedEvent(tag.Name,  tag.Value);

            if (tag.Name == ROBOT_MCSTATE)
            {
                FireOperationModeChangedEvent(tag.Name, tag.Value);
            }
            if (tag.Name == ROBOT_ROBOTSTATE)
            {
                FireOperationModeChangedEvent(tag.Name, tag.Value);
            }
            if (tag.Name == ROBOT_ROBOTERROR)
            {
                FireOperationModeChangedEvent(tag.Name, tag.Value);
            }
            if (tag.Name == ROBOT_PROCESSSTATE)
            {
                FireOperationModeChangedEvent(tag.Name, tag.Value);
            }

        }

        #region IMONITOR
        /// <summary>
        /// Event used to trigger an event when Jobqueue State changed
        /// </summary>
        public event EventHandler<ProcessStatusEventArgs> JobQueueStateChanged;

        /// <summary>
        /// Event used to trigger an event when Controller operation mode changed
        /// </summary>
        public event EventHandler<ProcessStatusEventArgs> OperationModeChanged;

        /// <summary>
        /// Event used to trigger an event when Controller connection mode changed
        /// </summary>
        public event EventHandler<ProcessStatusEventArgs> ConnectionModeChanged;

        /// <summary>
        /// Event used to trigger an event when Controller state changed
        /// </summary>
        public event EventHandler<ProcessStatusEventArgs> StateChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Consults only the first applicator in the IPS list. Any missing link in the chain, or an
        /// empty list, gives false. ApplicatorEnable, ApplicatorError, ApplicatorHighVoltage and
        /// ApplicatorNeedle follow the same chain.
        /// </summary>
        public bool ApplicatorConnected
        {
            get
            {
                return
                    _paint != null &&
                    _machine != null && 
                    _machine.IPS != null &&
                    _machine.IPS.Applicators != null &&
                    _machine.IPS.Applicators.Count > 0 &&
                    _machine.IPS.Applicators[0].Connected;
            }
        }

        /// <summary>
        /// True when the IPS reports at least one applicator, whatever that applicator's state.
        /// </summary>
        public bool ApplicatorExist
        {
            get { return _paint != null && _machine != null && _machine.IPS!=null && _machine.IPS.Applicators != null && _machine.IPS.Applicators.Count > 0;}
                  
        }

        public bool ApplicatorEnable
        {
            get
            {
                return
                    _paint != null &&
                    _machine != null && 
                    _machine.IPS != null &&
                    _machine.IPS.Applicators != null &&
                    _machine.IPS.Applicators.Count > 0 &&
                    _machine.IPS.Applicators[0].Enable;
            }
        }

        public bool ApplicatorError
        {
            get
            {
                return
                    _paint != null &&
                    _machine != null && 
                    _machine.IPS != null &&
                    _machine.IPS.Applicators != null &&
                    _machine.IPS.Applicators.Count > 0 &&
                    _machine.IPS.Applicators[0].Error;
            }
        }
        public bool ApplicatorHighVoltage
        {
            get
            {
                return
                    _paint != null &&
                    _machine != null && 
                    _machine.IPS != null &&
                    _machine.IPS.Applicators != null &&
                    _machine.IPS.Applicators.Count > 0 &&
                    _machine.IPS.Applicators[0].HighVoltage;
            }
        }

        public bool ApplicatorNeedle
        {
            get
            {
                return
                    _paint != null &&
                    _machine != null && 
                    _machine.IPS != null &&
                    _machine.IPS.Applicators != null &&
                    _machine.IPS.Applicators.Count > 0 &&
                    _machine.IPS.Applicators[0].Needle;
            }
        }

        /// <summary>
        /// Read through GetIpsSignalValue, which returns 0 when the value is missing and -1 when
        /// reading it throws.
        /// </summary>
        public int BrushNumber
        {
            get
            {
                return GetIpsSignalValue(BRUSH_NUMBER);
            }
        }

        public int BrushTable
        {
            get
            {
                return GetIpsSignalValue(BRUSH_TABLE);
            }
        }

        /// <summary>
        /// A tag missing from the dictionary throws KeyNotFoundException, which is logged, and the
        /// property returns false. A null tag value converts to false through Convert.ToBoolean.
        /// </summary>
        public bool HomePosition
        {
            get
            {
                try
                {
                    return Convert.ToBoolean(_robotSignals[ROBOT_HOMEPOS].Value);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
                return false;
            }
        }

        public bool MaterialChangePosition
        {
            get
            {
                try
                {
                    return Convert.ToBoolean(_robotSignals[ROBOT_MTRLCHANGEPOS].Value);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a fresh placeholder material with id -1 when there is no job queue, without
        /// logging.
        /// </summary>
        public IMaterial Material
        {
            get
            {
                if (_paint.JobQueue != null)
                {
                    return _paint.JobQueue.Material;
                }
                return new Material(-1, "Error reading material from Controller");
            }
        }

        /// <summary>
        /// Derived from ControllerState, so an absent controller reads as Unknown and gives false.
        /// </summary>
        public bool MotorsOn
        {
            get { return ControllerState == ControllerState.MotorsOn; }
        }

        /// <summary>
        /// Returns a placeholder program with number -1 and a null second argument when there is no
        /// job queue.
        /// </summary>
        public IProgram Program
        {
            get 
            {
                if (_paint.JobQueue != null)
                {
                    return _paint.JobQueue.Program;
                }
                return new Program(-1,null);
            }
        }

        public ControllerMode OperationMode
        {
            get 
            {
                if (_machine.Controller != null)
                {
                    return _machine.Controller.Mode;
                }
                return ControllerMode.Unknown;
            }
        }

        public ControllerState ControllerState
        {
            get
            {
                if (_machine.Controller != null)
                {
                    return _machine.Controller.State;
                }
                return ControllerState.Unknown;
            }
        }

        /// <summary>
        /// A missing tag is logged and reported as SystemFailure. A tag with a null value is
        /// reported as Unknown by ConvertToStatus.
        /// </summary>
        public RAPID.Status RobotState
        {
            get
            {
                try
                {
                    return ConvertToStatus(_robotSignals[ROBOT_ROBOTSTATE]);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return RAPID.Status.SystemFailure;
                }
            }
        }

        /// <summary>
        /// Only the integer 1 counts as an error. A null value converts to 0 and gives false, and a
        /// value that cannot convert is logged and gives false.
        /// </summary>
        public bool RobotError
        {
            get
            {
                try
                {
                    return Convert.ToInt32(_robotSignals[ROBOT_ROBOTERROR].Value) == 1;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return false;
                }
            }
        }

        public MaterialChangeState MaterialChangeState
        {
            get
            {
                try
                {
                    return ConvertToMaterialChangeState(_robotSignals[ROBOT_MCSTATE]);
                }
                catch(Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return MaterialChangeState.Unknown;
                }
            }
        }

        /// <summary>
        /// A missing tag or a value that is not numeric is logged and reported as Ready_Enable,
        /// which is also what ConvertToRapidState returns for a null value.
        /// </summary>
        public RAPID.RapidState ProcessState
        {
            get
            {
                try
                {
                    return ConvertToRapidState(_robotSignals[ROBOT_PROCESSSTATE]);
                }
                catch(Exception ex)
                {                    
                    Logger.Internal.LogException(ex);
                    return RAPID.RapidState.Ready_Enable;
                }
            }
        }

        /// <summary>
        /// Reads the material supply error output and treats only the integer 1 as an error.
        /// </summary>
        public bool ProcessError
        {
            get
            {
                try
                {
                    return Convert.ToInt32(_robotSignals[ROBOT_MTRLERROR].Value) == 1;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Gives Execute only when there is at least one applicator and every applicator is
        /// enabled. For example, two applicators with one disabled, or an empty list, give
        /// Ready_Enable. This uses the paint's applicator list, not the IPS list that the
        /// Applicator* properties read.
        /// </summary>
        public RAPID.RapidState ApplicatorState
        {
            get 
            {
                try
                {
                    if (_paint.Applicators == null)
                        return RAPID.RapidState.Ready_Enable;

                    bool toRet = _paint.Applicators.Count > 0;
                    foreach (IApplicator app in _paint.Applicators)
                    {
                        toRet = toRet && app.Enable;
                    }
                    return (toRet? RAPID.RapidState.Execute : RAPID.RapidState.Ready_Enable);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return RAPID.RapidState.Ready_Enable;
                }

            }
        }

        /// <summary>
        /// All three conditions must hold: process state Execute, every applicator enabled and
        /// robot status ExecutingIdle. Each getter falls back to a value other than the one tested
        /// for here, so a missing source gives false.
        /// </summary>
        public bool ReadyForProduction
        {
            get {
                return (ProcessState == RAPID.RapidState.Execute && ApplicatorState == RAPID.RapidState.Execute && RobotState == RAPID.Status.ExecutingIdle);
            }
        }

        /// <summary>
        /// Returns the first cavity whose state sorts below UNKNOWN in the enum order. If none
        /// does, it returns the first cavity's state. For example, with cavities in states UNKNOWN
        /// and a lower value, the second cavity's state is returned. With no material change or no
        /// cavities, the result is UNKNOWN.
        /// </summary>
        public CavityState CavityState
        {
            get 
            {
                if (_paint.MaterialChange != null && _paint.MaterialChange.Cavities.Count > 0)
                {

                    foreach (ICavity cavity in _paint.MaterialChange.Cavities)
                    {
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

        #endregion

        #region Convert methods

        /// <summary>
        /// Parses the value's string form, so a boxed int and a numeric string both work. A value
        /// that does not parse throws FormatException, and the calling properties catch it. An
        /// integer with no matching member still casts and is passed on as that number.
        /// </summary>
        internal static RAPID.RapidState ConvertToRapidState(IDataServerTag iDataServerTag)
        {
            if (iDataServerTag == null || iDataServerTag.Value == null)
            {
                return RAPID.RapidState.Ready_Enable;
            }

            int i = int.Parse(iDataServerTag.Value.ToString());

            return (RAPID.RapidState)(i);
        }

        /// <summary>
        /// Same parse-and-cast path as ConvertToRapidState, with Unknown for a missing tag or a
        /// null value.
        /// </summary>
        private MaterialChangeState ConvertToMaterialChangeState(IDataServerTag iDataServerTag)
        {
            if (iDataServerTag == null || iDataServerTag.Value == null)
            {
                return MaterialChangeState.Unknown;
            }

            int i = int.Parse(iDataServerTag.Value.ToString());
            
            return (MaterialChangeState)i;
        }

        /// <summary>
        /// Unlike the other converters, this one maps values explicitly, so any integer outside 0
        /// to 5 becomes Unknown instead of an undefined member.
        /// </summary>
        internal static RAPID.Status ConvertToStatus(IDataServerTag iDataServerTag)
        {
            if (iDataServerTag == null || iDataServerTag.Value == null)
            {
                return RAPID.Status.Unknown;
            }

            int i = int.Parse(iDataServerTag.Value.ToString());

            switch (i)
            {
                case 0: return RAPID.Status.Stopped;                    //CStatusEmergencyStop;
                case 1: return RAPID.Status.SystemFailure;                            //CStatusError;
                case 2: return RAPID.Status.Disabled;                         //CStatusEditMode;
                case 3: return RAPID.Status.ExecutingIdle;               //CStatusReadyForProduction;
                case 4: return RAPID.Status.ExecutingJob;                  //CStatusReturningToHome;
                case 5: return RAPID.Status.Initializing;              //CStatusPreparingProduction;
                default: return RAPID.Status.Unknown;                       //CStatusUndefined;
            }
        }

        #endregion

        #region EventFiringMethods

        /// <summary>
        /// The null check means an event with no subscribers is simply skipped. Subscribers run on
        /// the caller's thread, which is a thread pool thread when the timer calls in. The other
        /// three Fire methods work the same way for their own events.
        /// </summary>
        private void FireStateChangedEvent(string propertyName, object value)
        {
            if (StateChanged != null)
            {
                StateChanged(this, new ProcessStatusEventArgs(propertyName, value));
            }
        }

        private void FireJobQueueStateChangedEvent(string propertyName, object value)
        {
            if (JobQueueStateChanged != null)
            {
                JobQueueStateChanged(this, new ProcessStatusEventArgs(propertyName, value));
            }
        }

        private void FireConnectionModeChangedEvent(string propertyName, object value)
        {
            if (ConnectionModeChanged != null)
            {
                ConnectionModeChanged(this, new ProcessStatusEventArgs(propertyName, value));
            }

        }

        private void FireOperationModeChangedEvent(string propertyName, object value)
        {
            if (OperationModeChanged != null)
            {
                OperationModeChanged(this, new ProcessStatusEventArgs(propertyName, value));
            }
        }
        #endregion

        #region other

        /// <summary>
        /// Timer callbacks can overlap when a tick takes longer than the period. The check-and-set
        /// under the lock makes a later tick return at once instead of running alongside. Each
        /// polled property is compared with its cached copy, and only a change raises an event.
        /// ApplicatorEnable changes also go to OperationModeChanged.
        /// </summary>
        private void CheckForUpdates(object obj)
        {
            lock (_lockObject)
            {
                if (_runing)
                {
                    return;
                }
                _runing = true;
            }

            try
            {
            if (_applicatorConnected != ApplicatorConnected)
            {
                _applicatorConnected = ApplicatorConnected;
                FireStateChangedEvent("ApplicatorConnected", _applicatorConnected);
            }

            if (_applicatorEnable != ApplicatorEnable)
            {
                _applicatorEnable = ApplicatorEnable;
                FireStateChangedEvent("ApplicatorEnable", _applicatorEnable);
                FireOperationModeChangedEvent("ApplicatorEnable", _applicatorEnable);
            }

            if (_applicatorError != ApplicatorError)
            {
                _applicatorError = ApplicatorError;
                FireStateChangedEvent("ApplicatorError", _applicatorError);

            }

            if (_applicatorHighVoltage != ApplicatorHighVoltage)
            {
                _applicatorHighVoltage = ApplicatorHighVoltage;
                FireStateChangedEvent("ApplicatorHighVoltage", _applicatorHighVoltage);
            }

            if (_applicatorNeedle != ApplicatorNeedle)
            {
                _applicatorNeedle = ApplicatorNeedle;
                FireStateChangedEvent("ApplicatorNeedle", _applicatorNeedle);
            }

            if (_operationMode != OperationMode)
            {
                _operationMode = OperationMode;
                FireStateChangedEvent("OperationMode", _operationMode);
            }

            // CavityState is read from the material change cavities on each tick, so a change
            // there is raised here, not by a pushed update.
            if (_cavityState != CavityState)
            {
                _cavityState = CavityState;
                FireStateChangedEvent("CavityState", _cavityState);
            }

            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            finally
            {
                // Clears the flag so the next tick can run, also when a step above throws.
                lock (_lockObject)
                {
                    _runing = false;
                }
            }
        }

        /// <summary>
        /// Builds the IPS signals lazily when they were never built or were dropped on IPS removal.
        /// It returns 0 without an IPS, for a name that is not in the dictionary, or for a null
        /// value. The (int) cast unboxes, so a value that is not a boxed int throws
        /// InvalidCastException, which is logged, and the method returns -1.
        /// </summary>
        private int GetIpsSignalValue(string signalName)
        {   
            try
            {
                if (_paint != null && _machine != null && _machine.IPS != null)
                {
                    if (_ipsSignals == null)
                    {
                        SetupIPSSignals();
                    }
                    if (!_ipsSignals.ContainsKey(signalName))
                    {
                        return 0;
                    }
                    return _ipsSignals[signalName].Value == null ? 0 : (int)_ipsSignals[signalName].Value;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return -1;
            }

        }

        #endregion
    }
}
