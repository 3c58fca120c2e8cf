namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using Adapters;

    /// <summary>
    /// This contains data describing a change in execution state on a <see cref="Task"/>.
    /// </summary>
    internal class ExecutionChangedEventArgs : ControllerEventArgs
    {
        /// <summary>
        /// The execution event itself
        /// </summary>
        private ExecutionEventInfo _info;

        /// <summary>
        /// Initializes a new instance of the ExecutionChangedEventArgs class.
        /// </summary>
        public ExecutionChangedEventArgs() : base()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the ExecutionChangedEventArgs class.
        /// </summary>
        /// <param name="data">The event data</param>
        public ExecutionChangedEventArgs(RobotStudio.Services.RobApi.RobExecutionEventData data)
        {
            // Starts as Undefined so that any RobApi value without a matching case below,
            // including values added to that enum later, maps to Undefined rather than to a wrong
            // state.
            _info = ExecutionEventInfo.Undefined;
            // Each RobApi value maps to the same-named ExecutionEventInfo member by name, not by
            // number, so the two enums may differ in numbering without breaking this mapping.
            switch (data.EventInfo)
            {
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.RegainStop_Ready:
                    _info = ExecutionEventInfo.StopRegainReady;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Start:
                    _info = ExecutionEventInfo.Started;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Start_EventRoutine:
                    _info = ExecutionEventInfo.EventRoutineStarted;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Start_Restart:
                    _info = ExecutionEventInfo.Restarted;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop:
                    _info = ExecutionEventInfo.StopOrdered;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_AtBeginning:
                    _info = ExecutionEventInfo.StopAtBeginning;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_AtStructure:
                    _info = ExecutionEventInfo.StopAtStructure;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Break:
                    _info = ExecutionEventInfo.StopBreak;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Error:
                    _info = ExecutionEventInfo.StopError;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_EventRoutineReady:
                    _info = ExecutionEventInfo.StopEventRoutineReady;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Exit:
                    _info = ExecutionEventInfo.StopExit;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Instr:
                    _info = ExecutionEventInfo.StopInstr;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Motion:
                    _info = ExecutionEventInfo.StopMotion;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Ready:
                    _info = ExecutionEventInfo.StopReady;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_Step:
                    _info = ExecutionEventInfo.StopStep;
                    break;
                case RobotStudio.Services.RobApi.RobExecutionEventInfo.Stop_UserRoutineReady:
                    _info = ExecutionEventInfo.StopUserRoutineReady;
                    break;
                // Repeats the initial assignment; the result for an unmatched value is Undefined
                // either way.
                default:
                    _info = ExecutionEventInfo.Undefined;
                    break;
            }
        }

        #region properties

        /// <summary>
        /// Gets the reason for the execution state change. This is different from the <see cref="Task.ExecutionStatus"/> property which
        /// only gives information on the current execution state.
        /// </summary>
        internal ExecutionEventInfo ExecutionEvent
        {
            // Returns Undefined for an instance built with the parameterless constructor until
            // Unpack is called.
            get { return _info; }
        }

        #endregion

        /// <summary>
        /// Unpacks an buffer and fills the instance with valid data.
        /// </summary>
        /// <param name="adapter">the adapter that has unpacking knowledge of controller version specific data structures</param>
        internal void Unpack(RapidAdapter adapter)
        {
            // Unlike the RobApi constructor, this casts the adapter's raw value directly, so a
            // value with no ExecutionEventInfo member is stored as is instead of becoming
            // Undefined.
            _info = (ExecutionEventInfo)adapter.UnpackExecutionInfo();
        }
    }
}
