using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    /// <summary>
    /// Used for sending protocol commands to the target and getting the responses from it.
    /// </summary>
    internal class PaintCommands : IPaintCommands, IDisposable
    {
        private const string HOME_POSITION_PROGRAM_NAME = "homepos";

        private IPaint _paint;
        private PaintCommandProtocol _pcp;
        private IRC5Controller _controller;
        /// <summary>
        /// Replaced in the constructor; the decimal separator is pinned to "." so volumes and
        /// factors from the controller parse the same under any Windows culture.
        /// </summary>
        private NumberFormatInfo _formatProvider = new NumberFormatInfo();  // Used for correct formatting of data from the paint control system.
        #region Events

        /// <summary>
        /// Event occurs when the execution status changes. 
        /// </summary>
        public event ChangedEventHandler<IController, ExecutionState> ExecutionStateChanged;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="paint"></param>
        /// <param name="controller"></param>
        internal PaintCommands(IPaint paint, IRC5Controller controller)
        {
            _formatProvider = new NumberFormatInfo();
            _formatProvider.NumberDecimalSeparator = ".";

            _paint = paint;
            _controller = controller;
            _pcp = new PaintCommandProtocol(_controller);
        }
        /// <summary>
        /// Executes a PCP command with results.
        /// </summary>
        /// <param name="pcpCommand">PCP command to execute.</param>
        /// <returns>Returns the result from PCP Execute as a PCPCommandExecuteResult object.</returns>
        internal PCPCommandExecuteResult ExecutePCPCommandPCPCommandResult(PCPCommand pcpCommand)
        {
            // Success reports whether the exchange itself completed; PcpResponse.Result is the
            // controller's verdict, and only a completed exchange with a non-OK result is logged
            // here.
            PCPCommandExecuteResult res = _pcp.ExecutePCPCommand(pcpCommand);
            if (res.Success && res.PcpResponse.Result != PaintCommandResult.Success)
            {
                switch (res.PcpResponse.Result)
                {
                    case PaintCommandResult.ResourceUnavailable:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Resource Unavailable - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.IllegalSystemMode:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Illegal System Mode - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.InvalidValue:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Invalid value - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.Timeout:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Timeout - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.NotMaster:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Not Master - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.UnknownCommand:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Unknown command - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    case PaintCommandResult.CommandFailed:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Command Failed - {0}", res.PcpResponse.Result.ToString());
                            break;
                        }
                    // Unlisted result values are logged by their raw numeric ReturnCode, since the
                    // enum name may not exist for them.
                    default:
                        {
                            Logger.Operator.LogWarningMessage(_controller.Name, "Command error {0}", res.PcpResponse.ReturnCode);
                            break;
                        }
                }
            }
            return res;
        }
        /// <summary>
        /// Executes a PCP command.
        /// </summary>
        /// <param name="commandId">The PCP command.</param>
        /// <param name="args">Parameter values.</param>
        /// <returns>Returns result from command.</returns>
        public IPcpResponse ExecutePCPCommand(PaintCommandIds commandId, params int[] args)
        {
            // Boxes the ints into objects so both Execute overloads share the list path.
            List<object> parList = new List<object>();
            foreach (int par in args)
            {
                parList.Add(par);
            }
            return ExecutePCPCommandList(commandId, parList);
        }
        /// <summary>
        /// Executes a PCP command.
        /// </summary>
        /// <param name="commandId">The PCP command.</param>
        /// <param name="args">Parameter values.</param>
        /// <returns>Returns result from command.</returns>
        private IPcpResponse ExecutePCPCommandList(PaintCommandIds commandId, List<object> args)
        {
            // An undefined id is rejected locally with UNKNOWN_COMMAND and nothing is sent to the
            // controller.
            if (Enum.IsDefined(typeof(PaintCommandIds), commandId))
            {
                object[] objPar = new object[args.Count];
                int i = 0;
                foreach(object par in args)
                {
                    objPar[i++] = par;
                }
                PCPCommand pcpCommand = new PCPCommand(commandId, true, objPar);
                // If the exchange itself failed without a response, CommandFailed is returned, so
                // callers can always read .Result.
                return pcpCommand != null ? ExecutePCPCommandPCPCommandResult(pcpCommand).PcpResponse ?? new PCPResponse(PaintCommandResult.CommandFailed) : new PCPResponse(PaintCommandResult.CommandFailed);
            }
            return new PCPResponse(PaintCommandResult.UnknownCommand);
        }
        /// <summary>
        /// Execute a PCP command without response data/values.
        /// </summary>
        /// <param name="pcpCommand">PCP command.</param>
        /// <returns>Returns <c>true</c> for success or <c>false</c> for falure.</returns>
        internal bool ExecutePCPCommand(PCPCommand pcpCommand) 
        {
            PCPCommandExecuteResult res = ExecutePCPCommandPCPCommandResult(pcpCommand);
            // Success here requires both a completed exchange and return code 0, which the callers
            // treat as OK.
            if (res.Success && res.PcpResponse.ReturnCode == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Executes a PCP command.
        /// </summary>
        /// <param name="commandId">The PCP command.</param>
        /// <param name="args">Parameter values.</param>
        /// <returns>Returns <c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool Execute(PaintCommandIds commandId, params int[] args)
        {
            // Unlike the internal bool overload, this compares Result to OPERATION_OK and does not
            // check Success first.
            return (ExecutePCPCommand(commandId, args).Result == PaintCommandResult.Success);
        }
        /// <summary>
        /// Executes a PCP command.
        /// </summary>
        /// <param name="commandId">The PCP command.</param>
        /// <param name="args">Parameter values.</param>
        /// <returns>Returns <c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool Execute(PaintCommandIds commandId, List<object> args)
        {
            return (ExecutePCPCommandList(commandId, args).Result == PaintCommandResult.Success);
        }


        #region IPaintCommands Members

        /// <summary>
        /// Materila change.
        /// </summary>
        /// <param name="index">Reserved value. Use 0.</param>
        /// <param name="force"><c>true</c> the material will be changed even if a material change is already performed.</param>
        /// <param name="cavity">The cavity number.</param>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool LoadMaterial(int index, bool force, int cavity)
        {
            // The protocol carries the force flag as an integer, 1 or 0.
            int forceValue = force ? 1 : 0;
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.MaterialLoad, true, new object[] { index, forceValue, cavity });

            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Cancels material change after cavity change.
        /// </summary>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool CancelMaterialChange()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.MaterialChangeCancel, true, null);
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Continues production after changing cavity.
        /// </summary>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool ResumeMaterialChange()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ResumeMaterialChange, true, null);
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Material change.
        /// </summary>
        /// <param name="index">Reserved value. Use 0.</param>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool LoadMaterial(int index)
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.MaterialLoad, true, new object[] { index });
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Resets paint error.
        /// </summary>
        /// <returns>Returns <c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool ResetError()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerResetError, true, null);
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Start if program has been stopped with Stop method.
        /// </summary>
        /// <returns>Returns <c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool ResumeExecution()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerStartContinueProgExec, true, null);
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Stops the program execution.
        /// </summary>
        /// <returns>Returns <c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool Stop()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerStopExecution, true, null);
            return ExecutePCPCommand(pcpCommand);
        }

        /// <summary>
        /// Restarts through the recover interface; the 15 s timeout replaces the 10 s default, and
        /// every exception is logged and reported as false so callers only see a bool.
        /// </summary>
        public bool Start(StartupMode startMode)
        {
            try
            {
                PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerRecovery, true, new object[] { (int)startMode });
                pcpCommand.Timeout = (15000);
                bool result = ExecutePCPCommand(pcpCommand);
                if (result == false)
                {
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "Paint::Start(" + startMode.ToString() + "): Recover failed");
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, _controller.Name, "Paint::Start(" + startMode.ToString() + ") - {0}", ex);
                return false;
            }
        }
        /// <summary>
        /// Function to inhibit bell auto/manual start condition.
        /// </summary>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool InhibitProduction()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerInhibitProduction, true, null);
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Executes User program.
        /// </summary>
        /// <param name="program">User program number.</param>
        /// <param name="priority">Program priority.</param>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool ExecuteProgram(int program, ProgramPriority priority)
        {
            // RunAfter is rejected locally and never reaches the controller; any other priority
            // that is not RunNow is sent as the queued form.
            if (priority == ProgramPriority.Medium)   // Not supported.
                return false;               
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ExecuteProgramByIndex, true, null);
            if (priority == ProgramPriority.High)
            {
                // The second parameter is the run-now flag: 1 runs at once, 0 queues after the
                // current program.
                pcpCommand.Parameters = new object[] { program, 1 };    // Execute user program now
            }
            else
            {
                pcpCommand.Parameters = new object[] { program, 0 };    // Execute user program after current().
            }
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Executes User program.
        /// </summary>
        /// <param name="program">User program name.</param>
        /// <param name="priority">Program priority.</param>
        /// <returns><c>true</c> if the call succeeds otherwise; <c>false</c>.</returns>
        public bool ExecuteProgram(string program, ProgramPriority priority)
        {
            if (priority == ProgramPriority.Medium)   // Not supported.
                return false;

            // The by-name variant uses a different command whose run-now flag comes first and
            // whose name is last, for example 1 0 name.
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ExecuteProgramByName, true, null);
            if (priority == ProgramPriority.High)
            {
                pcpCommand.Parameters = new object[] { 1, 0, program };    // Execute user program now
            }
            else
            {
                pcpCommand.Parameters = new object[] { 0, 0, program };    // Execute user program after current().
            }
            return ExecutePCPCommand(pcpCommand);
        }

        /// <summary>
        /// Set the value of accumulated volume in current program and material for paint gun usage.
        /// </summary>
        /// <param name="program">Program number.</param>
        /// <param name="material">Material number.</param>
        /// <param name="volume">Volume in cc.</param>
        /// <returns></returns>
        public bool SetAccumulatedVolume(int program, int material, double volume)
        {
            // The volume is sent with the "." separator of _formatProvider, for example 12.5, under
            // any culture.
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.SetAccumulatedVolume, 
                true, new object[] { program, material, volume.ToString(_formatProvider) });
            
            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Retrive the value of accumulated volume in current program and material for paint gun usage.
        /// </summary>
        /// <param name="program">Program number.</param>
        /// <param name="material">Material number.</param>
        /// <param name="volume">Volume in cc.</param>
        /// <returns><c>true</c> if the call succeeds; otherwise, <c>false</c>.</returns>
        public bool GetAccumulatedVolume(int program, int material, out double volume)
        {
            volume = 0;

            try
            {
                PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.GetAccumulatedVolume, 
                    true, new object[] { program, material });
                PCPCommandExecuteResult res = ExecutePCPCommandPCPCommandResult(pcpCommand);
                // Only Success is checked, so a controller error reply with no parameters makes
                // ReturnParameters null; the catch turns that into false.
                if (res.Success)
                {
                    // Parsed with the "." separator, for example "12.5" gives 12.5.
                    volume = Convert.ToDouble(res.PcpResponse.ReturnParameters[0], _formatProvider);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return false;
            }
        }
        /// <summary>
        /// Resets the accumulated volume in current program and material for paint gun usage.
        /// </summary>
        /// <param name="program">Program number. -1 for all programs.</param>
        /// <param name="material">Material number. -1 for all materials.</param>
        /// <returns><c>true</c> if the call succeeds; otherwise, <c>false</c>.</returns>
        public bool ResetAccumulatedVolume(int program, int material)
        {
            // When both values are -1 the command is sent with no parameters, which is how all
            // programs and materials are reset.
            object[] args = null;
            if (program != -1 || material != -1)
            {
                args = new object[] { program, material };
            }
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ResetAccumulatedVolume, 
                true, args);

            return ExecutePCPCommand(pcpCommand);
        }

        /// <summary>
        /// Switch motor on.
        /// </summary>
        /// <returns><c>true</c> if the call succeeds; otherwise <c>false</c>.</returns>
        private bool MotorsOn()
        {
            // Skips the command when the controller already reports motors on, so repeated calls
            // send nothing.
            if (_controller.State == ControllerState.MotorsOn)
            {
                return true;
            }
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.SystemMotorsOn, true, null);  
            return ExecutePCPCommand(pcpCommand);
        }
        #endregion

        /// <summary>
        /// Switch off all devices and cancel motion.
        /// </summary>
        /// <returns><c>true</c> if the call succeeds; otherwise <c>false</c>.</returns>
        private bool Cancel()
        {
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ControllerCancelProgramExec, true, null);
            // Cancel gets 30 s instead of the 10 s default.
            pcpCommand.Timeout = (30000);
            return ExecutePCPCommand(pcpCommand);
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Do nothing
        }

        #endregion

        #region IPaintCommands Members


        /// <summary>
        /// Set the brush apm factors for a specific material and flush box channel.
        /// </summary>
        /// <param name="applicator">The applicator number. 1 = Primary.</param>
        /// <param name="material">The material number.</param>
        /// <param name="channel">The channel in flush box, 1..5.</param>
        /// <param name="factor">The new adjusment factor.</param>
        /// <returns><c>true</c> if the call succeeds; otherwise, <c>false</c>.</returns>
        public bool SetBrushFactor(int applicator, int material, int channel, double factor)
        {
            // The factor is sent with the "." separator of _formatProvider, under any culture.
            PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.SetBrushFactor, true, 
                new object[] { applicator, material, channel, factor.ToString(_formatProvider) });

            return ExecutePCPCommand(pcpCommand);
        }
        /// <summary>
        /// Get the brush apm factor for a specific material.
        /// </summary>
        /// <param name="applicator">The applicator number. 1 = Primary.</param>
        /// <param name="material">The material number.</param>
        /// <param name="factors">Return array of all five factors.</param>
        /// <returns><c>true</c> if the call succeeds; otherwise, <c>false</c>.</returns>
        public bool GetBrushFactors(int applicator, int material, out double[] factors)
        {
            factors = null;

            try
            {
                // Use 0 as channel to get all channels for material.
                PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.GetBrushFactor, true, 
                    new object[] { applicator, material, 0 });
                // Channel 0 asks for every channel; the reply must carry at least five parameters,
                // and too few raise an exception that is logged and reported as false.
                PCPCommandExecuteResult res = ExecutePCPCommandPCPCommandResult(pcpCommand);
                if (res.Success)
                {
                    factors = new double[]{ Convert.ToDouble(res.PcpResponse.ReturnParameters[0], _formatProvider),
                                            Convert.ToDouble(res.PcpResponse.ReturnParameters[1], _formatProvider),
                                            Convert.ToDouble(res.PcpResponse.ReturnParameters[2], _formatProvider),
                                            Convert.ToDouble(res.PcpResponse.ReturnParameters[3], _formatProvider),
                                            Convert.ToDouble(res.PcpResponse.ReturnParameters[4], _formatProvider)};
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return false;
            }
        }

        #endregion
   }
}
