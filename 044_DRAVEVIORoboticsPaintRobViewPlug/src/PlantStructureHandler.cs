/*
 * Watches the plant structure for machines and raises ElementConnected whenever a controller or
 * IPS on any machine reports that it has connected. Construction starts a background thread that
 * hooks every machine already present and then subscribes to plant-level create and remove events,
 * so later machines get hooked and removed ones unhooked. Hooking a machine attaches
 * connection-change handlers to its controller and IPS. It also subscribes to the machine's own
 * create and remove events for those parts, so parts added later are followed too. Dispose
 * reverses this for the plant and for every current machine.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Threading;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool {
    internal class PlantStructureHandler {

        /// <summary>
        /// Raised with arguments that hold only the connected controller or IPS; the other two
        /// references are null.
        /// </summary>
        public event EventHandler<ElementConnectedEventArgs> ElementConnected;

        /// <summary>
        /// Scanning runs on a separate below-normal-priority thread, so the constructor returns at
        /// once and machines are hooked in the background.
        /// </summary>
        public PlantStructureHandler() {
            Thread thread = new Thread( new ThreadStart( Start ) );
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Name = "PlantStructureHandler startup";
            thread.Start();
        }

        /// <summary>
        /// The null check means that raising the event with no subscribers does nothing.
        /// </summary>
        private void OnElementConnected( ElementConnectedEventArgs args ) {
            if ( ElementConnected != null ) {
                ElementConnected( this, args );
            }
        }

        /// <summary>
        /// Existing machines are hooked before the plant-level handlers are attached; those
        /// handlers then catch machines created afterwards.
        /// </summary>
        public void Start() {
            foreach ( IMachine machine in API.PlantStructure.GetAllElements<IMachine>() ) {
                ConnectMachine( machine );
            }
            API.PlantStructure.ElementCreated += new ElementChange( PlantStructure_ElementCreated );
            API.PlantStructure.ElementRemoved += new ElementChange( PlantStructure_ElementRemoved );
        }

        /// <summary>
        /// Only machine removals matter here; the as-cast yields null for other element types,
        /// which are then ignored.
        /// </summary>
        void PlantStructure_ElementRemoved( IElement element ) {
            IMachine machine = element as IMachine;
            if ( machine != null ) {
                DisconnectMachine( machine );
            }
        }

        void PlantStructure_ElementCreated( IElement element ) {
            IMachine machine = element as IMachine;
            if ( machine != null ) {
                ConnectMachine( machine );
            }
        }

        /// <summary>
        /// File servers are picked out of the server list by type, and other server kinds are
        /// skipped. The six machine subscriptions keep this machine's later controller, IPS and
        /// server changes tracked.
        /// </summary>
        private void ConnectMachine( IMachine machine ) {
            if ( machine.Controller != null ) {
                ConnectController( machine.Controller );
            }
            if ( machine.Servers != null && machine.Servers.Count > 0 ) {
                foreach ( IServer server in machine.Servers ) {
                    if ( server is IFileServer ) {
                        ConnectServer( server as IFileServer );
                    }
                }
            }
            if ( machine.IPS != null ) {
                ConnectIPS( machine.IPS );
            }
            machine.ControllerCreated += new ContentChange<IMachine, IController>( machine_ControllerCreated );
            machine.ControllerRemoved += new ContentChange<IMachine, IController>( machine_ControllerRemoved );
            machine.IPSCreated += new ContentChange<IMachine, IIPS>( machine_IPSCreated );
            machine.IPSRemoved += new ContentChange<IMachine, IIPS>( machine_IPSRemoved );
            machine.ServerCreated += new ContentChange<IMachine, IServer>( machine_ServerCreated );
            machine.ServerRemoved += new ContentChange<IMachine, IServer>( machine_ServerRemoved );
        }

        /// <summary>
        /// Mirrors ConnectMachine step for step. Removing a freshly built delegate works because C#
        /// delegate equality compares target and method, so it matches the one added earlier.
        /// </summary>
        private void DisconnectMachine( IMachine machine ) {
            if ( machine.Controller != null ) {
                DisconnectController( machine.Controller );
            }
            if ( machine.Servers != null && machine.Servers.Count > 0 ) {
                foreach ( IServer server in machine.Servers ) {
                    if ( server is IFileServer ) {
                        DisconnectServer( server as IFileServer );
                    }
                }
            }
            if ( machine.IPS != null ) {
                DisconnectIPS( machine.IPS );
            }
            machine.ControllerCreated -= new ContentChange<IMachine, IController>( machine_ControllerCreated );
            machine.ControllerRemoved -= new ContentChange<IMachine, IController>( machine_ControllerRemoved );
            machine.IPSCreated -= new ContentChange<IMachine, IIPS>( machine_IPSCreated );
            machine.IPSRemoved -= new ContentChange<IMachine, IIPS>( machine_IPSRemoved );
            machine.ServerCreated -= new ContentChange<IMachine, IServer>( machine_ServerCreated );
            machine.ServerRemoved -= new ContentChange<IMachine, IServer>( machine_ServerRemoved );
        }

        /// <summary>
        /// A null controller is skipped, so callers may pass a machine's missing controller without
        /// checking.
        /// </summary>
        private void ConnectController( IController controller ) {
            if ( controller != null ) {
                controller.ConnectionChanged += new PluginAPI.Controllers.ConnectionChangedEventHandler( Controller_ConnectionChanged );
            }
        }

        private void ConnectServer( IFileServer fileServer ) {
        }

        private void ConnectIPS( IIPS ips ) {
            if ( ips != null ) {
                ips.ConnectionChanged += new PluginAPI.IPS.ConnectionChangedEventHandler( ips_ConnectionChanged );
            }
        }

        private void DisconnectController( IController controller ) {
            if ( controller != null ) {
                controller.ConnectionChanged -= new PluginAPI.Controllers.ConnectionChangedEventHandler( Controller_ConnectionChanged );
            }
        }

        private void DisconnectServer( IFileServer fileServer ) {
        }

        private void DisconnectIPS( IIPS ips ) {
            if ( ips != null ) {
                ips.ConnectionChanged -= new PluginAPI.IPS.ConnectionChangedEventHandler( ips_ConnectionChanged );
            }
        }

        private void machine_ServerRemoved( IMachine element, IServer content ) {
            DisconnectServer( content as IFileServer );
        }

        private void machine_ServerCreated( IMachine element, IServer content ) {
            ConnectServer( content as IFileServer );
        }

        /// <summary>
        /// The removed IPS loses its handler, so it stops raising connect events through this
        /// class.
        /// </summary>
        private void machine_IPSRemoved( IMachine element, IIPS content ) {
            DisconnectIPS( content );
        }

        private void machine_IPSCreated( IMachine element, IIPS content ) {
            ConnectIPS( content );
        }

        /// <summary>
        /// Unhooks the removed controller so it no longer raises events through this handler.
        /// </summary>
        private void machine_ControllerRemoved( IMachine element, IController content ) {
            DisconnectController( content );
        }

        private void machine_ControllerCreated( IMachine element, IController content ) {
            if ( content != null ) {
                ConnectController( content );
            }
        }

        /// <summary>
        /// Only transitions to connected raise ElementConnected; disconnections are dropped.
        /// </summary>
        void Controller_ConnectionChanged( IController controller, bool connected ) {
            if ( connected ) {
                OnElementConnected( new ElementConnectedEventArgs( controller, null, null ) );
            }
        }

        /// <summary>
        /// Works as for controllers, but the IPS fills the second slot of the arguments.
        /// </summary>
        void ips_ConnectionChanged( IIPS ips, bool connected ) {
            if ( connected ) {
                OnElementConnected( new ElementConnectedEventArgs( null, ips, null ) );
            }
        }

        /// <summary>
        /// Plant-level handlers are removed first. Then every machine currently in the plant is
        /// unhooked, including its controller and IPS handlers.
        /// </summary>
        public void Dispose() {
            API.PlantStructure.ElementCreated -= new ElementChange( PlantStructure_ElementCreated );
            API.PlantStructure.ElementRemoved -= new ElementChange( PlantStructure_ElementRemoved );
            foreach ( IMachine machine in API.PlantStructure.GetAllElements<IMachine>() ) {
                DisconnectMachine( machine );
            }
        }
    }
}
