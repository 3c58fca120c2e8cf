using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// A RAPID task of the controller (/{system}/RAPID/{task}), reached through its TaskAdapter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class RapidTaskInternal : RapidSymbolSource
    {
        private readonly TaskAdapter _adapter;
        private readonly ControllerInternal _controller;

        public RapidTaskInternal(ControllerInternal controller, Url url)
            : base(null, url)
        {
            _task = this;
            _controller = controller;
            _adapter = new TaskAdapter(controller, url);
        }

        public TaskAdapter Adapter
        {
            get { return _adapter; }
        }

        public ControllerInternal Controller
        {
            get { return _controller; }
        }

        public TaskExecutionStatus ExecutionStatus
        {
            get { return (TaskExecutionStatus)_adapter.GetExecutionStatus(); }
        }

        public int RemainingCycles
        {
            get { return _adapter.GetExecutionCycle(); }
            set { _adapter.SetExecutionCycle(value); }
        }

        public ExecutionType GetExecutionType()
        {
            return (ExecutionType)_adapter.GetExecutionType();
        }

        public TaskType GetTaskType()
        {
            return _adapter.GetTaskType();
        }

        public ProgramPosition GetMotionPointer()
        {
            return ToPosition(_adapter.GetMotionPointer());
        }

        public ProgramPosition GetProgramPointer()
        {
            return ToPosition(_adapter.GetProgramPointer());
        }

        private static ProgramPosition ToPosition(PCP pcp)
        {
            return new ProgramPosition(pcp.Module, pcp.Routine, new TextRange(pcp.StartRow, pcp.StartColumn, pcp.EndRow, pcp.EndColumn));
        }

        /// <summary>
        /// The modules loaded in the task.
        /// </summary>
        public RapidModuleInternal[] GetModules()
        {
            List<RapidSymbolData> symbols = _adapter.SearchForSymbols(SymbolTypes.Module, BlockUrl, string.Empty);
            RapidModuleInternal[] modules = new RapidModuleInternal[symbols.Count];
            for (int i = 0; i < symbols.Count; i++)
                modules[i] = new RapidModuleInternal(this, DRAVEVIO.Robotics.BlockUrl.AppendBlock(Url, symbols[i].Url, 1));
            return modules;
        }

        public RapidModuleInternal GetModule(string name)
        {
            foreach (RapidModuleInternal module in GetModules())
            {
                if (string.Equals(module.Name, name, System.StringComparison.OrdinalIgnoreCase))
                    return module;
            }
            return null;
        }

        public void DeleteModule(string name)
        {
            _adapter.DeleteModule(name);
        }

        /// <summary>
        /// Loads a module file (bit 0 of mode: add or replace).
        /// </summary>
        public bool LoadModule(string path, RapidLoadMode mode)
        {
            return _adapter.LoadModule(path, (TaskLoadModes)mode | TaskLoadModes.S5);
        }

        public bool LoadProgram(string path, RapidLoadMode mode)
        {
            return _adapter.LoadProgram(path, (TaskLoadModes)mode | TaskLoadModes.S5);
        }

        /// <summary>
        /// Saves the module name as path/name.ext (ext without its dot).
        /// </summary>
        public void SaveModule(string name, string path, string ext)
        {
            string file = string.IsNullOrEmpty(ext) ? name : name + "." + ext.TrimStart('.');
            _adapter.SaveModule(name, path.TrimEnd('/') + "/" + file);
        }

        public void SaveProgram(string path)
        {
            _adapter.SaveProgram(path);
        }

        public void UnloadProgram()
        {
            _adapter.UnloadProgram();
        }

        public void ResetProgramPointer()
        {
            _adapter.ResestProgramPointer();
        }

        public void SetPCPToRoutineByUrl(string routineUrl)
        {
            _adapter.SetPCPToRoutineByUrl(routineUrl);
        }

        public void SetPCPToPosition(string task, string module, ProgramPosition position)
        {
            _adapter.SetPCPToPosition(task, module, position);
        }

        public void SetPCPToPosition(string task, string module, int row)
        {
            _adapter.SetPCPToPosition(task, module, row);
        }

        public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check, bool throwOnError)
        {
            uint code = _adapter.Start((int)regain, (int)execution, (int)cycle, (int)check);
            StartResult result = StartResultUtility.Convert(code);
            if (throwOnError && (result == StartResult.Error || result == StartResult.IllegalEntryPoint))
                throw ExceptionManager.Create(code);
            return result;
        }

        public void Stop(StopMode mode)
        {
            _adapter.Stop((int)mode);
        }

        public CheckProgramResult CheckProgram()
        {
            return _adapter.CheckProgram();
        }

        public RobTarget GetRobTarget(string tool, string wobj)
        {
            RobTarget target = new RobTarget();
            target.FillFromString2(_adapter.GetRobTarget(tool, wobj, tool == null && wobj == null));
            return target;
        }

        public JointTarget GetJointTarget()
        {
            JointTarget target = new JointTarget();
            target.FillFromString2(_adapter.GetJointTarget());
            return target;
        }
    }
}
