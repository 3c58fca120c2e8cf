/*
 * Routes event-log messages from the plant structure's machines to the main form's event log
 * field. The constructor hooks every machine already present and then subscribes to
 * plant-structure creation and removal, so later machines are hooked and unhooked too. For each
 * machine it connects the controller's event log, the IPS and each data server, and subscribes to
 * the machine's own content events so parts swapped in later follow the same path. A controller
 * that has no EventLog yet is parked in a locked list and retried by a one-shot thread-pool timer
 * every 3 seconds until all have connected.
 */
using System.Collections.Generic;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView
{
	/// <summary>
	/// Handles the eventlog events
	/// </summary>
	internal class EventLog
	{
		private MainForm m_mainForm;
		/// <summary>
		/// Supplies the plant structure read by the PlantStructure property, which the acknowledge
		/// handler scans for a message still waiting to be shown.
		/// </summary>
		private RobView m_robView;

        // Controllers that are on but do not yet have an EventLog.  The EventLog is connected after 
        // a timeout if it becomes available.
        private System.Threading.Timer _missingEventLogTimer;
        /// <summary>
        /// Shared between the timer callback on a thread-pool thread and whatever thread connects
        /// controllers, so every access locks on the list itself.
        /// </summary>
        private List<IController> _controllersMissingEventLog = new List<IController>();

		public EventLog( MainForm mainForm, RobView robView )
		{
			m_mainForm = mainForm;
			m_robView = robView;

			// Runs last because the handlers it attaches write to m_mainForm, which must already
			// be set when the first message arrives.
			ConnectElogEvents();
		}

        private void ConnectElogEvents()
        {
            // Existing machines are hooked once here; machines added later reach
            // ConnectMachineElogEvents through the ElementCreated handler below.
            IList<IMachine> machines = ((IElement)MainForm.theRobView.PlantStructure).GetAllElements<IMachine>();
            foreach (IMachine machine in machines)
            {
                ConnectMachineElogEvents(machine);
            }

            // Uses the static MainForm.theRobView, not the m_robView field.
            MainForm.theRobView.PlantStructure.ElementCreated += new ElementChange(PlantStructure_ElementCreated);
            MainForm.theRobView.PlantStructure.ElementRemoved += new ElementChange(PlantStructure_ElementRemoved);
        }

        private IPlantStructure PlantStructure
        {
            get { return m_robView.PlantStructure; }
        }

        void PlantStructure_ElementRemoved(IElement element)
        {
            // Non-machine elements cast to null, and DisconnectMachineElogEvents ignores null, so
            // only machines are unhooked.
            IMachine machine = element as IMachine;
            DisconnectMachineElogEvents(machine);
        }

        void PlantStructure_ElementCreated(IElement element)
        {
            IMachine machine = element as IMachine;
            ConnectMachineElogEvents(machine);
        }

        #region PluginAPI.Controller
        /// <summary>
        /// Eventlog event for controller
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="msg"></param>
        private void EventLog_ElogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController controller, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.IElogMessage msg)
        {
            // Builds the shown line as timestamp, " - ", source, ": ", title, and passes the
            // severity along with it.
            m_mainForm.UpdateEventLogField(msg.TimeStamp.ToString() + " - " + msg.Source + ": " + msg.Title, msg.Severity);
        }
        #endregion

        #region IPS
        /// <summary>
        /// Eventlog event for ips
        /// </summary>
        /// <param name="sender">The IPS</param>
        /// <param name="msg">The message</param>
        private void ips_ElogMessage(IIPS sender, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IElogMessage msg)
        {
            // The source shown is the parent machine's name; ConnectIPSElog only subscribes this
            // handler when ParentMachine is non-null.
            m_mainForm.UpdateEventLogField(msg.TimeStamp.ToString() + " - " + sender.ParentMachine.Name + ": " + msg.Message, msg.Severity);
        }
        #endregion

        #region Acknowledge
        /// <summary>
        /// Hanle the acknowledge event from the PluginAPI
        /// </summary>
        /// <param name="controller">controller</param>
        private void EventLog_AcknowledgedElogMessages(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController controller)
        {
            //No messages left to display cheak other controllers
            foreach (IMachine m in this.PlantStructure.GetAllElements<IMachine>()) 
            {
                // Shows the last message of the first machine, in plant-structure order, whose
                // controller still has one, then stops. For example, if the first machine has none
                // and the second has one, the second's message is shown; if no machine has one,
                // the field is cleared.
                if(m.Controller != null && m.Controller.EventLog != null && m.Controller.EventLog.LastElogMessage != null)
                {
                    m_mainForm.UpdateEventLogField(m.Controller.EventLog.LastElogMessage.TimeStamp.ToString() + " - " + m.Controller.EventLog.LastElogMessage.Source + ": " + m.Controller.EventLog.LastElogMessage.Title, m.Controller.EventLog.LastElogMessage.Severity);
                    return;
                }
            }
            m_mainForm.ClearEventLogField();
        }
        #endregion

        #region Servers
        /// <summary>
        /// Eventlog event for servers
        /// </summary>
        /// <param name="TimeStamp"></param>
        /// <param name="server"></param>
        /// <param name="Source"></param>
        /// <param name="Severity"></param>
        /// <param name="Message"></param>
        void Server_OnAlarmMessage(System.DateTime TimeStamp, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServer server, string Source, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity Severity, string Message)
        {
            // For example, an alarm from server "S1" shows as its timestamp followed by " - S1: "
            // and the message text.
            m_mainForm.UpdateEventLogField(TimeStamp.ToString() + " - " + server.Name + ": " + Message, Severity);
        }
        #endregion 

        #region Event connection

        #region Machines
        private void ConnectMachineElogEvents(IMachine machine)
        {
            if (machine != null)
            {
                // Both callees accept a null controller or IPS, so a machine without one is still
                // hooked for its servers.
                ConnectControllerElog(machine.Controller);
                ConnectIPSElog(machine.IPS);
                
                foreach (IServer server in machine.Servers)
                {
                    // Only servers that are IDataServer raise OnAlarmMessage; other servers are
                    // skipped.
                    IDataServer dataServer = server as IDataServer;
                    if (dataServer != null)
                    {
                        ConnectDataServerElog(dataServer);
                    }
                }

                // Each += adds one more handler, so connecting the same machine twice without a
                // disconnect between would deliver its content events twice.
                machine.ControllerCreated += new ContentChange<IMachine, IController>(machine_ControllerCreated);
                machine.ControllerRemoved += new ContentChange<IMachine, IController>(machine_ControllerRemoved);
                machine.IPSCreated += new ContentChange<IMachine, IIPS>(machine_IPSCreated);
                machine.IPSRemoved += new ContentChange<IMachine, IIPS>(machine_IPSRemoved);
                machine.ServerCreated += new ContentChange<IMachine, IServer>(machine_ServerCreated);
                machine.ServerRemoved += new ContentChange<IMachine, IServer>(machine_ServerRemoved);
            }
        }

        private void DisconnectMachineElogEvents(IMachine machine)
        {
            if (machine != null)
            {
                DisconnectControllerElog(machine.Controller);
                DisconnectIPSElog(machine.IPS);

                foreach (IServer server in machine.Servers)
                {
                    // Servers that are not IDataServer become null here and are ignored by
                    // DisconnectDataServerElog.
                    DisconnectDataServerElog(server as IDataServer);
                }

                // A new delegate for the same target and method compares equal to the one added,
                // so -= removes the subscription made in ConnectMachineElogEvents.
                machine.ControllerCreated -= new ContentChange<IMachine, IController>(machine_ControllerCreated);
                machine.ControllerRemoved -= new ContentChange<IMachine, IController>(machine_ControllerRemoved);
                machine.IPSCreated -= new ContentChange<IMachine, IIPS>(machine_IPSCreated);
                machine.IPSRemoved -= new ContentChange<IMachine, IIPS>(machine_IPSRemoved);
                machine.ServerCreated -= new ContentChange<IMachine, IServer>(machine_ServerCreated);
                machine.ServerRemoved -= new ContentChange<IMachine, IServer>(machine_ServerRemoved);
            }
        }
        #endregion

        #region Controllers
        private void ConnectControllerElog(IController controller)
        {
            if (controller != null)
            {
                // The controller is queued for a retry instead of being skipped, since its
                // EventLog may appear later.
                if (controller.EventLog == null)
                {
                    Logger.Internal.LogMessage(Severity.Warning, "RobView", "Unable to connect to EventLog (==null) on {0}", controller.Name);

                    lock (_controllersMissingEventLog)
                    {
                        _controllersMissingEventLog.Add(controller);
                    }

                    // Only one timer is armed at a time; controllers queued while it is pending
                    // are picked up by the same callback.
                    if (_missingEventLogTimer == null)
                    {
                        // Due in 3000 ms with period -1, so it fires once; ConnectToEventLog
                        // rearms it while controllers remain.
                        _missingEventLogTimer = new System.Threading.Timer(this.ConnectToEventLog, null, 3000, -1);
                    }
                }
                else if (controller.EventLog != null)
                {
                    // Messages update the field, and acknowledgements make
                    // EventLog_AcknowledgedElogMessages look for another message to show.
                    controller.EventLog.ElogMessage += new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.ElogMessageEventHandler(EventLog_ElogMessage);
                    controller.EventLog.AcknowledgedElogMessages += new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.AcknowledgedDelegate(EventLog_AcknowledgedElogMessages);
                }
            }
        }

        private void ConnectToEventLog(object state)
        {
            // Make a copy since the collection is modified when eventlogs 
            // are created.
            List<IController> copy = new List<IController>();
            lock( _controllersMissingEventLog )
            {
                // Draining the list under the lock lets ConnectControllerElog re-add controllers
                // that still lack an EventLog while the copy is being walked.
                copy.AddRange( _controllersMissingEventLog );
                _controllersMissingEventLog.Clear();
            }

            foreach( IController controller in copy )
            {
                // A controller still missing its EventLog is re-queued here, and since the timer
                // field is not null, no second timer is created.
                this.ConnectControllerElog( controller );
            }

            lock( _controllersMissingEventLog )
            {
                // For example, with three controllers queued and one connecting, two are re-queued
                // and the timer is rearmed for another 3000 ms.
                if( _controllersMissingEventLog.Count > 0 )
                {
                    _missingEventLogTimer.Change( 3000, Timeout.Infinite );
                }
                else
                {
                    // Clearing the field lets the next controller found without an EventLog start
                    // a fresh timer.
                    _missingEventLogTimer = null;
                }
            }
        }

        private void DisconnectControllerElog(IController controller)
        {
            // Controllers without an EventLog have no handlers to remove, so they are skipped.
            if (controller != null && controller.EventLog != null)
            {
                controller.EventLog.ElogMessage -= new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.ElogMessageEventHandler(EventLog_ElogMessage);
                controller.EventLog.AcknowledgedElogMessages -= new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.AcknowledgedDelegate(EventLog_AcknowledgedElogMessages);
            }
        }
        #endregion

        #region IPS
        private void ConnectIPSElog(IIPS ips)
        {
            // The IPS's own messages are hooked only when its machine has no controller, so the
            // controller's event log is the source otherwise.
            if (ips != null && ips.ParentMachine != null && ips.ParentMachine.Controller == null)
            {
                ips.ElogMessage += new ElogMessageDelegate(ips_ElogMessage);
            }

            // The IPS data server's alarms are hooked whether or not a controller is present.
            if (ips != null && ips.DataServer != null)
            {
                ips.DataServer.OnAlarmMessage += new AlarmMessageCallback(Server_OnAlarmMessage);
            }
        }

        private void DisconnectIPSElog(IIPS ips)
        {
            if (ips != null)
            {
                // disconnect standard IPS (no controller)
                ips.ElogMessage -= new ElogMessageDelegate(ips_ElogMessage);

                if (ips.DataServer != null)
                {
                    // Mirrors the data-server subscription made in ConnectIPSElog.
                    ips.DataServer.OnAlarmMessage -= new AlarmMessageCallback(Server_OnAlarmMessage);
                }
            }
        }
        #endregion

        #region Servers
        private void ConnectDataServerElog(IDataServer server)
        {
            if (server != null)
            {
                // All server alarms share Server_OnAlarmMessage, which labels each line with the
                // server's name.
                server.OnAlarmMessage += new AlarmMessageCallback(Server_OnAlarmMessage);
            }
        }

        private void DisconnectDataServerElog(IDataServer server)
        {
            if (server != null)
            {
                server.OnAlarmMessage -= new AlarmMessageCallback(Server_OnAlarmMessage);
            }
        }
        #endregion

        #endregion

        #region Machine events
        void machine_ControllerCreated(IElement element, object content)
        {
            // The content arrives as object, so it is cast; a non-controller becomes null and is
            // ignored.
            var controller = content as IController;
            ConnectControllerElog(controller);
        }

        void machine_ControllerRemoved(IElement element, object content)
        {
            var controller = content as IController;
            DisconnectControllerElog(controller);
        }

        void machine_IPSRemoved(IMachine element, IIPS content)
        {
            // Removes both the IPS message handler and its data server alarm handler.
            DisconnectIPSElog(content);
        }

        void machine_IPSCreated(IMachine element, IIPS content)
        {
            ConnectIPSElog(content);
        }

        void machine_ServerRemoved(IMachine element, IServer content)
        {
            // Non-data servers cast to null and are ignored, matching machine_ServerCreated.
            DisconnectDataServerElog(content as IDataServer);
        }

        void machine_ServerCreated(IMachine element, IServer content)
        {
            ConnectDataServerElog(content as IDataServer);
        }
        #endregion
    }
}
