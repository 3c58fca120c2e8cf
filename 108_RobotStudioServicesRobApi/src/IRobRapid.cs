namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// RAPID tasks, modules, symbols and execution. The public members of RobRapid, which implements it.
    /// </summary>
    public interface IRobRapid
    {
        RobControllerConnection Connection { get; }
        Task<int> GetChangeCount(string taskName, string moduleName);
        Task<int> GetTaskStructuralChangeCount(string taskName);
        Task<int> TrySyncPers(string taskName, string moduleName);
        Task SetProgramPointerToPosition(string taskName, string moduleName, RobPos pos);
        Task ResetPCP(string taskName);
        Task<RobPCP> GetMotionPointer(string taskName);
        Task<uint> SubscribeOnMotionPointerChange(string taskName, Action<RobPCP> callback);
        Task<RobPCP> GetProgramPointerPosition(string taskName);
        Task<uint> SubscribeOnPCPChange(string taskName, Action<RobPCP> callback);
        Task<string> GetProductionEntryPoint(string taskName);
        Task<RobTaskState> GetTaskState(string taskName);
        Task<RobRapidError> Build(string taskName);
        Task<RobBuildErrorMsg[]> GetLastBuildErrors(string taskName);
        Task<RobModuleAttributes> GetModuleAttributes(string taskName, string moduleName);
        Task<RobTaskPanelItem[]> GetTaskPanel();
        Task<string> GetModuleText(string taskName, string moduleName);
        Task<string> GetModuleText(string url);
        Task<Tuple<string, RobHResult>> LoadModuleFromController(string taskName, string controllerPath, RobRapidLoadMode loadMode);
        Task<RobSetTextResult> SetModuleTextFromController(string taskName, string moduleName, string controllerPath);
        Task DeleteModule(string taskName, string moduleName);
        Task<string> GetTextRange(string taskName, string moduleName, RobPosExt range);
        Task<RobSetTextResult> SetTextRange(string taskName, string moduleName, RobReplaceMode replaceMode, RobPosExt range, string text, RobQueryMode queryMode);
        Task<RobPos> SearchText(string taskName, string moduleName, RobPos startPos, string text);
        Task<RobPos> SearchText(string moduleUrl, RobPos startPos, string text);
        Task<long> GetTaskId(string taskName);
        Task<RobExecutionState> GetTaskExecutionState(string taskName);
        Task<uint> SubscribeOnTaskExecutionStateChange(string taskName, Action<string, RobExecutionState> callback);
        Task<RobControllerExecutionState> GetControllerExecutionState();
        Task<uint> SubscribeOnControllerExecutionState(Action<RobControllerConnection, RobControllerExecutionState> callback);
        Task<uint> SubscribeOnExecutionEvents(Action<RobExecutionEventData> callback);
        Task StartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false);
        Task StartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false);
        Task<RobApiResult> TryStartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false);
        Task<RobApiResult> TryStartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false);
        Task StopExecution(RobStopMode stopMode, bool useTspStateForAllTasks = false);
        Task StopExecution(string taskName, RobStopMode stopMode, bool useTspStateForAllTasks = false);
        Task<RobSymbol> GetSymbol(string url);
        Task<RobSymbol[]> SearchSymbols(RobSymbolSearchProperties props);
        Task<uint> SubscribeOnChange(Action<RobControllerConnection, RobRapidChangeData> callback);
        Task<uint> SubscribeOnTaskChange(string taskName, Action<RobRapidChangeData> callback);
        Task<int> GetExecutionCycle();
        Task<int> GetExecutionCycle(string taskName);
        Task SetExecutionCycle(int cycle);
        Task SetEntryPoint(string taskName, string routine);
        Task<uint> SubscribeOnControllerExecutionCycle(Action<int> callback);
        Task<uint> SubscribeOnTaskExecutionCycle(string taskName, Action<int> callback);
        Task<uint> SubscribeOnTaskPanelState(Action<RobControllerConnection> callback);
        Task<uint> SubscribeOnUIInstruction(Action<RobUIInstructionEvent> callback);
        Task<uint> SubscribeOnPersistentVariable(string symbolUrl, bool highPriority, Action callback);
        Task<RobSymbol> GetRoutine(string taskName, string moduleName, RobPos pos);
        Task<RobArgument[]> GetRoutineArguments(string taskName, string moduleName, RobPos pos);
        Task<RobObjectListExtents> GetObjectListExtents(string taskName, string moduleName, string symbolUrl, RobRapidObjectListType type);
        Task SetTaskSelectionState(string taskName, RobTaskSelectionState state);
        Task AbortExecutionLevel(string taskName);
        Task SetProgramPointerToRoutine(string taskName, string routineName);
        Task SetProgramPointerToRoutineByUrl(string taskName, string routineUrl);
        Task StartRapidSpy(string logFile);
        Task StopRapidSpy();
        Task UnloadProgram(string taskName);
        Task<string> GetProgramName(string taskName);
        Task SetProgramName(string taskName, string programName);
        Task<RobTaskProperties> GetTaskProperties(string taskName);
        Task<RobPCP[]> GetAllBreakpoints(string taskName);
        Task ClearAllBreakpoints(string taskName);
        Task<RobPosExt> SetBreakpoint(string taskName, string moduleName, RobPos pos);
        Task<RobPosExt> ToggleBreakpoint(string taskName, string moduleName, RobPos pos);
        Task ClearBreakpoint(string taskName, string moduleName, RobPos pos);
        Task<RobActivationRecord> GetActivationRecord(string taskName, int stackFrame);
        Task<RobExecutionType> GetExecutionType(string taskName);
        Task<string> GetRobTargetString(string taskName, string tool, string wobj);
        Task<RobTarget> GetRobTarget(string taskName, string tool, string wobj);
        Task<string> GetJointTargetString(string taskName);
        Task<string> ReadRapidData(string url);
        Task LoadProgramFromController(string taskName, string controllerFilePath, RobRapidLoadMode loadMode, bool unloadAtLoad);
        Task LoadS4ProgramFromController(string taskName, string controllerFilePath);
        Task SaveProgramToController(string taskName, string controllerFilePath);
        Task SaveModuleToController(string taskName, string moduleName, string controllerFilePath);
        Task<RobModuleInfo[]> GetModules(string task);
        Task<RobTaskInfo[]> GetTasks();
        Task<bool> IsEnablingDeviceRequired();
    }
}
