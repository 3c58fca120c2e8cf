using System;
using System.Text.RegularExpressions;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
#pragma warning disable 1591

    /// <summary>
    /// This class contains RAPID level information and facilities such as
    /// <list type="bullet">
    /// <item><description>Methods to en- and disable RAPID execution and set up a number of execution parameters.</description></item>
    /// <item><description>Access to RAPID tasks.</description></item>
    /// <item><description>Access to global RAPID data.</description></item>
    /// </list>
    /// </summary>
    public sealed class Rapid : SDKControllerBoundBase, IMastershipResource
		{
#pragma warning restore 1591
        #region fields

        /// <summary>
        /// protocol internal RAPID object
        /// </summary>
        private ControllerAPIInternal.RapidInternal _rapid;
				
        /// <summary>
        /// Internal task references, stored to detect change in task set.
        /// </summary>
        private ControllerAPIInternal.RapidTaskInternal[] _internalTasks;

        /// <summary>
        /// Rebindable array
        /// </summary>
        private Task[] _publicTasks;

        /// <summary>
        /// Represents the RAPID instruction that is shown in the FlexPendant UI, to 
        /// let the operator know what the robot is doing when the execution state is in 'Running'.
        /// The instruction can also be shown when the robot is no longer in RUNNING (for example due to a program STOP)
        /// in which case it will be displayed with an "orange" background color.
        /// <para>The instruction is symbol, target or routine and attribute combination as illustrated below.</para>
        /// <para><c>move1\v50</c></para>
        /// <para><c>Routine1\originPos</c></para>
        /// <para>Note: This instruction will show when executing the above instructions on the FlexPendant UI.</para> 
        /// </summary>
        private UIInstruction _uiInstruction;


        #endregion

        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="Rapid"/> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        internal Rapid(Controller controller)
            : base(controller)
        {
            _rapid = this.InternalController.Rapid;
        }

        #endregion

        #region properties
        /// <summary>
        /// Gets/Sets the remaining execution cycle count.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">The value is out of range.</exception>
        public ExecutionCycle Cycle
        {
            get
            {

                using (var context = this.CurrentContext)
                {
                        // The raw cycle count is cast to ExecutionCycle; a count with no matching
                        // member comes back as that bare number.
                        return (ExecutionCycle)this.InternalController.Rapid.RemainingCycles;
                }
            }
            set
            {
                using (var context = this.CurrentContext)
                {

                    // Undefined is refused here because it is not a real cycle setting to pass to
                    // the controller.
                    if (value == ExecutionCycle.Undefined)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                    else
                    {
                        // The enum's numeric value is written as the remaining cycle count, so its
                        // members must keep numbers the controller accepts.
                        this.InternalController.Rapid.RemainingCycles = (int)value;
                    }
                }
            }
        }

	        
        /// <summary>
        /// Gets the execution status of the RAPID task(s). This is an indication of the current activity of the
        /// RAPID execution system. It does not provides info on the reason for the current activity. For detailed information
        /// about the running status, refer to the methods described in the section "Execution Monitoring".
        /// </summary>
        /// <returns>One of the values of the <see cref="ExecutionStatus"/> enumeration.</returns>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        public ExecutionStatus ExecutionStatus
        {
            get
            {
                using (var context = this.CurrentContext)
                {
                        return this.InternalController.Rapid.ExecutionStatus;
                }
            }
        }

        /// <summary>
        /// Gets the maximum length of a RAPID identifier for the controller's software version.
        /// </summary>
        public int MaximumIdentifierLength
        {
            get
            {
                // Read without a context block, unlike most members here, because only the cached
                // controller version is needed.
                Version version = this.InternalController.Info.Version;
                // RobotWare 6.8 and later, and any 7.x, allow 32 characters; older versions allow
                // 16. For example 6.7 gives 16, 6.8 gives 32 and 7.0 gives 32.
                if ((version.Major == 6 && version.Minor >= 8) || version.Major >= 7)
                    return 32;
                else
                    return 16;
            }
        }

        /// <summary>
        /// Gets/Sets the remaining execution cycle count.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        public int RemainingCycles
        {
            get
            {
                using (var context = this.CurrentContext)
                {
                        return this.InternalController.Rapid.RemainingCycles;
                }
            }
            set
            {
                using (var context = this.CurrentContext)
                {
                    this.InternalController.Rapid.RemainingCycles = value;
                }
            }
        }



        /// <summary>
        /// Gets/Sets the UIInstruction object.
        /// </summary>
        public UIInstruction UIInstruction
        {
            get
            {
                using (var context = this.CurrentContext)
                {
                    //create new instance only the first time the property is accessed
                    if (this._uiInstruction == null)
                    {
                            // Created lazily on first read and then reused, so every caller shares
                            // one instance until the setter replaces it.
                            this._uiInstruction = new UIInstruction(this.Controller);
                    }
                    //otherwise return the current value
                    return this._uiInstruction;
                }
            }
            set
            {
                using (var context = this.CurrentContext)
                {
                    //set the property
                    this._uiInstruction = value;
                }
            }
        }


        #endregion

        #region methods

        #region mastership resource
        void IMastershipResource.Request()
        {
            using (var context = this.CurrentContext)
            {
                this.InternalController.MastershipManager.Request(MastershipResource.Rapid);
            }
        }

        void IMastershipResource.Ensure()
        {
            using (var context = this.CurrentContext)
            {
                this.InternalController.MastershipManager.Ensure(MastershipResource.Rapid);
            }
        }

        void IMastershipResource.Release()
        {
            using (var context = this.CurrentContext)
            {
                this.InternalController.MastershipManager.Release(MastershipResource.Rapid);
            }
        }

        /// <summary>
        /// Will check to see if this client has the Master Rapid Mastership granted.
        /// </summary>
        /// <returns>true if client has Master Rapid Mastership</returns>
        public bool IsMaster
        {
            get
            {
                using (var context = this.CurrentContext)
                {
                    return this.InternalController.MastershipManager.Check(MastershipResource.Rapid);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets if the software version is RW7+
        /// </summary>
        /// <returns>bool if RW7+</returns>
        public bool IsRobotWare7
        {
            get
            {
                // True for version 7.0.0 and later, checked on the live connection instead of
                // through a context.
                return this.InternalController.Connection.CheckVersion(7, 0, 0);
            }
        }

        /// <summary>
        /// Get a non array symbol (variable, persistent or constant) value based on the variable, persistent, or constant name.
        /// </summary>
        /// <param name="rapidData">the path from the RAPID node to the symbol eg. "Task", "MainModule", "MainProgram", "nCount".</param>
        /// <returns>a RapidData object referencing the symbol</returns>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        public RapidData GetRapidData(params string[] rapidData)
        {
            // The path always starts at the RAPID root node, so callers pass only the task, module
            // and symbol parts.
            Url url = Url.CreateEmpty();
            url = Url.Append(url, "RAPID", true);
            url = Url.Append(url, rapidData);

            using (var context = this.CurrentContext)
            {
                RapidSymbol symbol = this.InternalController.Rapid.GetSymbolProperties(url);
                return new RapidData(this.Controller, symbol);
            }
        }

        /// <summary>
        /// Gets a RapidDataType object based on the a supplied path.
        /// </summary>
        /// <param name="rapidData">The path from the RAPID node to the rapid data type eg. "Task", "MainModule", "nCount".</param>
        /// <returns>a RapidDataType object</returns>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        public RapidDataType GetRapidDataType(params string[] rapidData)
        {
            using (var context = this.CurrentContext)
            {
                    return this.InternalController.Rapid.GetDataType(rapidData);
            }
        }

        /// <summary>
        /// Gets a RapidDataType object
        /// </summary>
        /// <param name="symbol"></param>
        /// <exception cref="System.InvalidOperationException">
        /// operation is valid only when in guest mode
        /// </exception>
        /// <returns>a RapidDataType object</returns>
        public RapidDataType GetRapidDataType(RapidSymbol symbol)
        {
            using (var context = this.CurrentContext)
            {
                   return this.InternalController.Rapid.GetDataType(symbol);
            }
        }

        /// <summary>
        /// Gets an array containing all RapidTask objects available in the system.
        /// </summary>
        /// <returns>an array of <see cref="Task" />objects</returns>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        public Task[] GetTasks()
        {
            using (var context = this.CurrentContext)
            {
                // The internal array is compared by reference: wrappers are rebuilt only when the
                // internal layer hands back a different array, so callers get the same Task
                // objects while the task set is unchanged.
                ControllerAPIInternal.RapidTaskInternal[] newlist = this.InternalController.Rapid.GetTasks();
                if (this._internalTasks != newlist)
                {
                    this._publicTasks = this.CreateTasks(newlist);
                    // Stored after the wrappers are built, so an exception in CreateTasks leaves
                    // the old pair unchanged.
                    this._internalTasks = newlist;
                }
                return this._publicTasks;
            }
        }


        /// <summary>
        /// Gets a specific task by name.
        /// </summary>
        /// <param name="taskName">Name of the task</param>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        /// <returns>the Task object</returns>
        public Task GetTask(string taskName)
        {
            //note: Not necessary to use protocol. This method is built from existing public methods.
            Task[] tasks = this.GetTasks();

            //Find the task
            for (int i = 0; i < tasks.Length; i++)
            {
                // Exact, case-sensitive comparison; the first task with that name is returned.
                if (tasks[i].Name == taskName)
                {
                    return tasks[i];
                }
            }
            // Null, not an exception, when no task has the name.
            return null;
        }

        /// <summary>
        /// Determines whether the <paramref name="name"/> is a valid identifier.
        /// </summary>
        /// <param name="name">The name of the identifier.</param>
        /// <returns>true if is valid</returns>
        /// <exception cref="System.InvalidOperationException">
        /// operation is valid only when in guest mode
        /// </exception>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public bool IsValidIdentifier(string name)
        {
            // A null name throws NullReferenceException here rather than returning false.
            int length = name.Length;
            int length_limit = this.MaximumIdentifierLength;
            // Empty names and names longer than the version-dependent limit are rejected before
            // any pattern check.
            if (length == 0 || length > length_limit)
            {
                return false;
            }

            Regex regex = new Regex("[^a-zA-Z]");
            // The first character must be an ASCII letter; a leading digit or underscore fails.
            if (regex.IsMatch(name[0].ToString()))
            {
                return false;
            }

            regex = new Regex("[^a-zA-Z0-9_]");
            // The rest may hold only ASCII letters, digits and underscores; any other character,
            // including non-ASCII letters, fails.
            if (regex.IsMatch(name))
            {
                return false;
            }

            return true;
        }

        
			/// <summary>
        /// Starts RAPID execution. Shortened version of the complete Start call. This version uses the following parameter values internally.
        /// <list type="bullet">
        /// <item><description>RapidExecutionStartCheckEnum.Unchecked</description></item>
        /// <item><description>RapidExecutionModeEnum.Continuous</description></item>
        /// <item><description>RapidExecutionRegainEnum.Clear</description></item>
        /// <item><description>Cycle = AsIs</description></item>
        /// </list>
        /// </summary>
        /// <param name="throwOnError">If true, an exception will be thrown if the method fails otherwise a StartResult enum will be returned.</param>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.ControllerDomain.ControllerException">thrown if RAPID execution could not be started and throwOnError is true</exception>
        public StartResult Start(bool throwOnError)
        {
            // Same defaults as the parameterless overload, but with a choice to throw instead of
            // returning StartResult.Error.
            return Start(RegainMode.Clear, ExecutionMode.Continuous, ExecutionCycle.AsIs, StartCheck.None, throwOnError);
        }

        /// <summary>
        /// Tries to start RAPID execution.
        /// </summary>
        /// <returns>One of the values of the <see cref="StartResult"/> enumeration.</returns>
        public StartResult Start()
        {
            return Start(RegainMode.Clear, ExecutionMode.Continuous, ExecutionCycle.AsIs, StartCheck.None, false);
        }

        /// <summary>
        /// Starts RAPID execution. Shortened version of the complete Start call. This version uses the following parameter values internally.
        /// <list type="bullet">
        /// <item><description>RapidExecutionStartCheckEnum.Unchecked</description></item>
        /// <item><description>Cycle = AsIs</description></item>
        /// </list>
        /// </summary>
        /// <param name="regain">Specifies the regain mode for RAPID execution. See <see cref="RegainMode"/> for details. Default is <see cref="RegainMode.Clear"/> when RAPID execution is started after a STOP.</param>
        /// <param name="execution">Specifies the RAPID execution mode. See <see cref="ExecutionMode"/> for details. Default is <see cref="ExecutionMode.Continuous"/>.</param>
        /// <returns>One of the values of the <see cref="StartResult"/> enumeration.</returns>
        public StartResult Start(RegainMode regain, ExecutionMode execution)
        {
            return Start(regain, execution, ExecutionCycle.AsIs, StartCheck.None, false);
        }

        /// <summary>
        /// Starts RAPID execution. Shortened version of the complete Start call. This version uses the following parameter value internally.
        /// <list type="bullet">
        /// <item><description>RapidExecutionStartCheckEnum.Unchecked</description></item>
        /// </list>
        /// </summary>
        /// <param name="regain">Specifies the regain mode for RAPID execution. See <see cref="RegainMode"/> for details. Default is <see cref="RegainMode.Clear"/> when RAPID execution is started after a STOP.</param>
        /// <param name="execution">Specifies the RAPID execution mode. See <see cref="ExecutionMode"/> for details. Default is <see cref="ExecutionMode.Continuous"/>.</param>
        /// <param name="cycle"></param>
        /// <returns>One of the values of the <see cref="StartResult"/> enumeration.</returns>
        public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle)
        {
            return Start(regain, execution, cycle, StartCheck.None, false);
        }

        /// <summary>
        /// Starts RAPID execution. Shortened version of the complete Start call.
        /// </summary>
        /// <param name="regain">Specifies the regain mode for RAPID execution. See <see cref="RegainMode"/> for details. Default is <see cref="RegainMode.Clear"/> when RAPID execution is started after a STOP.</param>
        /// <param name="execution">Specifies the RAPID execution mode. See <see cref="ExecutionMode"/> for details. Default is <see cref="ExecutionMode.Continuous"/>.</param>
        /// <param name="cycle"></param>
        /// <param name="check"></param>
        /// <returns>One of the values of the <see cref="StartResult"/> enumeration.</returns>
        public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check)
        {
            return Start(regain, execution, cycle, check, false);
        }

        /// <summary>
        /// Starts RAPID execution. Shortened version of the complete Start call.
        /// </summary>
        /// <param name="regain">Specifies the regain mode for RAPID execution. See <see cref="RegainMode"/> for details. Default is <see cref="RegainMode.Clear"/> when RAPID execution is started after a STOP.</param>
        /// <param name="execution">Specifies the RAPID execution mode. See <see cref="ExecutionMode"/> for details. Default is <see cref="ExecutionMode.Continuous"/>.</param>
        /// <param name="cycle">cycle to use</param>
        /// <param name="check">check setting</param>
        /// <param name="throwOnError">if true, throws exception on error otherwise returns StartResult</param>
        /// <returns>One of the values of the <see cref="StartResult"/> enumeration.</returns>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.ControllerDomain.ControllerException">thrown if RAPID execution could not be started and throwOnError is true</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">regain, execution, cycle or check is undefined and throwOnError is true</exception>
        public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check, bool throwOnError)
        {
            return this.Start(regain, execution, cycle, check, throwOnError, TaskPanelExecutionMode.NormalTasks);
        }

        /// <summary>
        /// Starts RAPID execution. Checks the arguments before starting.
        /// </summary>
        /// <param name="regain"></param>
        /// <param name="execution"></param>
        /// <param name="cycle"></param>
        /// <param name="check"></param>
        /// <param name="throwOnError"></param>
        /// <param name="taskPanelExecutionMode"></param>
        /// <returns></returns>
        public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check, bool throwOnError, TaskPanelExecutionMode taskPanelExecutionMode)
        {
            string paramName = null;
            // Each range check relies on the enum members being declared in that order with
            // contiguous values, so a new member added outside the bounds would be rejected.
            if (regain < RegainMode.Continue || regain > RegainMode.Clear)
            {
                paramName = "regain";
            }
            else if (execution < ExecutionMode.Continuous || execution > ExecutionMode.StepMotion)
            {
                paramName = "execution";
            }
            else if (cycle < ExecutionCycle.AsIs || cycle > ExecutionCycle.Max)
            {
                paramName = "cycle";
            }
            else if (check < StartCheck.None || check > StartCheck.CallChain)
            {
                paramName = "check";
            }
            else if (taskPanelExecutionMode < TaskPanelExecutionMode.NormalTasks || taskPanelExecutionMode > TaskPanelExecutionMode.AllTasks)
            {
                paramName = "taskPanelExecutionMode";
            }

            // Only the first out-of-range argument is reported, in the order regain, execution,
            // cycle, check, panel mode.
            if (paramName != null)
            {
                if (throwOnError)
                {
                    throw new ArgumentOutOfRangeException(paramName);
                }
                else
                {
                    return StartResult.Error;
                }
            }

            try
            {
                using (var context = this.CurrentContext)
                {
                    // throwOnError is also passed on, so the internal call may itself return an
                    // error result instead of throwing.
                    return this._rapid.Start(regain, execution, cycle, check, throwOnError, taskPanelExecutionMode);
                }
            }
            catch
            {
                // Any exception, including one from entering the context, becomes
                // StartResult.Error unless throwOnError is set; then it is rethrown with its
                // original stack.
                if (throwOnError)
                {
                    throw;
                }
                else
                {
                    return StartResult.Error;
                }
            }
        }
        /// <summary>
        /// Stops RAPID execution. Shortened version of the complete Stop call. This version uses the following parameter value internally.
        /// <list type="bullet">
        /// <item><description>RapidStopModeEnum.Cycle</description></item>
        /// </list>
        /// </summary>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.ControllerDomain.ControllerException">thrown if RAPID execution could not be stopped</exception>
        public void Stop()
        {
            this.Stop(StopMode.Cycle);
        }

        /// <summary>
        /// Stops RAPID execution. Shortened version of the complete Stop call.
        /// </summary>
        /// <param name="mode">Specifies RAPID stop mode. See <see cref="StopMode"/> for details.</param>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">mode is undefined</exception>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.ControllerDomain.ControllerException">thrown if RAPID execution could not be stopped</exception>
        public void Stop(StopMode mode)
        {
            this.Stop(mode, TaskPanelExecutionMode.NormalTasks);
        }

        /// <summary>
        /// Stops RAPID execution. Shortened version of the complete Stop call. 
        /// </summary>
        /// <param name="mode">The mode</param>
        /// <param name="taskPanelExecutionMode">Specifies task panel execution mode. See <see cref="TaskPanelExecutionMode"/> for details.</param>
        public void Stop(StopMode mode, TaskPanelExecutionMode taskPanelExecutionMode)
        {
            // Unlike Start, Stop has no non-throwing mode: bad arguments always throw, and
            // controller failures propagate.
            if (mode < StopMode.Cycle || mode > StopMode.Immediate)
            {
                throw new ArgumentOutOfRangeException("mode");
            }

            if (taskPanelExecutionMode < TaskPanelExecutionMode.NormalTasks || taskPanelExecutionMode > TaskPanelExecutionMode.AllTasks)
            {
                throw new ArgumentOutOfRangeException("taskPanelExecutionMode");
            }

            using (var context = this.CurrentContext)
            {
                this._rapid.Stop(mode, taskPanelExecutionMode);
            }
        }


        #endregion

        #region events

        /// <summary>
        /// Occurs when execution cycle count changed.
        /// </summary>
        public event EventHandler<EventArgs> ExecutionCycleChanged
        {
            add
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.SubscribeExecutionCycleChanged(this, this.Name, EventPriority.Normal, value);
                    
                }
            }
            remove
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.UnsubscribeExecutionCycleChanged(value);
                    
                }
            }

        }

        /// <summary>
        /// Occurs when execution status changed.
        /// </summary>
        public event EventHandler<ExecutionStatusChangedEventArgs> ExecutionStatusChanged
        {
            add
            {
                using (var context = this.CurrentContext)
                {
                    this.EventServer.SubscribeExecutionStatusChanged(this, value);
                }
            }
            remove
            {
                using (var context = this.CurrentContext)
                {
                    this.EventServer.UnsubscribeExecutionStatusChanged(value);
                }
            }
        }

        /// <summary>
        /// Occurs when execution event occurs.
        /// </summary>
        internal event EventHandler<ExecutionChangedEventArgs> ExecutionChanged
        {
            add
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.SubscribeExecutionChanged(this, value);
                }
            }
            remove
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.UnsubscribeExecutionChanged(value);
                }
            }

        }

        /// <summary>
        /// Occurs when master rapid changed.
        /// </summary>
        public event EventHandler<MastershipChangedEventArgs> MastershipChanged
        {
            add
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.SubscribeMasterRapidChanged(this, value);
                    
                }
            }
            remove
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.UnsubscribeMasterRapidChanged(value);
                    
                }
            }
        }

        /// <summary>
        /// Occurs when RAPID data is to be resolved.
        /// </summary>
        public event RapidDataResolveEventHandler RapidDataResolve
        {
            add
            {
                // Attached straight to the data factory with no context block, unlike the other
                // events.
                this.InternalController.Rapid.DataFactory.Resolve += value;
            }
            remove
            {
                this.InternalController.Rapid.DataFactory.Resolve -= value;
            }
        }

        /// <summary>
        /// Occurs when task enabled state changed.
        /// </summary>
        public event EventHandler<TaskEnabledChangedEventArgs> TaskEnabledChanged
        {
            add
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.SubscribeTaskEnabledChanged(this, value);
                    
                }
            }
            remove
            {
                using (var context = this.CurrentContext)
                {
                        this.InternalController.EventServer.UnsubscribeTaskEnabledChanged(value);
                    
                }
            }
        }
        #endregion
        #region internal methods

        /// <summary>
        /// Gets a RapidDataType module element. Internal use only..
        /// </summary>
        /// <param name="url">url of the symbol eg. "RAPID/T_ROB1/MainModule/value" </param>
        /// <exception cref="System.InvalidOperationException">operation is valid only when in guest mode</exception>
        internal RapidDataType GetRapidDataType(BlockUrl url)
        {
            using (var context = this.CurrentContext)
            {
                    return this.InternalController.Rapid.GetDataType(url);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Makes one Task wrapper per internal task, in the same order.
        /// </summary>
        private Task[] CreateTasks(ControllerAPIInternal.RapidTaskInternal[] InternalTasks)
        {
            Task[] newlist = new Task[InternalTasks.Length];

            for (int i = 0; i < newlist.Length; i++)
            {
                newlist[i] = new Task(this.Controller, InternalTasks[i]);
            }
            return newlist;
        }
        #endregion
    }
}
