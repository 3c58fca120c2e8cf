/*
 * Keeps the event log database in step with the plant structure by saving controller event log
 * messages, data server alarms, and IPS messages from machines without a controller through the
 * broker. Startup runs on a background thread that connects the existing machines and then follows
 * machines, controllers, IPSs and servers as they are added or removed. When a controller is or
 * becomes connected, its stored messages are compared with the database and missing ones are
 * inserted. Controllers whose EventLog is still null are queued and retried by a one-shot timer
 * every three seconds until none remain.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using IElogMessage = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.IElogMessage;
using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    class PlantStructureHandler : IDisposable
    {
        #region private variables

        /// <summary>
        /// Assigned at the top of Start before any subscription is made, so every handler that
        /// saves a message finds it set.
        /// </summary>
        private IEventLogMessageBroker broker;
        private EventLogMessageTimeOffsetHandler m_eventLogMessageTimeOffsetHandler;
        /// <summary>
        /// Controllers whose EventLog was null when connecting. The list is shared between the
        /// connecting thread and the timer callback, so every access locks on the list itself.
        /// </summary>
        private List<IController> _controllersMissingEventLog = new List<IController>();
        /// <summary>
        /// The one-shot retry timer; it is null when no retry is pending, and ConnectEventLog uses
        /// that to decide whether to create one.
        /// </summary>
        private Timer _missingEventLogTimer;
        #endregion

        #region Construct

        public PlantStructureHandler ()
        {
            // Start runs on its own below-normal thread, so the constructor returns without
            // waiting for every machine to be connected.
            Thread workThread = new Thread(Start);
            workThread.Priority = ThreadPriority.BelowNormal;
            workThread.Name = "PlantStructureHandler startup";
            workThread.Start();
        }

        #endregion

        #region public methods

        public void Start()
        {
            // The broker and the time offset handler must exist before any machine is connected,
            // because connecting can start database checks and message handlers that use both.
            broker = EventLogBrokerFactory.Current.GetEventLogMessageBroker();
            m_eventLogMessageTimeOffsetHandler = new EventLogMessageTimeOffsetHandler();
            
            // Go through all machines and connect to any controllers or IPSs.
            foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                ConnectMachine(machine);
            }

            // From here on, machines added to or removed from the plant are connected or
            // disconnected through the two handlers below, and Dispose removes these
            // subscriptions.
            PluginAPI.RobView.API.PlantStructure.ElementCreated += PlantStructure_ElementCreated;
            PluginAPI.RobView.API.PlantStructure.ElementRemoved += PlantStructure_ElementRemoved;
        }
        
        #endregion
        
        #region Plant Structure in eventlog

        private void PlantStructure_ElementRemoved(IElement element)
        {
            IMachine machine = element as IMachine;
            if (machine != null)
            {
                DisconnectMachine(machine);
            }
        }

        private void PlantStructure_ElementCreated(IElement element)
        {
            IMachine machine = element as IMachine;
            if (machine != null)
            {
                ConnectMachine(machine);
            }
        }

        /// <summary>
        /// A machine with both a controller and an IPS gets its messages from the controller event
        /// log only, because ConnectIPS subscribes to IPS messages only when the parent machine has
        /// no controller.
        /// </summary>
        private void ConnectMachine(IMachine machine)
        {
            // Check for controller.
            if (machine.Controller != null)
            {
                ConnectController(machine.Controller);
            }

            // Check for Servers that IServer is derived from IDataServer
            if (machine.Servers != null && machine.Servers.Count > 0)
            {
                foreach (IServer server in machine.Servers)
                {
                    if(server is IDataServer)
                    {
                        ConnectServer(server as IDataServer);
                    }
                }
            }
            // Check for IPS.
            if (machine.IPS != null)
            {
                ConnectIPS(machine.IPS);
            }

            // Register to any change in machine.
            machine.ControllerCreated += machine_ControllerCreated;
            machine.ControllerRemoved += machine_ControllerRemoved;
            machine.IPSCreated += machine_IPSCreated;
            machine.IPSRemoved += machine_IPSRemoved;
            machine.ServerCreated += machine_ServerCreated;
            machine.ServerRemoved += machine_ServerRemoved;
        }

        /// <summary>
        /// Mirrors ConnectMachine: it detaches the current controller, data servers and IPS, then
        /// drops the machine's change subscriptions so later changes no longer reach this handler.
        /// </summary>
        private void DisconnectMachine(IMachine machine)
        {
            // Disconnect from any existing controllers or IPSs.
            if (machine.Controller != null)
            {
                DisconnectController(machine.Controller);
            }
            if (machine.Servers != null && machine.Servers.Count > 0)
            {
                foreach (IServer server in machine.Servers)
                {
                    if(server is IDataServer)
                    {
                        DisconnectServer(server as IDataServer);
                    }
                }
            }
            if (machine.IPS != null)
            {
                DisconnectIPS(machine.IPS);
            }

            // Unregister from change in machine.
            machine.ControllerCreated -= machine_ControllerCreated;
            machine.ControllerRemoved -= machine_ControllerRemoved;
            machine.IPSCreated -= machine_IPSCreated;
            machine.IPSRemoved -= machine_IPSRemoved;
            machine.ServerCreated -= machine_ServerCreated;
            machine.ServerRemoved -= machine_ServerRemoved;
        }

        private void ConnectController(IController controller)
        {
            if (controller != null)
            {
                ConnectEventLog(controller);
                controller.ConnectionChanged += Controller_ConnectionChanged;
            }
        }

        private void ConnectEventLog(IController controller)
        {
            if (controller.EventLog != null)
            {
                // Stored messages are compared with the database here only when the controller is
                // already connected; otherwise Controller_ConnectionChanged does this once it
                // connects.
                if (controller.Connected)
                {
                    CheckControllerLogAgainsDatabase(controller);
                }
                if (controller.EventLog != null)
                {
                    controller.EventLog.ElogMessage += this.EventLog_ElogMessage;
                    Logger.Internal.LogDebugMessage("PlantStructureHandler", "Connect to controller eventlog {0}", controller.Name);
                }
                // The IPS handler can be present if the IPS was connected while the machine had no
                // controller; removing it leaves the controller event log as the only source.
                if (controller.ParentMachine != null && controller.ParentMachine.IPS != null)
                {
                    // Make sure we are not connected twice. This will happen if the machine has both an IPS and a Controller.
                    controller.ParentMachine.IPS.ElogMessage -= this.ips_ElogMessage;
                }
            }
            else
            {
                // Need to keep a list of all controllers and try later when the object is not null.
                Logger.Internal.LogWarningMessage("PlantStructureHandler", "Unable to connect controller eventlog since object is null");
                lock (_controllersMissingEventLog)
                {
                    _controllersMissingEventLog.Add(controller);
                }
                // A timer is created only when none is pending, so controllers queued close
                // together share one retry; a period of -1 makes it fire once, after 3000 ms.
                if (_missingEventLogTimer == null)
                {
                    // Create a testtimer to check for objects again later.
                    _missingEventLogTimer = new Timer(ConnectToEventLog, null, 3000, -1);
                }
            }
        }

        /// <summary>
        /// Timer event for try to connect to missing eventlogs.
        /// </summary>
        /// <param name="state"></param>
        private void ConnectToEventLog(Object state)
        {
            // The queue is copied and cleared under the lock, then retried outside it. A
            // controller whose EventLog is still null is queued again by ConnectEventLog, and
            // since the timer field is still set, no new timer is created.
            List<IController> tmpList = new List<IController>();
            lock (_controllersMissingEventLog)
            {
                tmpList.AddRange(_controllersMissingEventLog);
                _controllersMissingEventLog.Clear();
            }

            // Loop pthrue instead to keep the lock as short as possible.
            foreach (IController controller in tmpList)
            {
                ConnectEventLog(controller);
            }

            // Clear up the timer.
            lock (_controllersMissingEventLog)
            {
                // Example: of three queued controllers, one still lacks an EventLog and is
                // re-added, so Count is 1 and the same timer is rearmed for another 3000 ms. With
                // Count 0, the field is cleared so the next failure creates a new timer.
                if (_controllersMissingEventLog.Count > 0)
                {
                    _missingEventLogTimer.Change(3000, -1);
                }
                else
                {
                    _missingEventLogTimer = null;
                }
            }
        }

        private void ConnectServer(IDataServer dataServer)
        {
            if (dataServer != null)
            {
                dataServer.OnAlarmMessage += dataServer_OnAlarmMessage;
            }
        }

        private void ConnectIPS(IIPS ips)
        {
            if (ips != null)
            {
                // All IPS alarms are logged if no RAPID instance exist.
                if (ips.ParentMachine != null && ips.ParentMachine.Controller == null)
                {
                    ips.ElogMessage += ips_ElogMessage;
                }

                // The IPS's data server is connected for alarm messages whether or not the IPS
                // messages themselves were subscribed.
                if (ips.DataServer != null)
                {
                    ConnectServer(ips.DataServer);
                }
            }
        }

        private void DisconnectController(IController controller)
        {
            if (controller != null)
            {
                if (controller.EventLog != null)
                {
                    controller.EventLog.ElogMessage -= this.EventLog_ElogMessage;
                }
                controller.ConnectionChanged -= Controller_ConnectionChanged;
            }
        }

        private void DisconnectServer(IDataServer dataServer)
        {
            if (dataServer != null)
            {
                dataServer.OnAlarmMessage -= dataServer_OnAlarmMessage;
            }
        }

        private void DisconnectIPS(IIPS ips)
        {
            if (ips != null)
            {
                ips.ElogMessage -= ips_ElogMessage;
                DisconnectServer(ips.DataServer);
            }
        }

        private void machine_ServerRemoved(IMachine element, IServer content)
        {
            DisconnectServer(content as IDataServer);
        }

        /// <summary>
        /// A server that is not an IDataServer becomes null through the as cast, and ConnectServer
        /// ignores it.
        /// </summary>
        private void machine_ServerCreated(IMachine element, IServer content)
        {
            ConnectServer(content as IDataServer);
        }

        private void machine_IPSRemoved(IMachine element, IIPS content)
        {
            DisconnectIPS(content);
        }

        private void machine_IPSCreated(IMachine element, IIPS content)
        {
            ConnectIPS(content);
        }

        private void machine_ControllerRemoved(IMachine element, IController content)
        {
            DisconnectController(content);
        }

        private void machine_ControllerCreated(IMachine element, IController content)
        {
            if (content != null)
            {
                ConnectController(content);
            }
        }

        /// <summary>
        /// Delegate method for registered Controller_ConnectionChanged event.
        /// </summary>
        /// <param name="controller">The controller associated with the event.</param>
        /// <param name="connected">True if new state is connected otherwise false.</param>
        private void Controller_ConnectionChanged(IController controller, bool connected)
        {
            // Each reconnection starts a new comparison of the controller's stored messages with
            // the database, so messages the controller kept while the connection was down can be
            // inserted.
            if (connected && controller != null)
            {
                CheckControllerLogAgainsDatabase(controller);
            }
        }
        
        private void dataServer_OnAlarmMessage(DateTime TimeStamp, IDataServer server, string Source, Severity Severity, string Message)
        {
            try
            {
                // Alarms are saved directly as an EventLogMessage, with the message text passed
                // both before and after the fixed -1 and 0 and the severity; no time offset check
                // is applied to them.
                broker.Save(new EventLogMessage(TimeStamp, Source, Message, -1, 0, (int)Severity, Message));
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogWarningMessage("Event logger", "Exception occured while trying to log message to database, check internal log for more detail");
            }
        }
        
        #endregion


        #region EventLog - handlers

        private void EventLog_ElogMessage(IController controller, IElogMessage msg)
        {
            // Live controller messages are flagged as new, so their timestamps go through the time
            // offset check before saving.
            WriteMessageToDatabase(new LoggerEventLogMessage(msg), true);
        }

        private void ips_ElogMessage(IIPS sender, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IElogMessage msg)
        {
            WriteMessageToDatabase(new LoggerEventLogMessage(sender, msg), true);
        }

        /// <summary>
        /// The scan runs on a thread-pool task that is not awaited, so callers such as the connect
        /// handlers return at once. Any exception, including one from reading a category or message
        /// list, ends the whole scan and goes to Log.Current.
        /// </summary>
        private void CheckControllerLogAgainsDatabase(IController controller)
        {
            _ = Task.Run(() =>
            {
                try
                {
                    
                    foreach (ICategory category in controller.EventLog.Categories)
                    {
                        IList<IElogMessage> messages = category.Messages;

                        foreach (IElogMessage msg in messages)
                        {
                            InsertIfMissing(msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Current.Write(ex);
                }
            });
        }

        private void InsertIfMissing(IElogMessage msg)
        {
            // A message counts as present when the broker finds the same source, timestamp and
            // number. A Number that is not an integer makes Int32.Parse throw, which ends the
            // surrounding scan.
            if (!broker.Exist(msg.Source, msg.TimeStamp, Int32.Parse(msg.Number)))
            {
                // Backfilled messages are flagged as not new, so they skip the time offset check.
                WriteMessageToDatabase(new LoggerEventLogMessage(msg), false);
            }
        }

        private void WriteMessageToDatabase(LoggerEventLogMessage msg, bool newMessage)
        {
            // Only check correct time for new messages
            if (newMessage)
            {
                m_eventLogMessageTimeOffsetHandler.Check(msg);
            }

            try
            {
                // A failed save is reported twice, with full detail to the internal log and a
                // short warning to the operator log, and the message is not retried.
                broker.Save(msg);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogWarningMessage("Event logger", "Exception occured while trying to log message to database, check internal log for more detail");
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Plant structure events are removed first, so no machine is connected while the
            // existing ones are being disconnected.
            PluginAPI.RobView.API.PlantStructure.ElementCreated -= PlantStructure_ElementCreated;
            PluginAPI.RobView.API.PlantStructure.ElementRemoved -= PlantStructure_ElementRemoved;

            foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                DisconnectMachine(machine);
            }

        }
        #endregion
    }
}
