using System;
using System.Globalization;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    /// <summary>
    /// RAPID of an RWS connection. The RAPID services run over the RobApi1 connection that
    /// ConnectRWSInternal opens beside it.
    /// </summary>
    internal class RobRapidRWS : IRobRapid
    {
        private readonly RobControllerConnectionRWS _conn;

        public RobRapidRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public RobControllerConnection Connection => _conn;

        private IRobRapid Rapid => (_conn.RobApi1Connection ?? throw new NotSupportedException("RAPID needs the RobApi1 connection of " + _conn.ControllerInfo.SystemName)).Rapid;

        public Task<int> GetChangeCount(string taskName, string moduleName) => Rapid.GetChangeCount(taskName, moduleName);
        public Task<int> GetTaskStructuralChangeCount(string taskName) => Rapid.GetTaskStructuralChangeCount(taskName);
        public Task<int> TrySyncPers(string taskName, string moduleName) => Rapid.TrySyncPers(taskName, moduleName);
        public Task SetProgramPointerToPosition(string taskName, string moduleName, RobPos pos) => Rapid.SetProgramPointerToPosition(taskName, moduleName, pos);
        public Task ResetPCP(string taskName) => Rapid.ResetPCP(taskName);
        public Task<RobPCP> GetMotionPointer(string taskName) => Rapid.GetMotionPointer(taskName);
        public Task<uint> SubscribeOnMotionPointerChange(string taskName, Action<RobPCP> callback) => Rapid.SubscribeOnMotionPointerChange(taskName, callback);
        public Task<RobPCP> GetProgramPointerPosition(string taskName) => Rapid.GetProgramPointerPosition(taskName);
        public Task<uint> SubscribeOnPCPChange(string taskName, Action<RobPCP> callback) => Rapid.SubscribeOnPCPChange(taskName, callback);
        public Task<string> GetProductionEntryPoint(string taskName) => Rapid.GetProductionEntryPoint(taskName);
        public Task<RobTaskState> GetTaskState(string taskName) => Rapid.GetTaskState(taskName);
        public Task<RobRapidError> Build(string taskName) => Rapid.Build(taskName);
        public Task<RobBuildErrorMsg[]> GetLastBuildErrors(string taskName) => Rapid.GetLastBuildErrors(taskName);
        public Task<RobModuleAttributes> GetModuleAttributes(string taskName, string moduleName) => Rapid.GetModuleAttributes(taskName, moduleName);
        public Task<RobTaskPanelItem[]> GetTaskPanel() => Rapid.GetTaskPanel();
        public Task<string> GetModuleText(string taskName, string moduleName) => Rapid.GetModuleText(taskName, moduleName);
        public Task<string> GetModuleText(string url) => Rapid.GetModuleText(url);
        public Task<Tuple<string, RobHResult>> LoadModuleFromController(string taskName, string controllerPath, RobRapidLoadMode loadMode) => Rapid.LoadModuleFromController(taskName, controllerPath, loadMode);
        public Task<RobSetTextResult> SetModuleTextFromController(string taskName, string moduleName, string controllerPath) => Rapid.SetModuleTextFromController(taskName, moduleName, controllerPath);
        public Task DeleteModule(string taskName, string moduleName) => Rapid.DeleteModule(taskName, moduleName);
        public Task<string> GetTextRange(string taskName, string moduleName, RobPosExt range) => Rapid.GetTextRange(taskName, moduleName, range);
        public Task<RobSetTextResult> SetTextRange(string taskName, string moduleName, RobReplaceMode replaceMode, RobPosExt range, string text, RobQueryMode queryMode) => Rapid.SetTextRange(taskName, moduleName, replaceMode, range, text, queryMode);
        public Task<RobPos> SearchText(string taskName, string moduleName, RobPos startPos, string text) => Rapid.SearchText(taskName, moduleName, startPos, text);
        public Task<RobPos> SearchText(string moduleUrl, RobPos startPos, string text) => Rapid.SearchText(moduleUrl, startPos, text);
        public Task<long> GetTaskId(string taskName) => Rapid.GetTaskId(taskName);
        public Task<RobExecutionState> GetTaskExecutionState(string taskName) => Rapid.GetTaskExecutionState(taskName);
        public Task<uint> SubscribeOnTaskExecutionStateChange(string taskName, Action<string, RobExecutionState> callback) => Rapid.SubscribeOnTaskExecutionStateChange(taskName, callback);
        public Task<RobControllerExecutionState> GetControllerExecutionState() => Rapid.GetControllerExecutionState();
        public Task<uint> SubscribeOnControllerExecutionState(Action<RobControllerConnection, RobControllerExecutionState> callback) => Rapid.SubscribeOnControllerExecutionState(callback);
        public Task<uint> SubscribeOnExecutionEvents(Action<RobExecutionEventData> callback) => Rapid.SubscribeOnExecutionEvents(callback);
        public Task StartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false) => Rapid.StartExecution(regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
        public Task StartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false) => Rapid.StartExecution(taskName, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
        public Task<RobApiResult> TryStartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false) => Rapid.TryStartExecution(regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
        public Task<RobApiResult> TryStartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false) => Rapid.TryStartExecution(taskName, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
        public Task StopExecution(RobStopMode stopMode, bool useTspStateForAllTasks = false) => Rapid.StopExecution(stopMode, useTspStateForAllTasks);
        public Task StopExecution(string taskName, RobStopMode stopMode, bool useTspStateForAllTasks = false) => Rapid.StopExecution(taskName, stopMode, useTspStateForAllTasks);
        public Task<RobSymbol> GetSymbol(string url) => Rapid.GetSymbol(url);
        public Task<RobSymbol[]> SearchSymbols(RobSymbolSearchProperties props) => Rapid.SearchSymbols(props);
        public Task<uint> SubscribeOnChange(Action<RobControllerConnection, RobRapidChangeData> callback) => Rapid.SubscribeOnChange(callback);
        public Task<uint> SubscribeOnTaskChange(string taskName, Action<RobRapidChangeData> callback) => Rapid.SubscribeOnTaskChange(taskName, callback);
        public Task<int> GetExecutionCycle() => Rapid.GetExecutionCycle();
        public Task<int> GetExecutionCycle(string taskName) => Rapid.GetExecutionCycle(taskName);
        public Task SetExecutionCycle(int cycle) => Rapid.SetExecutionCycle(cycle);
        public Task SetEntryPoint(string taskName, string routine) => Rapid.SetEntryPoint(taskName, routine);
        public Task<uint> SubscribeOnControllerExecutionCycle(Action<int> callback) => Rapid.SubscribeOnControllerExecutionCycle(callback);
        public Task<uint> SubscribeOnTaskExecutionCycle(string taskName, Action<int> callback) => Rapid.SubscribeOnTaskExecutionCycle(taskName, callback);
        public Task<uint> SubscribeOnTaskPanelState(Action<RobControllerConnection> callback) => Rapid.SubscribeOnTaskPanelState(callback);
        public Task<uint> SubscribeOnUIInstruction(Action<RobUIInstructionEvent> callback) => Rapid.SubscribeOnUIInstruction(callback);
        public Task<uint> SubscribeOnPersistentVariable(string symbolUrl, bool highPriority, Action callback) => Rapid.SubscribeOnPersistentVariable(symbolUrl, highPriority, callback);
        public Task<RobSymbol> GetRoutine(string taskName, string moduleName, RobPos pos) => Rapid.GetRoutine(taskName, moduleName, pos);
        public Task<RobArgument[]> GetRoutineArguments(string taskName, string moduleName, RobPos pos) => Rapid.GetRoutineArguments(taskName, moduleName, pos);
        public Task<RobObjectListExtents> GetObjectListExtents(string taskName, string moduleName, string symbolUrl, RobRapidObjectListType type) => Rapid.GetObjectListExtents(taskName, moduleName, symbolUrl, type);
        public Task SetTaskSelectionState(string taskName, RobTaskSelectionState state) => Rapid.SetTaskSelectionState(taskName, state);
        public Task AbortExecutionLevel(string taskName) => Rapid.AbortExecutionLevel(taskName);
        public Task SetProgramPointerToRoutine(string taskName, string routineName) => Rapid.SetProgramPointerToRoutine(taskName, routineName);
        public Task SetProgramPointerToRoutineByUrl(string taskName, string routineUrl) => Rapid.SetProgramPointerToRoutineByUrl(taskName, routineUrl);
        public Task StartRapidSpy(string logFile) => Rapid.StartRapidSpy(logFile);
        public Task StopRapidSpy() => Rapid.StopRapidSpy();
        public Task UnloadProgram(string taskName) => Rapid.UnloadProgram(taskName);
        public Task<string> GetProgramName(string taskName) => Rapid.GetProgramName(taskName);
        public Task SetProgramName(string taskName, string programName) => Rapid.SetProgramName(taskName, programName);
        public Task<RobTaskProperties> GetTaskProperties(string taskName) => Rapid.GetTaskProperties(taskName);
        public Task<RobPCP[]> GetAllBreakpoints(string taskName) => Rapid.GetAllBreakpoints(taskName);
        public Task ClearAllBreakpoints(string taskName) => Rapid.ClearAllBreakpoints(taskName);
        public Task<RobPosExt> SetBreakpoint(string taskName, string moduleName, RobPos pos) => Rapid.SetBreakpoint(taskName, moduleName, pos);
        public Task<RobPosExt> ToggleBreakpoint(string taskName, string moduleName, RobPos pos) => Rapid.ToggleBreakpoint(taskName, moduleName, pos);
        public Task ClearBreakpoint(string taskName, string moduleName, RobPos pos) => Rapid.ClearBreakpoint(taskName, moduleName, pos);
        public Task<RobActivationRecord> GetActivationRecord(string taskName, int stackFrame) => Rapid.GetActivationRecord(taskName, stackFrame);
        public Task<RobExecutionType> GetExecutionType(string taskName) => Rapid.GetExecutionType(taskName);
        public Task<string> GetRobTargetString(string taskName, string tool, string wobj) => Rapid.GetRobTargetString(taskName, tool, wobj);
        public Task<RobTarget> GetRobTarget(string taskName, string tool, string wobj) => Rapid.GetRobTarget(taskName, tool, wobj);
        public Task<string> GetJointTargetString(string taskName) => Rapid.GetJointTargetString(taskName);
        public Task<string> ReadRapidData(string url) => Rapid.ReadRapidData(url);
        public Task LoadProgramFromController(string taskName, string controllerFilePath, RobRapidLoadMode loadMode, bool unloadAtLoad) => Rapid.LoadProgramFromController(taskName, controllerFilePath, loadMode, unloadAtLoad);
        public Task LoadS4ProgramFromController(string taskName, string controllerFilePath) => Rapid.LoadS4ProgramFromController(taskName, controllerFilePath);
        public Task SaveProgramToController(string taskName, string controllerFilePath) => Rapid.SaveProgramToController(taskName, controllerFilePath);
        public Task SaveModuleToController(string taskName, string moduleName, string controllerFilePath) => Rapid.SaveModuleToController(taskName, moduleName, controllerFilePath);
        public Task<RobModuleInfo[]> GetModules(string task) => Rapid.GetModules(task);
        public Task<RobTaskInfo[]> GetTasks() => Rapid.GetTasks();
        public Task<bool> IsEnablingDeviceRequired() => Rapid.IsEnablingDeviceRequired();

        /// <summary>
        /// A robtarget item of RWS (x, y, z, q1..q4, cf1, cf4, cf6, cfx, eax_a..eax_f).
        /// </summary>
        internal static RobTarget ParseRobTarget(IRwsResponseItem item)
        {
            float F(string key) => float.Parse(item[key], CultureInfo.InvariantCulture);
            int I(string key) => int.Parse(item[key], CultureInfo.InvariantCulture);
            return new RobTarget
            {
                trans = new RobTypePos { x = F("x"), y = F("y"), z = F("z") },
                rot = new RobTypeOrient { q1 = F("q1"), q2 = F("q2"), q3 = F("q3"), q4 = F("q4") },
                robconf = new RobTypeConfData { cf1 = I("cf1"), cf4 = I("cf4"), cf6 = I("cf6"), cfx = I("cfx") },
                extax = new RobTypeExtJoint { eax_a = F("eax_a"), eax_b = F("eax_b"), eax_c = F("eax_c"), eax_d = F("eax_d"), eax_e = F("eax_e"), eax_f = F("eax_f") }
            };
        }
    }
}
