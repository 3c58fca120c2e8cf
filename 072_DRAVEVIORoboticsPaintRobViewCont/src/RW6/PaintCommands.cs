/*
 * Adapts the plugin's paint-command and process-configuration interfaces to an RW6 controller.
 * PaintCommands turns each request into a library command id plus an argument list, runs it over
 * the controller's RobApi2 connection, and reports success as a bool by wrapping the library
 * result in a PCPResponse; start and stop calls go to the controller's Rapid interface instead.
 * ProcessConfig finds the PW_SERVICES_CONFIG type in the controller's proc configuration domain
 * once, at construction, and answers most settings by reading a named instance's value attribute
 * from it. Both classes keep the RW6Controller they are given and reach its connection objects on
 * every call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.RobApi2.Paint;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Task = System.Threading.Tasks.Task;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    #region PaintCommands
    public class PaintCommands : IPaintCommands, IDisposable
    {
        /// <summary>
        /// Source of both the Rapid interface used by Stop, Start and InhibitProduction and the
        /// RobApi2 connection used by every Execute call.
        /// </summary>
        private RW6Controller    _controller;
        private IPaint _paint;
        /// <summary>
        /// Read from the controller on each access, so commands use whatever connection the
        /// controller holds at call time.
        /// </summary>
        private RobApi2Connection RobApi2Connection
        {
            get
            {
                return _controller.RobApi2Connection;
            }
        }

        /// <summary>
        /// Constructor     
        /// </summary>
        /// <param name="paint"></param>
        public PaintCommands(IPaint paint, RW6Controller rW6Controller)
        {
            _paint = paint;
            _controller = rW6Controller;
        }
        /// <summary>
        /// LoadMaterial
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool LoadMaterial(int index)
        {
            return Execute(PaintCommandIds.MaterialLoad, index);
        }

        /// <summary>
        /// LoadMaterial
        /// </summary>
        /// <param name="index"></param>
        /// <param name="force"></param>
        /// <param name="cavity"></param>
        /// <returns></returns>
        public bool LoadMaterial(int index, bool force, int cavity)
        {
            // The flag travels as an int, so LoadMaterial(4, true, 2) sends the arguments [4, 1,
            // 2].
            return Execute(PaintCommandIds.MaterialLoad, index, force?1:0,cavity);
        }
        /// <summary>
        /// ResetError
        /// </summary>
        /// <returns></returns>
        public bool ResetError()
        {
            return Execute(PaintCommandIds.ControllerResetError);
        }
        /// <summary>
        /// ResumeExecution
        /// </summary>
        /// <returns></returns>
        public bool ResumeExecution()
        {
            return Execute(PaintCommandIds.ControllerStartContinueProgExec);
        }

        /// <summary>
        /// Bypasses the paint command path and returns true without checking any result.
        /// </summary>
        public bool Stop()
        {
            _controller._capiController.Rapid.Stop();
            return true;
        }
        /// <summary>
        /// Start
        /// </summary>
        /// <returns></returns>
        public bool Start(StartupMode startMode)
        {
            // Returns true only when the controller reports StartResult.Ok; any other start result
            // gives false.
            var res = _controller._capiController.Rapid.Start();
            return res == StartResult.Ok;
        }

        /// <summary>
        /// ExecuteProgram
        /// </summary>
        /// <param name="program"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public bool ExecuteProgram(int program, ProgramPriority priority)
        {
            return Execute(PaintCommandIds.ExecuteProgramByIndex, program, (int)priority);
        }
        /// <summary>
        /// InhibitProduction
        /// </summary>
        /// <returns></returns>
        public bool InhibitProduction()
        {
            _controller._capiController.Rapid.Stop();
            return true;
        }
        /// <summary>
        /// SetAccumulatedVolume
        /// </summary>
        /// <param name="program"></param>
        /// <param name="material"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool SetAccumulatedVolume(int program, int material, double volume)
        {
            // Uses the List overload because the volume is a double and cannot pass through the
            // int-only params overload.
            return Execute(PaintCommandIds.SetAccumulatedVolume, (new object[] { program, material, volume }).ToList());
        }

        /// <summary>
        /// GetAccumulatedVolume
        /// </summary>
        /// <param name="program"></param>
        /// <param name="material"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool GetAccumulatedVolume(int program, int material, out double volume)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// ResetAccumulatedVolume
        /// </summary>
        /// <param name="program"></param>
        /// <param name="material"></param>
        /// <returns></returns>
        public bool ResetAccumulatedVolume(int program, int material)
        {
            // The leading true is always sent; program and material follow only if at least one of
            // them is not -1, so (-1, -1) sends [true] while (3, -1) sends [true, 3, -1].
            List<object> objList = new List<object> { true };
            if (program != -1 || material != -1)
            {
                objList.Add(program);
                objList.Add(material);
            }
            return Execute(PaintCommandIds.ResetAccumulatedVolume, objList);
        }
        /// <summary>
        /// CancelMaterialChange
        /// </summary>
        /// <returns></returns>
        public bool CancelMaterialChange()
        {
            return Execute(PaintCommandIds.MaterialChangeCancel);
        }
        /// <summary>
        /// ResumeMaterialChange
        /// </summary>
        /// <returns></returns>
        public bool ResumeMaterialChange()
        {
            return Execute(PaintCommandIds.ResumeMaterialChange);
        }
        /// <summary>
        /// SetBrushFactor
        /// </summary>
        /// <param name="applicator"></param>
        /// <param name="material"></param>
        /// <param name="channel"></param>
        /// <param name="factor"></param>
        /// <returns></returns>
        public bool SetBrushFactor(int applicator, int material, int channel, double factor)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// GetBrushFactors
        /// </summary>
        /// <param name="applicator"></param>
        /// <param name="material"></param>
        /// <param name="factors"></param>
        /// <returns></returns>
        public bool GetBrushFactors(int applicator, int material, out double[] factors)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Success means a non-null response whose result is Success; a null response, which stands
        /// for a mapping or execution exception, yields false.
        /// </summary>
        public bool Execute(PaintCommandIds commandId, params int[] args)
        {

            var pcpResponse = ExecutePCPCommand(commandId, args);
            return pcpResponse != null && pcpResponse.Result == PaintCommandResult.Success;

        }

        public bool Execute(PaintCommandIds paintCommandId, List<object> args)
        {

            var pcpResponse = ExecutePCPCommandList(paintCommandId, args);
            return pcpResponse != null && pcpResponse.Result == PaintCommandResult.Success;
            
        }

        /// <summary>
        /// Shared by both Execute overloads, this returns null instead of throwing, so callers
        /// never see exceptions from name mapping or the controller call.
        /// </summary>
        private IPcpResponse ExecutePCPCommandList(PaintCommandIds paintCommandId, List<object> args)
        {
            try
            {
                // Maps the plugin's command id to the library's CommandId by enum member name (the
                // plugin's ExecuteProgramByIndex is the library's ExecuteProgram). A name missing on the
                // library side makes Enum.Parse throw, and the catch below turns that into a null response.
                string name = paintCommandId == PaintCommandIds.ExecuteProgramByIndex ? "ExecuteProgram" : paintCommandId.ToString();
                DRAVEVIO.Robotics.RobApi2.Paint.CommandId commandId = (DRAVEVIO.Robotics.RobApi2.Paint.CommandId)(Enum.Parse(typeof(DRAVEVIO.Robotics.RobApi2.Paint.CommandId), name));
                CommandResult cmd_result = ExecuteCommand(commandId, args);
                return new PCPResponse(cmd_result);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Boxes each int into an object list so int and mixed-type commands go through the same
        /// list-based path.
        /// </summary>
        public IPcpResponse ExecutePCPCommand(PaintCommandIds paintCommandId, params int[] args)
        {
            List<object> lst = new List<object>();
            foreach (int arg in args)
            {
                lst.Add(arg);
            }
            return ExecutePCPCommandList(paintCommandId, lst);
        }

        public void Dispose()
        {
        }

        private CommandResult ExecuteCommand(DRAVEVIO.Robotics.RobApi2.Paint.CommandId commandId, List<object> args)
        {
            // Runs the async call on the thread pool and blocks on Result, so the caller waits
            // until the controller answers; a fault surfaces as an AggregateException, which the
            // catch in ExecutePCPCommandList logs before returning null.
            return Task.Run(async () => await RobApi2Connection.Paint.Command.ExecuteCommandAsync(commandId, args.ToArray())).Result;
        }
    }
    #endregion PaintCommands

    #region PCPResponse
    /// <summary>
    /// Translates a library CommandResult into the plugin's response shape without copying its
    /// fields, so each property reads the wrapped result when accessed.
    /// </summary>
    internal class PCPResponse : IPcpResponse
    {
        private DRAVEVIO.Robotics.RobApi2.Paint.CommandResult _robApi2Res;

        public PCPResponse(DRAVEVIO.Robotics.RobApi2.Paint.CommandResult robApi2Res)
        {
            _robApi2Res = robApi2Res;
        }

        /// <summary>
        /// Converts by numeric value, so the two enums must keep matching underlying values for
        /// Success to be recognised.
        /// </summary>
        public PaintCommandResult Result => (PaintCommandResult)_robApi2Res.Result;
        

        /// <summary>
        /// Splits the returned data on commas on every read; for example, "1,2.5" gives ["1",
        /// "2.5"].
        /// </summary>
        public string[] ReturnParameters => _robApi2Res.Data.Split(',');
        
    }
    #endregion
    #region ProcessConfig
    /// <summary>
    /// Every path and setting property reads from the configuration type found by GetProcDomain.
    /// </summary>
    public class ProcessConfig : IProcessConfig
    {
        private IPaint _paint;
        private RW6Controller _controller;

        // Setting variables
        private Robotics.Controllers.ConfigurationDomain.Type _configurationType;


        public ProcessConfig(IPaint paint, RW6Controller rW6Controller)
        {
            _paint = paint;
            _controller = rW6Controller;
            // Must run before any property is read, because the properties all use the
            // configuration type it stores.
            GetProcDomain();
        }
        private void GetProcDomain()
        {
            Robotics.Controllers.ConfigurationDomain.Domain procDomain = null;
            // Matches the domain name regardless of case and stops at the first match.
            foreach (Robotics.Controllers.ConfigurationDomain.Domain domain in _controller._capiController.Configuration.Domains)
            {
                if (domain.Name.Equals("proc", StringComparison.InvariantCultureIgnoreCase)) //doesn't compare cases
                {
                    procDomain = domain;
                    break;
                }
            }
            Console.WriteLine("domain.name:{0}", procDomain.Name);
            foreach (Robotics.Controllers.ConfigurationDomain.Type type in procDomain.Types)
            {
                Console.WriteLine("type.Name:{0}", type.Name);
                // This comparison is case-sensitive, and because the loop does not break, the last
                // matching type wins if several share the name.
                if (type.Name.Equals("PW_SERVICES_CONFIG"))
                {
                    _configurationType = type;
                }
            }
        }

        /// <summary>
        /// A fixed relative name, not read from the controller configuration.
        /// </summary>
        public string MaterialChangePath => "McData";

        public string MaterialMappingFile
        {
            get
            {              
                return CleanUpPath(_configurationType.GetInstance("MaterialAliasFile"));
            }
        }

        public string ProgramMappingFile
        {
            get
            {
                 return CleanUpPath(_configurationType.GetInstance("ProgramAliasFile"));
            }
        }

        public string ProgramsPath

        {
            get
            {                
                return CleanUpPath(_configurationType.GetInstance("ProgramDirectory"));
            }
        }

        public string SegmentsMappingFile
        {
            get
            {              
                return CleanUpPath(_configurationType.GetInstance("ProgramIndexFile"));
            }
        }

        public string OptionCodeMappingFile
        {

            get
            {
                return CleanUpPath(_configurationType.GetInstance("OptionAliasFile"));
            }
        }
        public string BrushMapType
        {

            get
            {
                // Returns the value attribute as text without removing the HOME: prefix, unlike
                // the path properties.
                var brushmapType=_configurationType.GetInstance("BrushMapFormula").GetAttribute("value");
                return brushmapType.ToString();
            }
        }

        public bool ProductionLogOn
        {
            get
            {
                // The size is parsed as an int and logging counts as on only when it is above
                // zero, so "0" gives false and non-numeric text makes Int32.Parse throw a
                // FormatException.
                var MaxLogSize = _configurationType.GetInstance("ProdLogSize").GetAttribute("value").ToString();
                int size = Int32.Parse(MaxLogSize);
                return size > 0;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The production log format of the paint services configuration; null when the
        /// controller has none, and the caller then uses its default format.
        /// </summary>
        public string ProductionLogFormat
        {
            get
            {
                var format = _configurationType.GetInstance("ProdLogFormat")?.GetAttribute("value");
                return format?.ToString();
            }
        }

        /// <summary>
        /// Removes every occurrence of "HOME:" from the value text, so "HOME:Programs" becomes
        /// "Programs"; a null value attribute gives null.
        /// </summary>
        private string CleanUpPath(Robotics.Controllers.ConfigurationDomain.Instance instance)
        {
            var path = instance.GetAttribute("value");
            if (path != null)
            {
                var cleanPath = path.ToString();
                return cleanPath.Replace("HOME:", "");
            }
            return null;
        }
    }
    #endregion
}
