/*
 * Models one plant-structure machine: one controller field, one IPS field, a list of servers and
 * an optional paint process, all rebuilt from the stored MachineInfo when the machine is
 * constructed. The public Create methods write their settings into the user configuration before
 * building the object. Their private overloads are called with saveConfig false while loading, so
 * nothing is rewritten. Create, delete, connection and readiness changes clear the cached status
 * image, and the Image getter then redraws it and recomputes MachineState. The paint process is
 * created only once a controller whose options contain "PaintWare" is present, either when it is
 * created or when it connects. Subscribers hear about changes through typed created/removed
 * events, each followed by ContentChanged.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess {
    using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
    using DRAVEVIO.Robotics.Paint.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.IPS;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
    using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
    using DRAVEVIO.Robotics.Paint.RobView.Process.Paint;
    using DRAVEVIO.Robotics.Paint.RobView.Replica;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Threading;

    /// <summary>
    /// Info, inherited from Element, holds the persisted machine configuration. Its Controllers,
    /// IPS and Servers collections are read when content is loaded and edited by the create and
    /// delete methods.
    /// </summary>
    public class Machine: Element, IMachine {

        /// <summary>
        /// Health of one part of the machine, combined by FindMachineState into MachineState; Gray
        /// marks a part that is absent.
        /// </summary>
        private enum ElementState {
            Green,
            Yellow,
            Red,
            Gray
        }

        /// <summary>
        /// Selects whether FireContentChanged raises the created or the removed event for the
        /// changed object.
        /// </summary>
        private enum ChangeType {
            Created,
            Removed
        }

        /// <summary>
        /// Raised by FireContentChanged and FireProcessCreated after any typed event they raise,
        /// including for a rename.
        /// </summary>
        public event ContentChangedDelegate ContentChanged;
        public event DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IPSReadyStateChangedDelegate IPSReadyStateChanged;
        public event ConnectionChangedDelegate ConnectionChanged;
        public event ContentChange<IMachine, IController> ControllerCreated;
        public event ContentChange<IMachine, IController> ControllerRemoved;
        public event ContentChange<IMachine, IIPS> IPSCreated;
        public event ContentChange<IMachine, IIPS> IPSRemoved;
        public event ContentChange<IMachine, IServer> ServerCreated;
        public event ContentChange<IMachine, IServer> ServerRemoved;
        /// <summary>
        /// Raised only from FireProcessCreated, which runs when the paint process reports it is
        /// initialized, not when the process object is constructed.
        /// </summary>
        public event ContentChange<IMachine, IProcess> ProcessCreated;

        private IController _controller;
        private IIPS _ips;
        /// <summary>
        /// Set at most once by CreateProcess and never reset in this class; whether it is null
        /// decides whether CheckProcessState draws a process state.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Paint _paint;
        /// <summary>
        /// Cached status image; null means stale, and the Image getter rebuilds it under
        /// lock(this).
        /// </summary>
        private Image _machineImage;
        /// <summary>
        /// Exposed only through the read-only wrapper returned by Servers; entries are added by
        /// CreateServer and removed by DeleteServer.
        /// </summary>
        private List<IServer> _servers = new List<IServer>();
        /// <summary>
        /// Also the lock object in CreateProcess, which makes sure only one paint process is ever
        /// created and added.
        /// </summary>
        private Processes _processes = new Processes();

        /// <summary>
        /// Initializes a new instance of the <see cref="Machine"/> class and creates its content.
        /// </summary>
        /// <param name="info">The machine info.</param>
        /// <param name="parent">The parent element.</param>
        public Machine(MachineInfo info, IElement parent) : base(info, parent) {
            // Runs inside the constructor, so handlers that callers attach afterwards do not see
            // the created events raised while content is loaded.
            CreateMachineContent();
        }

        /// <summary>
        /// Credentials used by SetupMatchingIPS for the FTP connection to the controller; they
        /// replace the default login only when both this and ControllerPassword are non-blank.
        /// </summary>
        private string _controllerUser = null;
        public string ControllerUser {
            get {
                return this._controllerUser;
            }
            set {
                this._controllerUser = value;
            }
        }

        private string _controllerPassword = null;
        public string ControllerPassword {
            get {
                return this._controllerPassword;
            }
            set {
                this._controllerPassword = value;
            }
        }

        public override string Name {
            get {
                return base.Name;
            }
            set {
                // After renaming, a string is passed as the content; it matches none of the typed
                // branches, so the image is cleared and only ContentChanged is raised.
                base.Name = value;
                FireContentChanged(ChangeType.Created, this.Name);
            }
        }

        public string PlantStructurePath {
            get {
                return Info.Path;
            }
        }

        /// <summary>
        /// Recomputed only when the image is rebuilt. Before the first read of Image this returns
        /// the initial Gray, and after a change it keeps the old value until Image is read again.
        /// </summary>
        public MachineState MachineState {
            get {
                return this._machineState;
            }
        }

        /// <summary>
        /// Gets the image of the machine, which can be displayed in the tree view.
        /// </summary>
        /// <value>The image of the machine.</value>
        public override Image Image {
            get {
                // Shares the lock with ClearImage so that a clear cannot interleave with the null
                // check and the rebuild.
                lock(this) {
                    if(_machineImage == null) {
                        CreateMachineImage();
                    }
                    return this._machineImage;
                }
            }
        }

        #region Machine Image
        private MachineState _machineState = MachineState.Gray;
        private ElementState _controllerState = ElementState.Gray;
        private ElementState _serversState = ElementState.Gray;
        private ElementState _ipsState = ElementState.Gray;
        private ElementState _processState = ElementState.Gray;

        /// <summary>
        /// Creates the machine image.
        /// </summary>
        private void CreateMachineImage() {
            // Every layer is drawn at the origin of this 300x300 bitmap, so the images stack as
            // overlays in the order drawn.
            Image myImage = new Bitmap(300, 300);
            using(Graphics g = Graphics.FromImage(myImage)) {
                // Starts true and passes through the controller and IPS checks, which set it false
                // for a missing or disconnected part. The process check must therefore run last.
                // The servers check neither reads nor changes it.
                bool processOk = true;
                // controller
                processOk = CheckControllerState(g, processOk);
                // servers
                CheckServersState(g);
                // ips
                processOk = CheckIpsState(g, processOk);
                // process
                CheckProcessState(g, processOk);

                // Must follow all four checks, because it reads the four state fields they set.
                FindMachineState();

                this._machineImage = myImage;
            }
        }

        /// <summary>
        /// elements => machine state
        ///    red          => red 
        ///    yellow       => yellow
        ///    not used     => gray
        ///    
        ///    all ok       => green
        /// </summary>
        private void FindMachineState() {
            // Priority is Red, then Yellow, then Gray, then Green. Example: controller Green,
            // servers Green, IPS Yellow (connected but not ready) and process Gray (no paint
            // process) gives Yellow, because Yellow is tested before Gray.
            if(this._controllerState == ElementState.Red ||
                this._serversState == ElementState.Red ||
                this._ipsState == ElementState.Red ||
                this._processState == ElementState.Red) {
                this._machineState = MachineState.Red;
                return;
            }
            if(this._controllerState == ElementState.Yellow ||
                this._serversState == ElementState.Yellow ||
                this._ipsState == ElementState.Yellow ||
                this._processState == ElementState.Yellow) {
                this._machineState = MachineState.Yellow;
                return;
            }
            if(this._controllerState == ElementState.Gray ||
                this._serversState == ElementState.Gray||
                this._ipsState == ElementState.Gray ||
                this._processState == ElementState.Gray) {
                this._machineState = MachineState.Gray;
                return;
            }
            // all ok
            this._machineState = MachineState.Green;
        }

        /// <summary>
        /// Checks the controller state.
        /// </summary>
        /// <param name="g">The Graphics.</param>
        /// <returns>if the controller state is ok</returns>
        private bool CheckControllerState(Graphics g, bool processOk) {
            // A missing controller is Gray rather than Red, but it still makes processOk false.
            if(this.Controller == null) {
                g.DrawImage(MachineImages.BR, new Point(0,0));
                processOk = false;
                this._controllerState = ElementState.Gray;
            }
            else {
                // Both a connected and a disconnected controller get the controller overlay. Only
                // a disconnected one turns Red and makes processOk false.
                if(this.Controller.Connected) {
                    g.DrawImage(MachineImages.BRG, new Point(0, 0));
                    this._controllerState = ElementState.Green;
                }
                else {
                    g.DrawImage(MachineImages.BRR, new Point(0, 0));
                    processOk = false;
                    this._controllerState = ElementState.Red;
                }
                g.DrawImage(MachineImages.Controller, new Point(0,0));

            }
            return processOk;
        }

        /// <summary>
        /// Checks the servers state.
        /// </summary>
        /// <param name="g">The Graphics.</param>
        private void CheckServersState(Graphics g) {
            // The servers part never becomes Red or Yellow; an empty list and a non-empty list
            // both give Green and differ only in the frame drawn.
            if(this.Servers == null) {
                g.DrawImage(MachineImages.BL, new Point(0, 0));
                this._serversState = ElementState.Gray;
                return;
            }
            // no servers -> drawn empty frame
            if(this.Servers.Count == 0) {
                g.DrawImage(MachineImages.BL, new Point(0, 0));
            }
            else {
                g.DrawImage(MachineImages.BLG, new Point(0, 0));
                g.DrawImage(MachineImages.Server, new Point(0, 0));
            }
            this._serversState = ElementState.Green;
        }

        /// <summary>
        /// Checks the ips state.
        /// </summary>
        /// <param name="g">The Graphics.</param>
        private bool CheckIpsState(Graphics g, bool processOk) {
            // Connected and ready gives Green. Connected but not ready gives Yellow and leaves
            // processOk unchanged. Disconnected gives Red and makes processOk false. No IPS gives
            // Gray and also makes processOk false.
            if(this.IPS == null) {
                g.DrawImage(MachineImages.TR, new Point(0,0));
                processOk = false;
                this._ipsState = ElementState.Gray;
            }
            else {
                if(this.IPS.Connected == true) {
                    if(this.IPS.IsReady == true) {
                        g.DrawImage(MachineImages.TRG, new Point(0,0));
                        this._ipsState = ElementState.Green;
                    }
                    else {
                        g.DrawImage(MachineImages.TRY, new Point(0, 0));
                        this._ipsState = ElementState.Yellow;
                    }
                }
                else {
                    g.DrawImage(MachineImages.TRR, new Point(0,0));
                    processOk = false;
                    this._ipsState = ElementState.Red;
                }
                g.DrawImage(MachineImages.IPS, new Point(0,0));
            }
			return processOk;
		}

        /// <summary>
        /// Loads the status image.
        /// </summary>
        /// <param name="g">The Graphics.</param>
        private void CheckProcessState(Graphics g, bool processOk) {
			// Without a paint process the process part is Gray whatever processOk says.
			if(this._paint == null) {
                g.DrawImage(MachineImages.TL, new Point(0,0));
                this._processState = ElementState.Gray;
                return;
            }
				
			// no booth verify system installed
            if(this.Servers == null || this.Servers.Count == 0) {
                if(processOk == true) {
                    g.DrawImage(MachineImages.LG, new Point(0,0));
                    this._processState = ElementState.Green;
                }
				else {
					g.DrawImage(this.IPS != null ? MachineImages.LR : MachineImages.L, new Point(0,0));
                    this._processState = ElementState.Red;
                }
				// connected to  IPS => tunnels
				if(this.IPS != null) {
					// The middle process overlay is drawn only when an IPS exists.
					g.DrawImage(MachineImages.ProcessMIDDLE, new Point(0,0));
				}						
				return;
			}
				
			// With at least one server the top layer set is used, with the same processOk rule
			// deciding Green or Red.
			if(processOk == true) {
                g.DrawImage(MachineImages.TLG, new Point(0, 0));
                this._processState = ElementState.Green;
			}
			else {
                g.DrawImage(MachineImages.TLR, new Point(0, 0));
                this._processState = ElementState.Red;
			}
			g.DrawImage(MachineImages.ProcessTOP, new Point(0,0));
		}
		#endregion Machine Image
		
		#region public properties
		/// <summary>
		/// Gets the machine's process manager.
		/// </summary>
		public Processes Processes {
			get {
				return this._processes;
			}
		}

		/// <summary>
		/// Gets the machine's description.
		/// </summary>
		public override string Description {
			get {
				// Builds four text blocks (machine, controller, IPS, servers) and joins them with
				// blank lines.
				string machineInfo = "Machine"
									+ " Name: " + this.Name;
				
				// controller
				string controllerInfo = "";
				// Read once into a local, and each controller field is then taken from that same
				// object.
				IController controller = this.Controller;
				if (controller != null)  {
					controllerInfo = "Controller Name: " + controller.Name;
					controllerInfo += "\nController IP: " + controller.IPAddress;
					controllerInfo += "\nController Version: " + controller.Version;
					controllerInfo += "\nController Type: " + controller.TypeName;
					controllerInfo += "\nController System: " + controller.SystemName;
				}
				else {
					controllerInfo = "Machine has no controller attached";
				}
				
				string ipsInfo = "";
				if(this.IPS != null) {
					ipsInfo = "IPS Name: " + this.IPS.Name;
					// The version line is added only when the IPS reports a version.
					if(this.IPS.Version != null) {
						ipsInfo += "\nIPS Version: " + this.IPS.Version.ToString();
					}
				}
				else {
					ipsInfo = "Machine has no IPS attached";						
				}
				string serversInfo = "Machine has no Servers attached";
				// Each server adds a line of the form name:address ending in a newline.
				if(this.Servers.Count > 0) {
					serversInfo = "Servers:\n";
					foreach(IServer server in this.Servers) {
						serversInfo += server.Name + ":"+ server.IPAddress + "\n" ;
					}
				}
				
				return machineInfo + "\n\n" + controllerInfo + "\n\n" + ipsInfo + "\n\n" + serversInfo;
			}
		}
		
		/// <summary>
		/// Gets or sets the controller of the machine.
		/// </summary>
		public IController Controller {
			get {
				return this._controller;
			}
			set {
				this._controller = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the PIB of the machine.
		/// </summary>
		public IIPS IPS {
			get {
				return this._ips;
			}
			set {
				this._ips = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the list of the servers.
		/// </summary>
		public IList<IServer> Servers {
			get {
				// A read-only view over the current list, so callers cannot add or remove entries
				// directly.
				return this._servers.AsReadOnly();
			}
			set {
				// The cast requires a List<IServer>; any other IList implementation throws
				// InvalidCastException.
				this._servers = (List<IServer>)value;
			}
		}

        /// <summary>
        /// Gets the process.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>the process of desired type</returns>
        public T GetProcess<T>() {
            // Indexes Processes by the exact typeof(T) and casts the result to T.
            return (T)this.Processes[typeof(T)];
        }
		
		/// <summary>
		/// Gets the replica object.
		/// NB! NB! NB! changes may not modify replica object
		/// </summary>
		/// <param name="replicaId">The replica id.</param>
		/// <returns></returns>
		public IReplica GetReplica(string replicaId) {
			// Searched in the order controller, IPS, servers, and the first replica with a
			// matching name wins. Servers that are not file servers are skipped.
			if(this.Controller != null) {
				if(this.Controller.Replica.Name == replicaId) {
					return this.Controller.Replica;
				}
			}
			if(this.IPS != null) {
				if(this.IPS.Replica.Name == replicaId) {
					return this.IPS.Replica;
				}
			}
			foreach(IServer s in this._servers) {
				IFileServer fs = s as IFileServer;
				if(fs != null && fs.Replica.Name == replicaId) {
					return fs.Replica;
				}
			}
			// Returned when no controller, IPS or file server replica has the given name.
			return null;
		}
		#endregion public properties
		
		#region event methods
		/// <summary>
		/// Fires the content changed event.
		/// </summary>
		/// <param name="changeType">The type of change.</param>
		/// <param name="content">The changed object.</param>
		private void FireContentChanged(ChangeType changeType, object content) {
			// Handler exceptions are caught and logged here, so they do not propagate into the
			// create, delete and dispose methods that call this.
			try {
                // Cleared before any handler runs, so a handler that reads Image gets a rebuilt
                // picture that reflects the change.
                ClearImage();
                // Chooses the typed event from the runtime type, testing IController, then IIPS,
                // then IDataServer. When CreateServer fails and passes null, GetType throws, the
                // exception is logged, and no event is raised, although the image has already been
                // cleared.
                if(typeof(IController).IsAssignableFrom(content.GetType())) {
                    if(changeType == ChangeType.Created) {
						if(this.ControllerCreated != null) {
							this.ControllerCreated(this, (IController) content);
						}
					}
                    else if(this.ControllerRemoved != null) {
							this.ControllerRemoved(this, (IController) content);
					}
				}
                else if(typeof(IIPS).IsAssignableFrom(content.GetType())) {
                    if(changeType == ChangeType.Created) {
						if(this.IPSCreated != null) {
							this.IPSCreated(this, (IIPS) content);
						}
					}
                    else if(this.IPSRemoved != null) {
							this.IPSRemoved(this, (IIPS) content);
					}				
				}
                else if(typeof(IDataServer).IsAssignableFrom(content.GetType())) {
					if(changeType == ChangeType.Created) {
						if(this.ServerCreated != null) {
							this.ServerCreated(this, (IDataServer) content);
						}
					}
                    else if(this.ServerRemoved != null) {
							this.ServerRemoved(this, (IDataServer) content);
					}				
				}
				// Raised after the typed event for every content type, including strings and
				// servers that are not data servers.
				if(this.ContentChanged != null) {
					this.ContentChanged(this);
				}
			} catch(Exception ex) {
				Internal.LogException(ex);
			}
		}
		#endregion event methods
		
		#region content
		/// <summary>
		/// Creates the machine content.
		/// </summary>
		private void CreateMachineContent() {
			// Each info collection is copied to an array before iterating, because the Create
			// methods delete and add infos in these collections. All items share one try block, so
			// a failure, such as a missing attribute, stops loading every item after it.
			try {
				
				// Controller
				ControllerInfo[] controllerInfos = new ControllerInfo[Info.Controllers.Count];
				Info.Controllers.CopyTo(controllerInfos);
				
				foreach(ControllerInfo controllerInfo in controllerInfos) {
					// Attributes are looked up by name; an absent attribute makes the indexer
					// return null and throws on Value.
					string IPAddress	= controllerInfo.Configuration.UserConfig.Node.Attributes["IPAddress"].Value;
				  	string controllerType = controllerInfo.Configuration.UserConfig.Node.Attributes["ControllerType"].Value;
					string systemId			= controllerInfo.Configuration.UserConfig.Node.Attributes["SystemID"].Value;
					string remotePath 	= controllerInfo.Configuration.UserConfig.Node.Attributes["RemotePath"].Value;
					// No system name is stored, so loading always passes an empty one.
					string systemName 	= "";
						
					// Calls the private overload, so loading skips the FTP IPS pairing and does
					// not rewrite the configuration. Each call deletes the previous controller, so
					// only the last stored controller remains.
					CreateController(controllerInfo.Name, IPAddress, systemId, controllerType, systemName, remotePath, false);
				}
				
				// Pib
				IPSInfo[] pibInfos = new IPSInfo[Info.IPS.Count];
				Info.IPS.CopyTo(pibInfos);
				foreach(IPSInfo pibInfo in pibInfos) {
					string address	= pibInfo.Configuration.UserConfig.Node.Attributes["IPAddress"].Value;
					// CreateIPS deletes any existing IPS first, so if several IPS infos are
					// stored, only the last one remains as IPS.
					CreateIPS(address, false);
				}
				
				// servers
				ServerInfo[] serverInfos = new ServerInfo[Info.Servers.Count];
				Info.Servers.CopyTo(serverInfos);
				foreach(ServerInfo serverInfo in serverInfos) {
					// Only an exact match with the name DataServer gives a data server; any other
					// value, including the same word in another case, gives an alarm server.
					ServerTypes serverType = (serverInfo.Configuration.UserConfig.Node.Attributes["ServerType"].Value.CompareTo(ServerTypes.DataServer.ToString()) == 0) ? ServerTypes.DataServer : ServerTypes.AlarmServer;
					string serverProtocol  = serverInfo.Configuration.UserConfig.Node.Attributes["ServerProtocol"].Value;
					string dataProgId	   = serverInfo.Configuration.UserConfig.Node.Attributes["DataProgId"].Value;
					string alarmProgId	   = serverInfo.Configuration.UserConfig.Node.Attributes["AlarmProgId"].Value;
					string IPAddress	   = serverInfo.Configuration.UserConfig.Node.Attributes["IPAddress"].Value;
					string root			   = serverInfo.Configuration.UserConfig.Node.Attributes["Root"].Value;
					
					CreateServer(serverType, serverInfo.Name, serverProtocol, dataProgId, alarmProgId, IPAddress, root, false);
				}
			}
			catch(Exception ex) {
				Internal.LogException(ex);
			}
		}		
		#endregion content
		#region control flow
        /// <summary>
        /// Clears the image.
        /// </summary>
        private void ClearImage() {
		    // Uses the same lock as the Image getter.
		    lock (this) {
		        this._machineImage = null;
		    }
		}

		/// <summary>
		/// Fires the process created.
		/// </summary>
		private void FireProcessCreated() {
		    // Always passes the stored _paint, whichever paint object raised the initialization
		    // event.
		    ClearImage();
		    if (this.ProcessCreated != null) {
		        this.ProcessCreated(this, this._paint);
		    }
		    if (this.ContentChanged != null) {
		        this.ContentChanged(this);
		    }
		}

		/// <summary>
		/// True when any controller option contains the case-sensitive substring "PaintWare".
		/// Missing options are logged as a debug message and give false.
		/// </summary>
		private bool IsPaintController {
			get {
				if(this._controller != null) {
					if(this._controller.Options != null) {
						foreach(string option in this._controller.Options) {
							if(option.Contains("PaintWare")) {
								return true;
							}
						}
					}
					else {
						Internal.LogDebugMessage(this.Name, "Found no options - Probably no cache available");
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Creates the process.
		/// </summary>
		private void CreateProcess() {
			try {
				// The lock and the null check inside it make sure only one Paint is created, even
				// when called from controller creation and from a connection event.
				lock(this._processes) {
					if(this._paint == null) {
						if(this._controller != null) {
							// When the options are not yet known, no process is created here.
							// newController_ConnectionChanged tries again when the controller
							// connects.
							if(this.IsPaintController == true) {
								this._paint = new DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Paint(this);
								this._processes.Add(this._paint);
								// The process is added before this subscription, but
								// ProcessCreated waits for this initialization callback.
								this._paint.PaintProcessInitialized += 
									new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.PaintProcessInializedDelegate(m_Paint_PaintProcessInitialized);
							}
						}
					}
				}
			} catch(Exception ex) {
				Internal.LogException(ex);
			}
		}

		private void m_Paint_PaintProcessInitialized(IPaint paint) {
			FireProcessCreated();
			// A second clear after the handlers have run, so any image built during the event is
			// rebuilt on the next read.
			ClearImage();
		}
		#endregion control flow
		
		#region controller
		/// <summary>
		/// Only an IRC5 controller is paired. The method reads the first line of system.dir under
		/// /hd0a over FTP, then the first line of internal/pibip.txt inside that directory, and
		/// creates an IPS at that address. For example, a first line of SYS1 leads to reading
		/// SYS1/internal/pibip.txt.
		/// </summary>
		private void SetupMatchingIPS(string controllerIP, string controllerType) {
			try {
				if(controllerType == "IRC5") {
					// Default login, replaced only when both ControllerUser and ControllerPassword
					// are set.
					string userName = "PIBcheck";
					string password = "<PASSWORD>";
					if(!string.IsNullOrWhiteSpace(this.ControllerUser) && !string.IsNullOrWhiteSpace(this.ControllerPassword)) {
						password = this.ControllerPassword;
						userName = this.ControllerUser;
					}					
					
					IIPS matchingPib = null;
					
					DRAVEVIO.Robotics.Paint.IO.FileSystem.FileService fileService = new FtpFileService(controllerIP, userName, password, "/hd0a");
					
					Stream systemDirStream = fileService.GetFile("system.dir");
					if(systemDirStream != null) {
						TextReader textReader = new StreamReader(systemDirStream);
						string hd0aSystemDirName = textReader.ReadLine();
						// Each reader is closed as soon as its single line has been read.
						textReader.Close();
						string pibFile = hd0aSystemDirName + "/internal/pibip.txt";
						systemDirStream = fileService.GetFile(pibFile);
						if(systemDirStream != null) {
							textReader = new StreamReader(systemDirStream);
							string pibIP = textReader.ReadLine();
							textReader.Close();
							Internal.LogInformationMessage(this.Name, "Controller with IP={0} has a matching IPS with IP={1}", controllerIP, pibIP);
							
							// The public CreateIPS saves the found address to the configuration
							// and replaces any current IPS.
							matchingPib = CreateIPS(pibIP);
						}
						else {
							Internal.LogWarningMessage(this.Name, "Unable to find '{0}' while trying to pair controller and PIB",
							                 pibFile);
						}
					}
					else {
						Internal.LogWarningMessage(this.Name, "Unable to find '/hd0a/system.dir' while trying to pair controller and PIB");
					}
					
					// When either file is missing, no match is found and any existing IPS is
					// removed, so the machine is not left paired with the previous IPS.
					if(matchingPib == null && this.IPS != null) {
						this.DeleteIPS();
					}
				}
				else if(controllerType == "RW6"){
					Internal.LogInformationMessage(this.GetType().Name, "Todo: lookup ipaddress from RobApi2.");
				}
			}
			catch(FtpException) {
				throw;
			}
			catch(Exception ex) {
				Internal.LogException(ex);
			}
		}
		
		/// <summary>
		/// Creates the controller.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="node">The node.</param>
		/// <returns></returns>
		public IController CreateController(string name, string node,string systemID, string controllerType, string systemName, string remotePath) {
			// Pairing runs only for remote controllers and before the controller is created. An
			// FtpException therefore leaves no new controller and keeps the old one.
			if(! Net.IsLocalHost(node)) {
				SetupMatchingIPS(node, controllerType);
			}
			return this.CreateController(name, node, systemID, controllerType, systemName, remotePath, true);
		}

		/// <summary>
		/// Creates the controller.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="node">The node.</param>
		/// <param name="saveConfig"></param>
		/// <returns></returns>
		private IController CreateController(string name, string node, string systemID, string controllerType, string systemName, string remotePath, bool saveConfig) {
			// Removes any existing controller first, with its info, its replica and its UAS user,
			// and raises ControllerRemoved.
			this.DeleteController();
			ControllerInfo controllerInfo = Info.CreateControllerInfo(name, node);
			// Attributes are written only for user-initiated creation and when the configuration
			// objects exist; a save failure is logged and creation continues.
			if(saveConfig == true && controllerInfo != null && controllerInfo.Configuration != null && controllerInfo.Configuration.UserConfig != null) {
				try {
					
					controllerInfo.Configuration.UserConfig.SetAttribute("IPAddress",	node);
					controllerInfo.Configuration.UserConfig.SetAttribute("ControllerType", controllerType);
					controllerInfo.Configuration.UserConfig.SetAttribute("SystemID", systemID);
					controllerInfo.Configuration.UserConfig.SetAttribute("RemotePath", remotePath);
					controllerInfo.Configuration.Save();
					
					Internal.LogDebugMessage(string.Format("PlantStructureAccess, Machine:{0}", this.Name), string.Format("Adding info about Controller, IPAddress:{0} controllerType:{1} SystemID:{2} RemotePath:{3}", node, controllerType, systemID, remotePath));
				} catch(Exception ex) {
					Internal.LogException(ex);
				}
			}
			
			IController newController = PlantStructureFactory.CreateRobotController(name, node, systemID, controllerType, systemName, controllerInfo.Path, remotePath, this);
			this.Controller				= newController;

			try {
				// This subscription lets a later connection create the paint process and refresh
				// the image.
				newController.ConnectionChanged += new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ConnectionChangedEventHandler(newController_ConnectionChanged);
			}
			catch(Exception ex) {
				Internal.LogException(ex);
			}

			Internal.LogDebugMessage(string.Format("PlantStructureAccess, Machine:{0}", this.Name), "CreateProcess");				
			// The process is attempted before ControllerCreated is raised, so handlers of that
			// event may already find the paint process.
			this.CreateProcess();
			FireContentChanged(ChangeType.Created, this.Controller);
			return newController;
		}
		
		/// <summary>
		/// Handles the ConnectionChanged event of the newController control.
		/// </summary>
		/// <param name="controller">The controller.</param>
		/// <param name="connected">if set to <c>true</c> [connected].</param>
		void newController_ConnectionChanged(IController controller, bool connected) {
			// A connect tries again to create the process; a disconnect leaves any existing
			// process in place.
			if (connected == true) {
				this.CreateProcess();
			}
			ClearImage();
			if (this.ConnectionChanged != null) {
				this.ConnectionChanged(this, controller, connected);
			}
		}		
		#endregion controller
		
		#region pib
		/// <summary>
		/// Creates the IPS.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns></returns>
		public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS CreateIPS(string node) {
			return this.CreateIPS(node, true);
		}

		/// <summary>
		/// Creates the IPS.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="saveConfig"></param>
		/// <returns></returns>
		private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS CreateIPS(string node, bool saveConfig) {
			this.DeleteIPS();
			string pibName = "IPS_" + node;
			IPSInfo pibInfo = Info.CreateIPSInfo(pibName, node);
			if(saveConfig == true) {
				pibInfo.Configuration.UserConfig.SetAttribute("IPAddress",	node);
				pibInfo.Configuration.Save();
			}
			
			DRAVEVIO.Robotics.Paint.RobView.IPS.IPS pib			= new DRAVEVIO.Robotics.Paint.RobView.IPS.IPS(node);
			pib.ParentMachine = this;
			string pibReplicaName = pibName + "@" + this.Name;
			pib.Replica = RobViewReplicaFactory.
				CreateReplica(pib.FileService,
				              this,
				              pibReplicaName,
				              ReplicatorElement.IPS,
				              pibInfo.Path,
				              new string[] {"internal"});
			// A new replica starts in the OutOfSync state.
			pib.Replica.SetFileServiceState(FileServiceState.OutOfSync);
			this.IPS	= pib;			
			// IPSCreated is raised before the connection and readiness handlers are attached, so
			// changes during that event are not forwarded.
			FireContentChanged(ChangeType.Created, this.IPS);
			this.IPS.ConnectionChanged += new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.ConnectionChangedEventHandler(IPS_ConnectionChanged);
			this.IPS.IPSReadyStateChanged += new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IPSReadyStateChangedDelegate(IPS_IPSReadyStateChanged);
			return pib;
		}

		/// <summary>
		/// Forwards readiness changes with this machine as the sender, after clearing the image so
		/// Yellow or Green is redrawn.
		/// </summary>
		void IPS_IPSReadyStateChanged(IIPS sender, bool ipsReady) {
			ClearImage();
			if(this.IPSReadyStateChanged != null) {
				this.IPSReadyStateChanged(this, sender, ipsReady);
			}
		}
		private void IPS_ConnectionChanged(IIPS ips, bool connected) {
			ClearImage();
			if (this.ConnectionChanged != null) {
				this.ConnectionChanged(this, ips, connected);
			}
		}				
		#endregion pib

		/// <summary>
		/// Creates the server.
		/// </summary>
		/// <param name="serverType">Type of the server.</param>
		/// <param name="name">The name.</param>
		/// <param name="serverProtocol">The server protocol.</param>
		/// <param name="progId">The prog id.</param>
		/// <param name="alarmProgId">The alarm prog id.</param>
		/// <param name="node">The node.</param>
		/// <param name="root">The root.</param>
		/// <returns></returns>
		public IServer CreateServer(ServerTypes serverType, string name, string serverProtocol, string progId, string alarmProgId, string node, string root) {
			return this.CreateServer(serverType, name, serverProtocol, progId, alarmProgId, node, root, true);
		}

		/// <summary>
		/// Creates the server.
		/// </summary>
		/// <param name="serverType">Type of the server.</param>
		/// <param name="name">The name.</param>
		/// <param name="serverProtocol">The server protocol.</param>
		/// <param name="progId">The prog id.</param>
		/// <param name="alarmProgId">The alarm prog id.</param>
		/// <param name="node">The node.</param>
		/// <param name="root">The root.</param>
		/// <param name="saveConfig"></param>
		/// <returns></returns>
		private IServer CreateServer(ServerTypes serverType, string name, string serverProtocol, string progId, string alarmProgId, string node, string root, bool saveConfig) {
		    // Any exception leaves server null; nothing is added, and FireContentChanged receives
		    // null.
		    IServer server = null;
		    try {
		        // A server info is created even when loading, because loading also calls this with
		        // saveConfig false.
		        ServerInfo serverInfo = Info.CreateServerInfo(name);
		        if (saveConfig == true) {
		            serverInfo.Configuration.UserConfig.SetAttribute("ServerType", serverType.ToString());
		            serverInfo.Configuration.UserConfig.SetAttribute("IPAddress", node);
		            serverInfo.Configuration.UserConfig.SetAttribute("ServerProtocol", serverProtocol);
		            serverInfo.Configuration.UserConfig.SetAttribute("DataProgId", progId);
		            serverInfo.Configuration.UserConfig.SetAttribute("AlarmProgId", alarmProgId);
		            serverInfo.Configuration.UserConfig.SetAttribute("Root", root);
		            serverInfo.Configuration.Save();
		        }
		        server = PlantStructureFactory.CreateServer(serverType, name, serverProtocol, progId, alarmProgId, node, root,
		                                                    serverInfo.Path, this);
		        // Only data servers report state changes, so only they clear the image and raise
		        // ConnectionChanged when their state changes.
		        if (server is IDataServer) {
		            ((IDataServer) server).OnServerStateChange += new ServerStateChangedCallback(Machine_OnServerStateChange);
		        }
		    } catch (Exception ex) {
		        Internal.LogMessage(Severity.Error, "Machine", "Failed to create Server named '{0}' - {1}", name, ex.Message);
		    }
		    if (server != null) {
		        this._servers.Add(server);
		    }
		    this.FireContentChanged(ChangeType.Created, server);
		    return server;
		}

		void Machine_OnServerStateChange(object content, ServerState state) {
			ClearImage();
            if(this.ConnectionChanged != null) {
                // Only ServerState.Connected counts as connected; every other state is reported as
                // disconnected.
                this.ConnectionChanged(this, content, (state ==  ServerState.Connected));
            }
		}
		
		#region deletion of content			
		/// <summary>
		/// Deletes the machine.
		/// </summary>
		public void DeleteMachine() {
			// Deletes the controller, then the IPS, then every server, each raising its removed
			// event. The servers are copied to an array because DeleteServer removes entries from
			// _servers, and the cast requires every server to derive from ServerBase.
			this.DeleteController();
			this.DeleteIPS();
			
			IServer[] servers = this._servers.ToArray();
			
			foreach(IServer server in servers) {
				ServerBase serverBase = (ServerBase) server;
				this.DeleteServer(serverBase);			
			}
		}

		/// <summary>
		/// Deletes the controller.
		/// </summary>
		public void DeleteController() {
			if (this.Controller == null) {
				return;
			}

			// remove replicator jobs
			if (this.Controller.Replica != null) {
				RobViewReplicaFactory.DeleteReplica(this.Controller.Replica);
			}
			// remove info
			this.Info.RemoveControllerInfo(((MachineInfo)this.Info).Controllers[0]);
			// The UAS robot user is removed by system ID for a local controller and by IP address
			// otherwise, using the same localhost test that CreateController uses to skip pairing.
			if(Net.IsLocalHost(this.Controller.IPAddress)) {
				PluginAPI.RobView.API.UAS.RemoveRobotUserBySystemId(this.Controller.SystemID);
			}
			else {
				PluginAPI.RobView.API.UAS.RemoveRobotUserByIpAddress(this.Controller.IPAddress);
			}
			// Passing true raises ControllerRemoved after the controller has been disposed.
			this.DisposeController(true);
		}
		
		/// <summary>
		/// Deletes the pib.
		/// </summary>
		public void DeleteIPS() {
			if(this.IPS == null) {
				return;
			}
			// remove replicator jobs
			if(this.IPS.Replica != null) {
				RobViewReplicaFactory.DeleteReplica(this.IPS.Replica);
			}
			
			// remove info
			this.Info.RemoveIPSInfo(this.Info.IPS[0]);
			
			this.DisposeIPS(true);
		}

		/// <summary>
		/// Deletes the server.
		/// </summary>
		/// <param name="server">The server.</param>
		public void DeleteServer(ServerBase server) {
			// Null is ignored.
			if(server == null) {
				return;
			}
			// remove replicator jobs
			FileServerBase fileServer = server as FileServerBase;
			if(fileServer != null) {
				if(fileServer.Replica != null) {
					RobViewReplicaFactory.DeleteReplica(fileServer.Replica);
				}
			}
			// remove info
			ServerInfo serverInfo = null;
			// The server info is matched by name, ignoring case. When no info matches, the server
			// stays in the list and is not disposed.
			foreach(ServerInfo sInfo in this.Info.Servers) {
				if(string.Compare(sInfo.Name, server.Name, true) == 0) {
					serverInfo = sInfo;
					break;
				}
			}
			if(serverInfo != null) {
				this._servers.Remove(server);
				Info.RemoveServerInfo(serverInfo);
				this.DisposeServer(server);
			}
		}
		#endregion deletion of content
		
		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The text for display the machine</returns>
		public override string ToString() {
			return this.Name;
		}
		
		/// <summary>
		/// <see cref="IDisposable">IDisposable implementation</see>
		/// </summary>
		public override void Dispose() {
			// Unlike the Delete methods, this leaves the configuration untouched and raises no
			// removed events for the controller or IPS. DisposeServer still raises one for each
			// server.
			if(this.Controller != null) {
				this.DisposeController(false);
			}
			
			if(this.IPS != null) {
				this.DisposeIPS(false);
			}
			
			foreach(ServerBase server in this.Servers) {
				DisposeServer(server);
			}
		}
		
		/// <summary>
		/// Unhooks the connection handler, marks the replica OutOfSync and disposes its repository,
		/// then disposes the controller and clears the field. The old reference is kept so the
		/// removed event can still report it.
		/// </summary>
		private void DisposeController(bool fireEvent) {
			if(this.Controller == null) {
				return;
			}
			// remove event handler
			this.Controller.ConnectionChanged	-= new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ConnectionChangedEventHandler(newController_ConnectionChanged);				
			
			// remove replicator jobs
			IReplica replica = ((RobotControllerBase) (this.Controller)).Replica;
			if(replica != null) {
				replica.SetFileServiceState(FileServiceState.OutOfSync);
				replica.VersionControlDisposeRepository();
			}
			else {
				Internal.LogMessage(Severity.Error, "Machine", "Failed to remove replicator job");
			}
			IController dispController = this.Controller;
			this.Controller.Dispose();
			this.Controller = null;

			if(fireEvent == true) {
				FireContentChanged(ChangeType.Removed, dispController);
			}
		}
		
		/// <summary>
		/// Same sequence as DisposeController, except that the IPS handlers are detached after
		/// Dispose and before the field is cleared.
		/// </summary>
		private void DisposeIPS(bool fireEvent) {
			if(this.IPS == null) {
				return;
			}
			// remove replicator jobs
			IReplica replica = this.IPS.Replica;
			if(replica != null) {
				replica.SetFileServiceState(FileServiceState.OutOfSync);
				replica.VersionControlDisposeRepository();
			}
			else {
				Internal.LogMessage(Severity.Error, "Machine", "Failed to remove replicator job");
			}
			
			IIPS dispIPS = this.IPS;
			this.IPS.Dispose();
			this.IPS.ConnectionChanged -= new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.ConnectionChangedEventHandler(IPS_ConnectionChanged);
			this.IPS.IPSReadyStateChanged -= new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IPSReadyStateChangedDelegate(IPS_IPSReadyStateChanged);
			this.IPS = null;
			if(fireEvent == true) {
				FireContentChanged(ChangeType.Removed, dispIPS);
			}
		}

		private void DisposeServer(IServer server) {
			// For a file server only the replica's repository is disposed; any other non-null
			// server is disposed directly. A removed event is raised in both cases.
			IFileServer fileServer = server as IFileServer;
			if(fileServer != null) {
				IReplica replica = fileServer.Replica;
				if(replica != null) {
					fileServer.Replica.VersionControlDisposeRepository();
				}
			}
			else {
				if(server != null) {
					server.Dispose();
				}
			}
			FireContentChanged(ChangeType.Removed, server);
		}

		/// <summary>
		/// Waits for controller ready.
		/// </summary>
		/// <returns></returns>
		public bool WaitForControllerReady() {
			// Blocks with no timeout until SetControllerStartupCompleted has been called. The
			// event is never reset in this class, so every later call returns true at once.
			return this._controllerReady.WaitOne();
		}

        /// <summary>
        /// Sets the controller startup completed.
        /// </summary>
        public void SetControllerStartupCompleted() {
            this._controllerReady.Set();
        }

        /// <summary>
        /// Starts unsignaled, so WaitForControllerReady blocks until startup is reported.
        /// </summary>
        private ManualResetEvent _controllerReady = new ManualResetEvent(false);
		#region service provider
		/// <summary>
		/// Gets the service.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="paint">The paint.</param>
		/// <returns></returns>
        public T GetService<T>(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.IPaint paint) {
			// Needs a controller to be set; the lookup is delegated to it, with this machine and
			// the given paint process passed along.
			return this._controller.GetService<T>(this, paint);
		}
		#endregion service provider
	}
}
