/*
 * Watches every machine in the RobView plant structure and re-raises connection changes of their
 * controllers and IPS units as one ElementConnected event. The constructor starts a
 * below-normal-priority thread running Start. Start waits for the API, hooks the machines already
 * present, then subscribes to element creation and removal so later machines are hooked and
 * removed ones unhooked. Hooking a machine subscribes to its controller's and IPS's
 * ConnectionChanged and to its own content add and remove events, and unhooking mirrors each step.
 * Dispose undoes the plant-level subscriptions and unhooks all current machines.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
    class PlantStructureHandler
    {
        /// <summary>
        /// Raised with the controller or IPS and its new connection state, on whichever thread
        /// fired the underlying ConnectionChanged event.
        /// </summary>
        public event EventHandler<ElementConnectedEventArgs> ElementConnected;

        public PlantStructureHandler()
        {
            // Start runs off the constructing thread because it can block, sleeping until the
            // RobView API and its plant structure exist.
            Thread thread = new Thread(Start) { Priority = ThreadPriority.BelowNormal, Name = "PlantStructureHandler startup" };
            thread.Start();
        }

        private void OnElementConnected(ElementConnectedEventArgs args)
        {
            if (ElementConnected != null)
            {
                ElementConnected(this, args);
            }
        }

        public void Start()
        {
            // Polls once a second, with no upper limit on how long it waits.
            while (PluginAPI.RobView.API == null || PluginAPI.RobView.API.PlantStructure == null)
            {
                Thread.Sleep(1000);
            }

            // Machines that already exist are hooked here; machines added later arrive through
            // ElementCreated.
            foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                ConnectMachine(machine);
            }

            PluginAPI.RobView.API.PlantStructure.ElementCreated += new ElementChange(PlantStructure_ElementCreated);
            PluginAPI.RobView.API.PlantStructure.ElementRemoved += new ElementChange(PlantStructure_ElementRemoved);
        }

        /// <summary>
        /// Only machines are handled; any other removed element is ignored.
        /// </summary>
        void PlantStructure_ElementRemoved(IElement element)
        {
            IMachine machine = element as IMachine;

            if (machine != null)
            {
                DisconnectMachine(machine);
            }
        }

        void PlantStructure_ElementCreated(IElement element)
        {
            IMachine machine = element as IMachine;

            if (machine != null)
            {
                ConnectMachine(machine);
            }
        }

        private void ConnectMachine(IMachine machine)
        {
            if (machine.Controller != null)
            {
                ConnectController(machine.Controller);
            }

            // Only servers that implement IFileServer are passed on, and the others are skipped.
            if (machine.Servers != null && machine.Servers.Count > 0)
            {
                foreach (IServer server in machine.Servers)
                {
                    if (server is IFileServer)
                    {
                        ConnectServer(server as IFileServer);
                    }
                }
            }

            if (machine.IPS != null)
            {
                ConnectIPS(machine.IPS);
            }

            // These subscriptions let controllers, IPS units and servers that are added or removed
            // later be hooked or unhooked without reconnecting the whole machine.
            machine.ControllerCreated += new ContentChange<IMachine, IController>(machine_ControllerCreated);
            machine.ControllerRemoved += new ContentChange<IMachine, IController>(machine_ControllerRemoved);
            machine.IPSCreated += new ContentChange<IMachine, IIPS>(machine_IPSCreated);
            machine.IPSRemoved += new ContentChange<IMachine, IIPS>(machine_IPSRemoved);
            machine.ServerCreated += new ContentChange<IMachine, IServer>(machine_ServerCreated);
            machine.ServerRemoved += new ContentChange<IMachine, IServer>(machine_ServerRemoved);
        }

        private void DisconnectMachine(IMachine machine)
        {
            if (machine.Controller != null)
            {
                DisconnectController(machine.Controller);
            }

            if (machine.Servers != null && machine.Servers.Count > 0)
            {
                foreach (IServer server in machine.Servers)
                {
                    if (server is IFileServer)
                    {
                        DisconnectServer(server as IFileServer);
                    }
                }
            }

            if (machine.IPS != null)
            {
                DisconnectIPS(machine.IPS);
            }

            // Unsubscribing with fresh delegate instances works because delegate equality compares
            // target and method, so these remove the handlers added in ConnectMachine.
            machine.ControllerCreated -= new ContentChange<IMachine, IController>(machine_ControllerCreated);
            machine.ControllerRemoved -= new ContentChange<IMachine, IController>(machine_ControllerRemoved);
            machine.IPSCreated -= new ContentChange<IMachine, IIPS>(machine_IPSCreated);
            machine.IPSRemoved -= new ContentChange<IMachine, IIPS>(machine_IPSRemoved);
            machine.ServerCreated -= new ContentChange<IMachine, IServer>(machine_ServerCreated);
            machine.ServerRemoved -= new ContentChange<IMachine, IServer>(machine_ServerRemoved);
        }

        private void ConnectController(IController controller)
        {
            // Null is ignored, so callers may pass a machine's missing controller.
            if (controller != null)
            {
                controller.ConnectionChanged += new PluginAPI.Controllers.ConnectionChangedEventHandler(Controller_ConnectionChanged);
            }
        }

        private void ConnectServer(IFileServer fileServer)
        {
        }
       
        private void ConnectIPS(IIPS ips)
        {
            if (ips != null)
            {
                ips.ConnectionChanged += new PluginAPI.IPS.ConnectionChangedEventHandler(ips_ConnectionChanged);
            }
        }

        private void DisconnectController(IController controller)
        {
            // Null is ignored, mirroring ConnectController.
            if (controller != null)
            {
                controller.ConnectionChanged -= new PluginAPI.Controllers.ConnectionChangedEventHandler(Controller_ConnectionChanged);
            }
        }

        private void DisconnectServer(IFileServer fileServer)
        {
        }

        private void DisconnectIPS(IIPS ips)
        {
            if (ips != null)
            {
                ips.ConnectionChanged -= new PluginAPI.IPS.ConnectionChangedEventHandler(ips_ConnectionChanged);
            }
        }
       
        /// <summary>
        /// The as cast yields null for a server that is not a file server.
        /// </summary>
        void machine_ServerRemoved(IMachine element, IServer content)
        {
            DisconnectServer(content as IFileServer);
        }

        void machine_ServerCreated(IMachine element, IServer content)
        {
            ConnectServer(content as IFileServer);
        }

        void machine_IPSRemoved(IMachine element, IIPS content)
        {
            DisconnectIPS(content);
        }

        void machine_IPSCreated(IMachine element, IIPS content)
        {
            ConnectIPS(content);
        }

        void machine_ControllerRemoved(IMachine element, IController content)
        {
            DisconnectController(content);
        }

        void machine_ControllerCreated(IMachine element, IController content)
        {
            if (content != null)
            {
                ConnectController(content);
            }
        }
       
        /// <summary>
        /// Turns the controller's state change into an ElementConnected event that carries the
        /// controller and the new state.
        /// </summary>
        void Controller_ConnectionChanged(IController controller, bool connected)
        {
            OnElementConnected(new ElementConnectedEventArgs(controller, connected));
        }

        void ips_ConnectionChanged(IIPS ips, bool connected)
        {
            OnElementConnected(new ElementConnectedEventArgs(ips, connected));
        }

        /// <summary>
        /// Unsubscribes from plant structure changes first, then unhooks each machine currently in
        /// the structure. It reads PluginAPI.RobView.API directly, so the API and its plant
        /// structure must exist when this is called.
        /// </summary>
        public void Dispose()
        {
            PluginAPI.RobView.API.PlantStructure.ElementCreated -= new ElementChange(PlantStructure_ElementCreated);
            PluginAPI.RobView.API.PlantStructure.ElementRemoved -= new ElementChange(PlantStructure_ElementRemoved);

            foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                DisconnectMachine(machine);
            }
        }
    }
}
