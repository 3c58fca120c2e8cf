/*
 * Provides a string system variable that, when written, sends a numbered paint command to an RW6
 * controller through RobApi2 on a background task. The outcome text is published in the companion
 * variable System.Controller.SocketCommandResult. The written text is split on whitespace: the
 * first word is the command number and the remaining words are the arguments. Before sending, the
 * Rapid mastership state is refreshed. While mastership is held, 103 without arguments becomes a
 * direct Start Continue call on the paint process, and 104 and 107 are refused.
 */
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.RobApi2.Paint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    internal class RobAPI2SocketCommand : SystemVariable
    {
        /// <summary>
        /// Cached result variable, resolved lazily by FindResultVariable on first use.
        /// </summary>
        SystemVariable m_SocketCommandResultVariable = null;
        internal RobAPI2SocketCommand(RABServer server)
            : base(server, "System.Controller.SocketCommand")
        {
        }
        void FindResultVariable()
        {
            if (m_SocketCommandResultVariable == null)
            {
                // The cast requires the tag found or created under this name to be a
                // SystemVariable; a failure throws inside SetResultVariable, which logs it.
                m_SocketCommandResultVariable = (SystemVariable)_server.FindOrCreateTag("System.Controller.SocketCommandResult");
            }

        }
        void SetResultVariable(string value)
        {
            try
            {
                if (m_SocketCommandResultVariable == null)
                {
                    FindResultVariable();
                }
                m_SocketCommandResultVariable.Value = value;
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);

            }
        }


        void WriteSocketCommand(object command)
        {
            try
            {
                string strcommand = command as string;
                if (!String.IsNullOrEmpty(strcommand))
                {
                    // Split with no separators breaks on whitespace, so "200 a b" gives command
                    // 200 with arguments "a" and "b", and "103" gives command 103 with none.
                    string[] cmdWords = strcommand.Split();
                    if (cmdWords.Length > 0)
                    {
                        int cmdNr = 0;
                        if (int.TryParse(cmdWords[0], out cmdNr))
                        {
                            // Arguments stay as the original strings, boxed as objects for the
                            // RobApi2 call.
                            List<object> cmdArgs = cmdWords.Skip(1).ToList<object>();
                            // The result is cleared before any work, so a reader sees an empty
                            // result until this command's outcome is written.
                            SetResultVariable("");
                            string result = "";
                            ((RW6Controller)_server._IRC5Controller).RobApi2Connection.Mastership.Rapid.ForceUpdate().Wait();
                            if (((RW6Controller)_server._IRC5Controller).RobApi2Connection.Mastership.Rapid.Holdmastership)
                            {
                                //if user is requesting to send Start Continue and no param
                                if (cmdNr == 103)
                                {
                                    IPaint paint = _server.ParentMachine.GetProcess<IPaint>();
                                    // With no paint process, command 103 falls through to the
                                    // normal send path below.
                                    if (paint != null)
                                    {
                                        // With arguments, only a warning is logged: nothing is
                                        // sent and the result stays empty.
                                        if (cmdArgs.Count > 0)
                                        {
                                            // we are rejecting param started with 103 because we are asking logger to display message.
                                            Operator.LogWarningMessage("SocketCommand", "Can only send Start Continue while RobView have Rapid Master");
                                        }
                                        else
                                        {
                                            //call directly into process object to do start continue
                                            paint.PaintCommands.Start(StartupMode.Continue);
                                        }
                                        // Both branches return here, leaving the result variable
                                        // at the empty string set earlier.
                                        return;
                                    }


                                }
                                // Commands 104 and 107 are refused while this tool holds Rapid
                                // mastership, with Error as the result.
                                if (cmdNr == 104 || cmdNr == 107)
                                {
                                    Operator.LogWarningMessage("Paint Commands", string.Format("RobView can not hold master when sending paint command {0}", cmdNr));
                                    SetResultVariable(CommandClient.CmdResult.Error.ToString());
                                    return;
                                }


                            }
                            // Result blocks this background task until the controller answers; a
                            // failure surfaces as an exception, caught below, whose message
                            // becomes the result.
                            CommandResult cr = ((RW6Controller)_server._IRC5Controller).RobApi2Connection.Paint.Command.ExecuteCommandAsync((CommandId)cmdNr, cmdArgs.ToArray()).Result;

                            // for paint command, we log every command sent
                            Change.LogDataChange("RW6_" + _server.IPAddress + "@" + _server.ParentMachine.Name, "Socket PCP", "Socket command was sent to the controller",
                                                                                            "", command);
                            _value = "";
                            if (cr != null)
                            {
                                // Success with data gives the data; success without data gives,
                                // for command 105, "105 0"; failure gives the text of cr.Result; a
                                // null cr leaves the result empty.
                                if (cr.Success)
                                {
                                    if (!string.IsNullOrEmpty(cr.Data))
                                    {
                                        result = cr.Data;
                                    }
                                    else
                                    {
                                        result = cmdNr.ToString() + " " + "0";
                                    }
                                }
                                else
                                {
                                    result = cr.Result.ToString();

                                }


                            }

                            SetResultVariable(result);
                        }
                        else
                        {
                            // Reached when the first word is not an integer, as in "start 1".
                            SetResultVariable("No command number");
                        }

                    }


                }
                else
                {
                    SetResultVariable("command object was empty");
                }
            }
            catch (Exception ex)
            {
                // Any exception on this path ends up as "error: " plus its message in the result
                // variable, so writers always get some outcome.
                SetResultVariable("error: " + ex.Message);
                Internal.LogExceptionAsDebug(ex);
            }
        }

        public override object Value
        {
            get
            {
                // Reads return the backing field, which the write path resets to empty; the
                // command outcome is only in the result variable.
                return _value;
            }
            set
            {
                // The setter returns at once and the command runs on the thread pool, so callers
                // must watch the result variable to learn the outcome.
                Task.Run(() =>
                {
                    WriteSocketCommand(value.ToString());
                }
                );

            }
        }

        public override string Unit
        {
            get { return "string"; }
        }
    }
}
