/*
 * Handles remote commands. SendOperation takes one RobViewData request, optionally logs a user in,
 * and requires a logged-in user when access control is on. It then optionally selects a machine
 * and runs the single action chosen by Operation. It returns a code with the accumulated text: 0
 * for success, -1 for login failures and exceptions, and -2 for missing targets or refused
 * actions. ReadyForCommand reports whether the host has finished starting. Every step goes through
 * the static API object, and the only instance state is the fixed list of supported codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Configuration;
using System.ServiceModel;
using System.Security.Cryptography;
using System.ServiceModel.Channels;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl;


namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
	public class CmdControlService: IControlService
	{

        //Add supported commands here
        List<int> _supportedCommands = new List<int>();

        /// <summary>
        /// These codes are exactly the ones the branches in SendOperation handle, so the final
        /// unsupported-command branch is reached only for other codes.
        /// </summary>
        public CmdControlService()
        {
            _supportedCommands.Add(1);
            _supportedCommands.Add(2);
            _supportedCommands.Add(3);
            _supportedCommands.Add(5);
            _supportedCommands.Add(6);
            _supportedCommands.Add(50);
            _supportedCommands.Add(99);
        }
        

        public CmdControlServiceResult SendOperation(RobViewData data)
        {
            // The process is marked as remotely driven before any check runs, so even a rejected
            // request sets the flag.
            CmdControlServiceProcess.SetRobViewStartedFromRemote();

            StringBuilder str = new StringBuilder();
            Int32 result = 0;
            
            String redirectLoggedInWarning;
           
            // A login is attempted only when both User and Password are given. Otherwise the
            // request runs as whoever is already logged in.
            if (data.User != null && data.Password != null)
            {
                redirectLoggedInWarning = "";
                // If a user with the same name is already current, Login is skipped and a note is
                // added instead. A failed Login returns -1 with the warning text the API filled
                // in.
                if (RobView.PluginAPI.RobView.API.UAS.CurrentUser != null && RobView.PluginAPI.RobView.API.UAS.CurrentUser.Name.Equals(data.User))
                {
                    redirectLoggedInWarning = String.Format("User: {0} is allready logged in", data.User);
                }
                else if (!RobView.PluginAPI.RobView.API.UAS.Login(data.User, data.Password, data.RemoteUser, out redirectLoggedInWarning))
                {
                    str.AppendLine(String.Format("Could not login user: {0}", data.User));
                    str.AppendLine(redirectLoggedInWarning);
                    return new CmdControlServiceResult(-1, str.ToString());
                }
                // This line is appended even when the warning is empty, which adds a blank line to
                // the message.
                str.AppendLine(redirectLoggedInWarning);
            }
            
            // With access control on, every operation needs a logged-in user. With it off, this
            // check passes even when no one is logged in.
            if (RobView.PluginAPI.RobView.API.UAS.UASEnabled && RobView.PluginAPI.RobView.API.UAS.CurrentUser==null)
            {
                str.AppendLine("No user is loged in");
                return new CmdControlServiceResult(-1, str.ToString());
            }

            IMachine machine;
            // Machine selection is optional and runs before the operation branch.
            if (data.MachineToSelect!=null && data.MachineToSelect.Length>0)
            {
                try
                {
                    machine = RobView.PluginAPI.RobView.API.PlantStructure.GetElement<IMachine>(data.MachineToSelect);
                    if (machine != null)
                    {
                        if (RobView.PluginAPI.RobView.API.PlantStructure.Selector.GetMachineSelector().Selected != machine)
                        {
                            RobView.PluginAPI.RobView.API.PlantStructure.Selector.GetMachineSelector().SetSelected(machine);

                            // The 50 ms pause happens only when the selection actually changes; an
                            // already selected machine adds no delay.
                            System.Threading.Thread.Sleep(50);

                            str.AppendLine("machine selected OK");
                        }
                        else
                        {
                            str.AppendLine("machine already selected");
                        }
                    }
                    else
                    {
                        // An unknown machine sets -2 but does not stop the request. The operation
                        // still runs, and the final code stays -2 unless a later branch returns
                        // early with its own code.
                        result = -2;
                        str.AppendLine(String.Format("Could not find Machine: {0}", (String.IsNullOrEmpty(data.MachineToSelect)? "": data.MachineToSelect)));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during lookup or selection ends the request with -1. The
                    // exception message and stack trace go back to the caller in the text.
                    Logger.Internal.LogException(ex);
                    str.AppendLine(ex.Message);
                    str.AppendLine(ex.StackTrace);
                    return new CmdControlServiceResult(-1, str.ToString());
                }
            }

            if (data.Operation ==  1)
            {
                try
                {
                    // ActivationData wins when it is present. Otherwise the plugin gets a
                    // two-element array of BrushDevice then BrushFileToOpen, either of which may
                    // be null.
                    ActivationData ad = new ActivationData();
                    if (data.ActivationData != null)
                    {
                        ad.UserData = data.ActivationData;
                    }
                    else
                    {
                        ad.UserData = new string[] { data.BrushDevice, data.BrushFileToOpen };
                    }

                    // An unknown plugin name returns -2 at once, without waiting for a login or
                    // checking rights.
                    IPlugin plugin = RobView.PluginAPI.RobView.API.Plugins.GetPluginByName(data.PluginToStart);
                    if (plugin!=null)
                    {
                        // UAS check to see if user has acces to command and plugin
                        WaitForUserToLogin(data);
                        

                        // If user don't have access lock the whole command
                        if (RobView.PluginAPI.RobView.API.UAS.GetAccessLevel(data.PluginToStart, "ShowPlugin") == PluginAPI.UAS.AccessLevel.NoAccess)
                        {
                            // NoAccess on the plugin's ShowPlugin right refuses activation with
                            // -2. Any other level lets ActivatePlugin run, and a false result from
                            // it also gives -2.
                            result = -2;
                            str.AppendLine("Current RobView user does not have UAS rights");
                        }
                        else if (RobView.PluginAPI.RobView.API.Plugins.ActivatePlugin(data.PluginToStart, ad))
                        {
                            str.AppendLine("Plugin was shown OK");
                        }
                        else
                        {
                            result = -2;
                            str.AppendLine("Could not show Plugin");
                        }
                    }
                    else
                    {
                        str.AppendLine(String.Format("Could not find plugin: {0}", (String.IsNullOrEmpty(data.PluginToStart) ? "" : data.PluginToStart)));
                        return new CmdControlServiceResult(-2, str.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    str.AppendLine(ex.Message);
                    str.AppendLine(ex.StackTrace);
                    return new CmdControlServiceResult(-1, str.ToString());
                }
            }
            else if (data.Operation == 2)
            {
                RobView.PluginAPI.RobView.API.GUI.TopMost = true;
                str.AppendLine("Top most set to TRUE");
            }
            else if (data.Operation == 3)
            {
                RobView.PluginAPI.RobView.API.GUI.TopMost = false;
                str.AppendLine("Top most set to FALSE");
            }
            else if (data.Operation == 5)
            {
                // The name is read before Logout so the message can say who was logged out. With
                // no current user, the message starts with an empty name and Logout is still
                // called.
                String name = "";
                if (RobView.PluginAPI.RobView.API.UAS.CurrentUser != null)
                {
                    name = RobView.PluginAPI.RobView.API.UAS.CurrentUser.Name;
                }

                RobView.PluginAPI.RobView.API.UAS.Logout();
                str.AppendLine(String.Format("{0} has been logged out", name));
            }
            else if (data.Operation == 6)
            {
                // Changing the remote user needs a non-null name and a logged-in user. Either
                // failure gives -2, and the text tells whether access control is off or no one is
                // logged in.
                if (data.RemoteUser == null)
                {
                    result = -2;
                    str.AppendLine("Could not change remote user to NULL");
                }
                else if (RobView.PluginAPI.RobView.API.UAS.CurrentUser == null)
                {
                    result = -2;
                    if (!RobView.PluginAPI.RobView.API.UAS.UASEnabled)
                    {
                        str.AppendLine("UAS is not enabled, not possible to set remote user");
                    }
                    else
                    {
                        str.AppendLine("No user is logged in");
                    }
                }
                else
                {
                    RobView.PluginAPI.RobView.API.UAS.ChangeRemoteUser(data.RemoteUser);
                    str.AppendLine(String.Format("Remote user has been changed to {0}", data.RemoteUser));
                }
            }
            else if (data.Operation == 50)
            {
                // Size, location and exit commands are refused with -2 unless the configuration is
                // in integration mode.
                if (!RobView.PluginAPI.RobView.API.Config.IntegrationMode)
                {
                    str.AppendLine("Setting RobView size and location is only allowed when running in Integration Mode, Change RobView Settings");
                    return new CmdControlServiceResult(-2, str.ToString());
                }

                // Only the exact value -1 in any of the four fields counts as missing. For
                // example, location (10, -1) is refused, while (0, 0) passes to
                // SetSizeAndLocation. No success text is added.
                if (data.WindowLocation.X == -1 || data.WindowLocation.Y == -1 || data.WindowSize.Height == -1 || data.WindowSize.Width == -1)
                {
                    str.AppendLine("Both windowSize and WindowLocation is needed with values greater than 0");
                    return new CmdControlServiceResult(-2, str.ToString());
                }
                RobView.PluginAPI.RobView.API.GUI.SetSizeAndLocation(data.WindowSize, data.WindowLocation);
            }
            else if (data.Operation == 99)
            {
                if (!RobView.PluginAPI.RobView.API.Config.IntegrationMode)
                {
                    str.AppendLine("Closing RobView is only allowed when running in Integration Mode, Change RobView Settings");
                    return new CmdControlServiceResult(-2, str.ToString());
                }

                RobView.PluginAPI.RobView.API.GUI.Exit();
            }
            else if (!_supportedCommands.Contains(data.Operation))
            {
                // An unknown code such as 4 only adds "Command: 4 is not supported". The code
                // stays 0, or -2 after a failed machine lookup.
                str.AppendLine(String.Format("Command: {0} is not supported", data.Operation));
            }
    
            return new CmdControlServiceResult(result, str.ToString());	
        }

        /// <summary>
        /// Polls once a second, at most 60 times, while access control is on and no one is logged
        /// in. It returns early when a user appears or access control is off. It reports nothing on
        /// timeout, leaving the following rights check to decide.
        /// </summary>
        private static void WaitForUserToLogin(RobViewData data)
        {
            int uasTimeout = 60;
            //Wait until user are logged in and the start plugin have been registred, before trying to set rights
            while (uasTimeout > 0 && RobView.PluginAPI.RobView.API.UAS.UASEnabled && RobView.PluginAPI.RobView.API.UAS.CurrentUser == null)
            {
                System.Threading.Thread.Sleep(1000);
                uasTimeout--;
            }
        }

        public bool ReadyForCommand()
        {
            // Ready only when the API object exists, initialization has finished and is waiting
            // for access control, the plant structure is loaded, and more than four plugin apps
            // are registered. For example, 5 apps gives true and 4 gives false.
            if (RobView.PluginAPI.RobView.API != null && 
                RobView.PluginAPI.RobView.API.InitializeFinishedAndWaitingForUAS &&
                RobView.PluginAPI.RobView.API.PlantStructure != null)
            {
                IList<IPlugin> apps = RobView.PluginAPI.RobView.API.Plugins.GetPluginApps();
                if (apps != null && apps.Count > 4)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
