namespace Adapters
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Xml;
	using System.IO;
	using DRAVEVIO.Robotics;
	using Internal = DRAVEVIO.Robotics.Internal;
	using Controllers = DRAVEVIO.Robotics.Controllers;
	using RobotStudio.Services.RobApi;

	/// <summary>
	/// The implementation of the controller adapter.
	/// </summary>
	[System.CLSCompliant(false)]
	public class Controller : Adapter, DRAVEVIO.Robotics.Internal.IControllerAdapter, DRAVEVIO.Robotics.Internal.IIpcAdapter, System.IDisposable
	{
		/// <summary>
		/// Last RAPID mastership status text reported by a MasterRapidChanged subscription. It
		/// stays empty until the first event, so UnpackMastershipInfo then reports
		/// MastershipStatus.None.
		/// </summary>
		private string rapidMastershipStatus = String.Empty;
		private string configMastershipStatus = String.Empty;
		/// <summary>
		/// -1 means no RAPID master user has been reported yet. UnpackMastershipInfo never treats
		/// -1 as a match for any caller.
		/// </summary>
		private int rapidMasterUserID = -1;
		private int configMasterUserID = -1;
		/// <summary>
		/// Handlers for ConnectionChanged. One shared RobApi handler fans out to this list, so the
		/// RobApi event is hooked only while the list is non-empty.
		/// </summary>
		private List<System.EventHandler> listConnectionChanged = new List<System.EventHandler>();
		private Boolean isConnected;
		/// <summary>
		/// The fields from here down cache the payload of the last event of each kind. The Unpack
		/// methods read these caches, so they return data from the most recent event, not from a
		/// fresh query.
		/// </summary>
		private RobotStudio.Services.RobApi.RobControllerState robControllerState;
		private bool _finished;
		private int _sequenceNo;
		private RobotStudio.Services.RobApi.RobControllerOperatingMode operatingModeChanged;
		/// <summary>
		/// Stays null until the first AutoConditionChanged event arrives. UnpackAutoConditions
		/// iterates it, so calling that method earlier throws.
		/// </summary>
		private RobotStudio.Services.RobApi.RobAutoCondition[] arrRobAutoCondition;

		RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;
		EventHandler OnConnectionChanged;


		/// <summary>
		/// Create a new Controller implementation object, get it attached to a specified
		/// RAPID database appropriate for a specified controller (or other) url.
		/// </summary>
		/// <param name="url">The URL of the controller.</param>
		/// <exception cref="Exception">The attempt to attach the object to the database failed.</exception>
		public Controller(Url url)
			: base(url)
		{
			// Uses the second '/'-separated segment of the URL as the controller identifier. A URL
			// with no '/' makes the index access throw IndexOutOfRangeException here, before any
			// RobApi call.
			_robControllerConnection = this.CreateControllerObject(url.ToString().Split('/')[1]);
		}

		/// <summary>
		/// Gets the System name of the controller.
		/// </summary>
		public String SystemName
		{
			get
			{
				return this.GetSystemName();
			}
		}

		/// <summary>
		/// Gets the controller name.
		/// </summary>
		public String Name
		{
			get
			{
				return this.GetName();
			}
		}

		/// <summary>
		/// Gets the controller operating mode.
		/// </summary>
		public Controllers.ControllerOperatingMode OperatingMode
		{
			get
			{
				return this.GetOperatingMode();
			}
		}

		/// <summary>
		/// Gets or sets the speed override (percentage).
		/// </summary>
		public Int32 SpeedRatio
		{
			get
			{
				try
				{
					// The RobApi calls return tasks, and .Result or .Wait() blocks until they
					// finish. A failure then arrives wrapped in an AggregateException, which is
					// why each catch block reads InnerException.HResult rather than the outer
					// exception's HResult.
					return _robControllerConnection.GetSpeedRatio().Result;
				}
				catch (Exception ex)
				{
					// Most catch blocks in this class assume the exception has an InnerException.
					// An exception thrown without one, for example directly from this class, makes
					// such a catch block itself throw NullReferenceException; the two that rethrow a
					// failing manual-mode-privilege status fall back to the exception itself.
					throw ExceptionManager.Create(ex.InnerException.HResult);
				}
			}
			set
			{
				try
				{
					// No value can be both above 32767 and below -32768, so this condition is
					// always false. Any Int32 value is therefore passed on to SetSpeedRatio
					// unchecked.
					if (value > 32767 && value < -32768)
						throw new ArgumentOutOfRangeException();

					_robControllerConnection.SetSpeedRatio(value).Wait();

				}
				catch (Exception ex)
				{
					throw ExceptionManager.Create(ex.InnerException.HResult);
				}
			}
		}

		/// <summary>
		/// The controller switch state.
		/// </summary>
		public Controllers.ControllerState State
		{
			get
			{
				return this.GetState();
			}
			set
			{
				this.SetState(value);
			}
		}

		/// <summary>
		/// Gets or set the controller time.
		/// </summary>
		public System.DateTime Time
		{
			get
			{
				return this.GetTime();
			}
			set
			{
				this.SetTime(value);
			}
		}

		public Controllers.ControllerMastershipPolicy MastershipPolicy
		{
			get
			{
				try
				{
					return _robControllerConnection.MastershipPolicy;
				}
				catch (Exception ex)
				{
					throw ExceptionManager.Create(ex.InnerException.HResult);
				}
			}
			set
			{
				try
				{
					_robControllerConnection.MastershipPolicy = value;
				}
				catch (Exception ex)
				{
					throw ExceptionManager.Create(ex.InnerException.HResult);
				}
			}
		}
		/// <summary>
		/// Gets out of the controller state UPDATING or INIT.
		/// </summary>
		/// <param name="ack">
		/// AUTO: Automatically choose the acknowledge parameter based on the
		///			controller response.
		/// OK: Acknowledge UPDATING and INIT with OK.
		/// CANCEL: Acknowledge UPDATING and INIT with CANCEL.
		/// DEFAULTS: *Only applicable to UPDATING*; chooses DEFAULTS acknowledge.
		/// STARTUP: *Only applicable to UPDATING*; chooses STARTUP acknowledge.
		/// COLD: *Only applicable to INIT*; chooses COLD acknowledge.
		/// SHUTDOWN: *Only applicable to INIT*; chooses SHUTDOWN acknowledge.
		/// </param>
		public bool Acknowledge(ControllerAcknowledge ack)
		{
			try
			{
				_robControllerConnection.Acknowledge(ack).Wait();
				return true;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		/// <summary>
		/// Gets out of the UPDATING or INIT state.
		/// </summary>
		/// <param name="id">
		/// The id of the state that the controller has entered. This argument
		/// must correspond to an Acknowledge.
		/// </param>
		/// <param name="keep">
		/// Determines whether the state in which the controller should enter
		/// or aborts the UPDATE or INIT procedure.
		/// 0: Try to acknowledge with DEFAULTS or COLD; if DEFAULTS or COLD
		///		is not possible then abort and acknowledge with OK.
		/// 1: Abort and acknowledge with OK.
		/// </param>
		public bool Acknowledge(int id, bool keep)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		/// <summary>
		/// Cancels a RMMP-request.
		/// </summary>
		public void CancelRMMPRequest()
		{
			try
			{
				// The status is handed to ExceptionManager.Failed, but the result is not acted on
				// here. A failing status from the cancel call does not raise an exception in this
				// method.
				int res = _robControllerConnection.User.CancelManualModePrivileges().Result.Status;
				ExceptionManager.Failed(res);
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Compresses the content of the humanreadable storage device.
		/// </summary>
		/// <param name="path">
		/// The complete filepath of the directory to compress
		/// </param>
		/// <param name="output">
		/// The name of the output file. If omitted the output file will be
		/// saved in the current directory and the device is changed to the
		/// folder TEMP on the humanreadable storage directory.
		/// </param>
		/// <remarks>
		/// Example compressed file output string: ctrl:(HOME$)/mydata.zip"
		/// </remarks>
		public string Compress(string path, string output)
		{
			try
			{
				return _robControllerConnection.BackupRestore.Compress(path, output).Result;
					
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Compresses the content of the humanreadable storage device.
		/// </summary>
		/// <param name="path">
		/// The complete filepath of the directory to compress
		/// </param>
		/// <returns>Compressed file output string.</returns>
		/// <remarks>
		/// Example return compressed file output string: 
		/// ctrl:(TEMP$)/2080000_TESTSTATION_2010-11-02_13-26.zip"
		/// </remarks>
		public string CompressToTemp(string path)
		{
			// Passes only the TEMP device root as the output. The document example shows that the
			// resulting file name is generated, based on identifiers and a timestamp.
			return this.Compress(path, "ctrl:(TEMP$)");
		}
		/// <summary>
		/// Check if an option is present on a particular robot
		/// </summary>
		/// <param name="option">The option name</param>
		/// <returns>true if an options is present</returns>
		public bool CheckOption(string option)
		{
			try
			{
				return _robControllerConnection.IsOptionPresent(option).Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Checks if we are master.
		/// </summary>
		/// <param name="resource">The requested mastership resource</param>
		/// <returns>True if we are master</returns>
		public bool CheckIsMaster(Internal.MastershipResource resource)
		{
			try
			{
				RobotStudio.Services.RobApi.
						RobMastershipInfo info = _robControllerConnection.GetMastershipInfo(resource).Result;
				return info.HeldByMe;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		public bool CheckIsTpuMaster(Internal.MastershipResource resource)
		{
			try
			{
				RobotStudio.Services.RobApi.
						RobMastershipInfo info = _robControllerConnection.GetMastershipInfo(resource).Result;
				// This differs from CheckIsMaster. It is true whenever mastership is HeldLocal,
				// whoever holds it, whereas CheckIsMaster only checks whether this connection is
				// the holder.
				return info.Status == RobotStudio.Services.RobApi.RobMastershipStatus.HeldLocal;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		/// <summary>
		/// Checks if you have the Request For Manual Mode Priviliges (RMMP).
		/// </summary>
		/// <returns>True if we are RMMP</returns>
		public bool CheckHasRmmp()
		{
			try
			{
				return _robControllerConnection.User.GetManualModePrivilegesState().Result.ThisIsMe;
			}
			catch(Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// The result of a restore compatibility check.
		/// </summary>
		public struct CheckRestoreResult
		{
			public bool Success;
			public string ErrorInfo;
			/// <summary>
			/// Initializes a new instance of the CheckRestoreResult structure.
			/// </summary>
			public CheckRestoreResult(bool success, string errorInfo)
			{
                Success = success;
				ErrorInfo = errorInfo;
			}
		}
	   
		/// <summary>
		/// Check the compatibility between a backup file and the controller
		/// </summary>
		/// <param name="path">The backup file path</param>
		/// <param name="includes">the kind of files to check in the backup file</param>
		/// <param name="ignores">The kind of category mismatch we accepts (if exists)</param>
		/// <returns>if the check was successful</returns>
		public CheckRestoreResult CheckRestore(string path, int includes, int ignores)
		{
			try
			{
				RobotStudio.Services.RobApi.RobApiResult result = _robControllerConnection.BackupRestore.CheckRestore(path, (RobotStudio.Services.RobApi.RobRestoreInclude)includes, (RobotStudio.Services.RobApi.RobRestoreIgnoreMismatch)ignores).Result;
				// ErrorInfo is filled only on failure. On success it is string.Empty, so callers
				// can test ErrorInfo for emptiness as well as Success.
				return new CheckRestoreResult(ExceptionManager.Succeeded(result.Status), ExceptionManager.Succeeded(result.Status)?string.Empty : result.Data);
			}
			catch(Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		/// <summary>
		/// Creates a Queue, an area in memory where IPC messages can be stored
		/// for communication with PCSDK applications.
		/// </summary>
		/// <param name="name">The waiter's name.</param>
		/// <param name="queueSize">
		/// The size of the Queue in number of messages. The size must be
		/// smaller than IPC_MAX_QUEUE.
		/// </param>
		/// <param name="messageSize">
		/// The size of the largest message that can be sent in bytes. The size
		/// must be smaller than IPC_MAX_SIZE.
		/// </param>
		/// <returns>The id of the queue that was created.</returns>
		public virtual Int16 CreateQueue(String name, Int16 queueSize, Int16 messageSize)
		{
			try
			{
				return _robControllerConnection.GetIPC().Connect(name, queueSize, messageSize).Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Decompresses a source file to the target folder specified. If the 
		/// source file is not a valid zip file, the decompression will fail.
		/// NOTE: the decompression will create a RAPID_TEMP folder on target location
		/// and not overwrite the target if already existing.
		/// </summary>
		/// <param name="source">
		/// The complete filepath of the zip-file to decompress.
		/// </param>
		/// <param name="target">
		/// The complete filepath of the target directory for the decompression.
		/// The target directory has to exist.
		/// </param>
		public void Decompress(String source, String target)
		{
			try 
			{
                _robControllerConnection.BackupRestore.Decompress(source, target).Wait();
          	}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Destroys a Queue, removing it from memory and freeing up the
		/// ressources that it used. All the messages that were still stored in
		/// the queue will be lost forever.
		/// </summary>
		/// <param name="id">The id of the queue to delete.</param>
		public virtual void DeleteQueue(Int16 id)
		{
			try
			{
				_robControllerConnection.GetIPC().Disconnect(id).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Gets the version information from a backupfile.
		/// </summary>
		/// <param name="path">File path to the backup file.</param>
		/// <returns>XML object containing backup version data</returns>
		public XmlTextReader GetBackupInfo(string path)
		{
			try
			{
				// The version XML text is fetched in full, then wrapped in a reader. The caller
				// owns the returned reader and must dispose it.
				return new XmlTextReader((TextReader)new StringReader(_robControllerConnection.BackupRestore.GetVersionInfoFromBackup(path).Result));
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// This method returns information about the current achieved ip 
		/// settings on this controller LAN interface.
		/// </summary>
		public bool GetDHCPStatus()
		{
			try
			{
				RobotStudio.Services.RobApi.RobIPMethod ipMethod = _robControllerConnection.GetLANAdaptorIPMethod().Result;
				return ipMethod == RobotStudio.Services.RobApi.RobIPMethod.DHCP;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Gets the installed systems.
		/// </summary>
		/// <returns>List of systems</returns>
		public List<string> GetInstalledSystems()
		{         
			try
			{
				var systemNames = _robControllerConnection.GetSystemNames().Result;

				List<string> systemNamesList =  new List<string>();
				foreach (var system in systemNames)
				{
					systemNamesList.Add(system);
				}
				return systemNamesList;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Gets the information about the LAN adapter.
		/// Returns a list containing the following: IPAdress, SubnetMask, default
        /// gateway, and MAC address.
		/// </summary>
		public List<string> GetNICInfo()
		{
			try
			{
				RobotStudio.Services.RobApi.RobLANAdaptorInfo info = _robControllerConnection.GetLANAdaptorInfo().Result;
				
				// The capacity of 4 matches the four fields added below. If the adapter info is
				// null, the list comes back empty rather than as null.
				var ipConfigElements = new List<string>(4);

				if (info != null)
				{
                    ipConfigElements.Add(info.IPAddress);
                    ipConfigElements.Add(info.SubnetMask);
                    ipConfigElements.Add(info.DefaultGateway);
                    ipConfigElements.Add(info.MACAddress);
				}
				
				return ipConfigElements;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Obtains the maximum size of a message that can be sent or received.
		/// </summary>
		/// <returns>Maximum message size in bytes.</returns>
		public Int32 GetMaxMessageSize()
		{
			try
			{
				// GetMaxMessageSize and GetMaxPackageSize each make their own GetMaxProperties
				// round trip. Reading both costs two controller calls.
				return _robControllerConnection.GetIPC().GetMaxProperties().Result.MaxMessageSize;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Obtains the maximum number of IPC messages that can be loaded at once.
		/// </summary>
		/// <returns>Maximum package size in number of messages.</returns>
		public Int32 GetMaxPackageSize()
		{
			try
			{
				return _robControllerConnection.GetIPC().GetMaxProperties().Result.MaxPackageSize;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Returns the ID of an IPC waiter based on its name.
		/// </summary>
		/// <param name="name">The name of the queue to return the ID of.</param>
		/// <returns>The ID of the queue.</returns>
		public Int16 GetQueueId(String name)
		{
			try
			{
				return _robControllerConnection.GetIPC().GetSlotId(name).Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Returns the name of an IPC waiter based on its ID.
		/// It is the equal to GetSlotName.
		/// </summary>
		/// <param name="id">The ID of the queue to return the name of.</param>
		/// <returns>The name of the queue.</returns>
		public String GetQueueName(Int16 id)
		{
			try
			{
				return _robControllerConnection.GetIPC().GetSlotName(id).Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
        }

        /// <summary>
        /// Gets the system name of the controller.
        /// </summary>
        /// <returns>System name.</returns>
		public String GetSystemName()
		{
			try
			{
				return _robControllerConnection.GetSystemName().Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Get information about an installed system.
		/// Use GetSystemInfo(name, dataCode) if information about other parts
		/// than ModUnits, such as System Parameters, are desired.
		/// </summary>
		/// <param name="name">The name of the system</param>
		/// <returns>A reader containing the requested information</returns>
		public XmlTextReader GetSystemInfo(String name)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		/// <summary>
		/// Gets system information from a system
		/// </summary>
		/// <param name="name">The name of the system</param>
		/// <param name="type">The type of info requested</param>
		/// <returns>A reader contining the requested information</returns>
		public XmlTextReader GetSystemInfo(String name, RobotStudio.Services.RobApi.RobControllerInfo type)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		/// <summary>
		/// Gets system option information from a system.
		/// </summary>
		/// <param name="name">The name of the system</param>
		/// <returns>A reader contining the requested information</returns>
		public XmlTextReader GetSystemOptionInfo(String name)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		/// <summary>
		/// Gets an environment variable
		/// </summary>
		/// <param name="name">The name of the variable</param>
		public string GetVariable(string name)
		{
			try
			{
				return _robControllerConnection.GetEnvironmentVariable(name).Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		/// <summary>
		/// Gets the controller name.
		/// </summary>
		public string GetName()
		{
			try
			{
				return _robControllerConnection.GetControllerName().Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Gets the information about all created and existing queues on
		/// the controller.
		/// </summary>
		public List<IpcSlotInfo> GetSlotInformation()
		{
			try
			{
				// Each RobIPCSlot is copied field by field into an IpcSlotInfo, so the returned
				// list does not reference RobApi types.
				RobotStudio.Services.RobApi.RobIPCSlot[] info = _robControllerConnection.GetIPC().GetSlotInformation().Result;

				var sif = new SlotInfoFactory();

				foreach (var item in info)
				{
					sif.AddToSlotInfoFactory(item);
				}

				return sif.ToList();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Builds the IpcSlotInfo list one slot at a time. ToList returns the internal list itself,
		/// not a copy.
		/// </summary>
		private class SlotInfoFactory
		{
			List<IpcSlotInfo> _list;

			public SlotInfoFactory()
			{
				this._list = new List<IpcSlotInfo>();
			}

			public void AddToSlotInfoFactory(RobotStudio.Services.RobApi.RobIPCSlot itemRobIPCSlot)
			{
				var ipcslotinfo = new IpcSlotInfo();

				ipcslotinfo.slotName = itemRobIPCSlot.SlotName;
				ipcslotinfo.maxMessageSize = itemRobIPCSlot.MaxMessageSize;
				ipcslotinfo.queueSize = itemRobIPCSlot.QueueSize;
				ipcslotinfo.remote_accessible = itemRobIPCSlot.RemoteAccessible;
				ipcslotinfo.slotId = itemRobIPCSlot.SlotId;

				this._list.Add(ipcslotinfo);
			}

			public List<IpcSlotInfo> ToList()
			{
				return this._list;
			}
		}

		private void RobRestart(RobotStudio.Services.RobApi.RobRestartMode mode)
		{
			try
			{
				_robControllerConnection.Restart(mode).Wait();
			}
			catch (Exception ex)
			{
				// Unlike the other handlers in this class, this one uses the outer exception's
				// HResult. When Wait fails, that is the AggregateException's own code, not the
				// controller error code.
				throw ExceptionManager.Create(ex.HResult);
			}
		}

		/// <summary>
		/// Receives a message from a named IPC waiter.
		/// </summary>
		/// <param name="timeout">Timeout in milliseconds.</param>
		/// <param name="id">The ID of the IPC waiter.</param>
		/// <param name="buffer">The buffer for the message.</param>
		/// <param name="size">The number of bytes received.</param>
		/// <param name="senderId">The ID of the sender.</param>
		/// <param name="cmd">The command value.</param>
		/// <param name="msgType">The type of the message sent.</param>
		/// <param name="userDef">The user defined value.</param>
		/// <param name="userData">The application data.</param>
		public void Receive
			(Int32 timeout, Int16 id, out Byte[] buffer, out Int32 size,
			 out Int16 senderId, out Int16 cmd, out Int16 msgType,
			 out Int16 userDef, out Int32 userData)
		{
			this.RobReceiveIpc(timeout, id, out buffer, out size, out senderId,
							   out cmd, out msgType, out userDef, out userData);
		}

		private void RobReceiveIpc
			(int timeout, short id, out byte[] buff, out int length,
			 out short senderId, out short cmd, out short type,
			 out short userDef, out int userData)
		{
			try
			{
				// Receive(id) is awaited at most timeout milliseconds (-1 waits without limit);
				// when no message arrives in that time, a TimeoutException is raised.
				System.Threading.Tasks.Task<RobotStudio.Services.RobApi.RobIPCOutParams> receive = _robControllerConnection.GetIPC().Receive(id);
				if (!receive.Wait(timeout))
					throw new DRAVEVIO.Robotics.TimeoutException();
				RobotStudio.Services.RobApi.RobIPCOutParams ipcParams = receive.Result;
				buff = ipcParams.Data;
				// The reported size is always the full length of the received data array.
				length = ipcParams.Data.Length;

				senderId = ipcParams.Params.sid;
				type = (Int16)ipcParams.Params.msgType;
				cmd = ipcParams.Params.cmd;
				userDef = ipcParams.Params.userDef;
				userData = ipcParams.Params.userData;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
			}
		}

		/// <summary>
		/// Sends a message to an IPC waiter.
		/// </summary>
		/// <param name="id">The id of the sender.</param>
		/// <param name="destinationId">The waiter's id.</param>
		/// <param name="buffer">The message to send.</param>
		/// <param name="command">A user defined command value.</param>
		/// <param name="type">The type of the message.</param>
		/// <param name="userDef">The user defined value.</param>
		/// <param name="userData">Application data.</param>
		public void Send
			(short id, short destinationId, byte[] buffer, short command,
			 short type, short userDef, int userData)
		{
			// Sends the whole buffer. A null buffer throws NullReferenceException here, before the
			// try block, so it is not converted by ExceptionManager.
			this.RobSendIpc
				(id, destinationId, buffer, buffer.Length,
				 command, type, userDef, userData);
		}

		/// <summary>
		/// Sends a message to an IPC waiter.
		/// </summary>
		/// <param name="id">The id of the sender.</param>
		/// <param name="destinationId">The waiter's id.</param>
		/// <param name="buffer">The message to send.</param>
		/// <param name="length">The number of bytes to send.</param>
		/// <param name="command">A user defined command value.</param>
		/// <param name="type">The type of the message.</param>
		/// <param name="userDef">The user defined value.</param>
		/// <param name="userData">Application data.</param>
		public void Send
			(short id, short destinationId, byte[] buffer, int length,
			 short command, short type, short userDef, int userData)
		{
			this.RobSendIpc(id, destinationId, buffer, length, command, type,
							userDef, userData);
		}

		/// <summary>
		/// Sends a message to an IPC waiter.
		/// </summary>
		/// <param name="id">The id of the sender.</param>
		/// <param name="did">The receiver's id.</param>
		/// <param name="buffer">The message to send.</param>
		/// <param name="length">The number of bytes to send.</param>
		/// <param name="cmd">A user defined command value.</param>
		/// <param name="type">The type of the message.</param>
		/// <param name="userDef">The user defined value.</param>
		/// <param name="userData">Application data.</param>
		public void RobSendIpc(short id, short did, byte[] buffer, int length,
                                short cmd, short type, short userDef, int userData)
        {
            try
            {
                RobotStudio.Services.RobApi.Internal.RobIPCParams ipcParams = new RobotStudio.Services.RobApi.Internal.RobIPCParams();
                ipcParams.cmd = cmd;
                ipcParams.did = did;
                ipcParams.sid = id;
                ipcParams.userDef = userDef;
                ipcParams.msgType = (RobotStudio.Services.RobApi.Internal.RobIPCMsgType)type;
                ipcParams.userData = userData;

                // Only the first length bytes are sent, from a copy; the caller's buffer is left
                // as it is.
                if (length < buffer.Length)
                    Array.Resize(ref buffer, length);
                _robControllerConnection.GetIPC().Send(ipcParams, buffer).Wait();
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
            }
        }

		/// <summary>
		/// Releases the mastership.
		/// </summary>
		/// <param name="resource">The mastership resource to release, RAPID or CONFIG.</param>
		public void ReleaseMastership(Internal.MastershipResource resource)
		{
			try
			{
                _robControllerConnection.TryReleaseMastership(resource).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Requests for mastership.
		/// </summary>
		/// <param name="resource">The mastership resource to request, RAPID or CONFIG.</param>
		/// <exception cref="Exception">
		/// ControllerRobotRequestMastershipFailedException
		/// </exception>
		public void RequestMastership(Internal.MastershipResource resource)
		{
			try
			{
                _robControllerConnection.RequestMastership(resource).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		public void EnsureMastership(Internal.MastershipResource resource)
		{
			try
			{
				// Wraps the single resource in a one-element array, because the services call
				// takes a set of resources.
				_robControllerConnection.GetRobServices().EnsureMastership(new RobotStudio.Services.RobApi.RobMastershipResource[]{resource}).Wait();
                
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		public void Restart(int mode)
		{
            // Casts the integer straight to the RobApi enum without checking it. An undefined
            // value is passed on to the controller as is.
            RobotStudio.Services.RobApi.RobRestartMode _mode = (RobotStudio.Services.RobApi.RobRestartMode)mode;
			this.RobRestart(_mode);
		}

		/// <summary>
		/// Restores from a backup file.
		/// </summary>
		/// <param name="path">The file path</param>
		/// <param name="include">Option to which parts of system to restore (programs/configurations)</param>
		/// <param name="ignore">Option to ignore errors if system version mismatch or hardware category mismatch</param>
		/// <param name="removeBackup">If true the controller will reset from the process</param>
		public void Restore(String path, int include, int ignore, bool removeBackup)
		{
			try
			{
                _robControllerConnection.BackupRestore.Restore(path, (RobotStudio.Services.RobApi.RobRestoreInclude)include, (RobotStudio.Services.RobApi.RobRestoreIgnoreMismatch)ignore, removeBackup).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		public void CheckAvailability(IEnumerable<string> requiredGrants, IEnumerable<Internal.MastershipResource> requiredMastership, bool allowedInSysFail, bool allowedInExecuting, bool requiresLogon)
		{
			try
			{
				// The mastership sequence is cast rather than converted. This cast works only if
				// the runtime object already implements IEnumerable of RobMastershipResource, and
				// otherwise it throws InvalidCastException.
				_robControllerConnection.GetRobServices().CheckAvailability(requiredGrants, (IEnumerable<RobotStudio.Services.RobApi.RobMastershipResource>)requiredMastership, allowedInSysFail, allowedInExecuting, requiresLogon, true);
			}
			catch(Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
		private Controllers.ControllerState GetState()
		{
			try
			{
				return _robControllerConnection.GetControllerState().Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		private void SetState(Controllers.ControllerState state)
		{
			try
			{
				_robControllerConnection.SetControllerState(state).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		private DateTime GetTime()
		{
			try
			{
				return _robControllerConnection.GetSystemClock().Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		private void SetTime(DateTime value)
		{
			try
			{
				_robControllerConnection.SetSystemClock(value).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		private Controllers.ControllerOperatingMode GetOperatingMode()
		{
			try
			{
				return _robControllerConnection.GetOperatingMode().Result;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Sends a RMMP-request.
		/// </summary>
		public void InitRMMPRequest()
		{
			try
			{
				int res = _robControllerConnection.User.RequestManualModePrivileges(RobotStudio.Services.RobApi.RobManualModePrivileges.RobManualModePrivilege1).Result.Status;

				// A failing status raises here inside the try block. The catch below then handles
				// that exception, which has no InnerException, so its own HResult is used.
				if (ExceptionManager.Failed(res)) 
				{ 
					throw ExceptionManager.Create(res);  
				}
			}
			catch(Exception ex)
			{
				throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
			}
		}

		/// <summary>
		/// Gets the status of a ongoing backup.
		/// </summary>
		/// <returns>if the controller is backup in progress</returns>
		public bool IsBackupInProgress()
		{
			try
			{
				RobotStudio.Services.RobApi.RobBackupState state = _robControllerConnection.BackupRestore.GetBackupState().Result;
				return state == RobotStudio.Services.RobApi.RobBackupState.Active;
			}
			catch(Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Checks if we have RMMP.
		/// </summary>
		/// <returns>True if we have an RMMP Request</returns>
		public bool PollRMMPRequest()
		{
			try
			{
				int res = _robControllerConnection.User.PollManualModePrivileges().Result.Status;
        
				if (ExceptionManager.Failed(res)) 
				{ 
					throw ExceptionManager.Create(res);  
				}

				// Status code that PollManualModePrivileges returns when a manual-mode-privilege
				// request is active. Any other successful status yields false.
				const int CRMMPMORP = 294915;
				return (res == CRMMPMORP);
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
			}
		}

		/// <summary>
		/// Starts a backup of the system to the specified path. Specifying the 
		/// controller file system will allow backup to the system location 
		/// 'HOME/BACKUP/systemname'. The path must end with the backup name only;
		/// any other path manipulation characters (e.g. '/' or '\') will lead to
		/// failed operation.
		/// </summary>
		/// <param name="path">
		/// The full path to the directory where the backup should be stored.
		/// </param>
		public void StartBackup(String path)
		{
			try
			{
				_robControllerConnection.BackupRestore.Backup(path).Wait();
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}

		/// <summary>
		/// Unpacks the auto conditions received with the last auto condition
		/// event into a list of ControllerAutoCondition.
		/// </summary>
		/// <returns>The auto conditions of the last event</returns>
		public List<ControllerAutoCondition> UnpackAutoConditions()
		{
			ControllerAutoConditionFactory cssf = new ControllerAutoConditionFactory();

			// Returns the conditions from the last AutoConditionChanged event only. Conditions
			// from earlier events are not kept.
			foreach (var autoCondition in arrRobAutoCondition)
			{
				cssf.AddControllerAutoConditionToFactory(autoCondition);
			}

			return cssf.ToList();
		}

		/// <summary>
		/// Unpacks information about a resource.
		/// </summary>
		/// <param name="userId">The user's identity on the controller.</param>
		/// <param name="resource">The resource</param>
		/// <returns>A structure containing information about the resource.</returns>
		public Internal.MastershipInfo UnpackMastershipInfo
			(Int32 userId, Internal.MastershipResource resource)
		{
			bool isRequestingControllerMaster = false;
			Internal.MastershipStatus status = Internal.MastershipStatus.None;
			
			// Any resource other than Rapid is read from the Configuration cache.
			if (resource.Equals(Internal.MastershipResource.Rapid))
			{				
				// These strings are the status texts delivered by the RobApi mastership callback.
				// A status text that matches none of them leaves the status at None.
				if (rapidMastershipStatus.Equals("HeldLocal"))
				{
					status = Internal.MastershipStatus.Local;
				}
				else if (rapidMastershipStatus.Equals("HeldRemote"))
				{
					status = Internal.MastershipStatus.Remote;
				}
				else if (rapidMastershipStatus.Equals("HeldInternal"))
				{
					status = Internal.MastershipStatus.Internal;
				}

				// The -1 guard stops the "not yet reported" sentinel from being taken as a match
				// if a caller passes userId -1.
				if (rapidMasterUserID != -1 && rapidMasterUserID.Equals(userId))
				{
				    isRequestingControllerMaster = true;
				}
			}
			else
			{
				if (configMastershipStatus.Equals("HeldLocal"))
				{
					status = Internal.MastershipStatus.Local;
				}
				else if (configMastershipStatus.Equals("HeldRemote"))
				{
					status = Internal.MastershipStatus.Remote;
				}
				else if (configMastershipStatus.Equals("HeldInternal"))
				{
					status = Internal.MastershipStatus.Internal;
				}

				if (configMasterUserID != -1 && configMasterUserID.Equals(userId))
				{
					isRequestingControllerMaster = true;
				}
			}

			return new Internal.MastershipInfo(isRequestingControllerMaster, status);
		}

		/// <summary>
		/// Unpacks the values stored in BackupEvent parameter and packs them 
		/// into a BackupEventInfo
		/// </summary>
		/// <returns>The backup event info containing the last event</returns>
		public Internal.BackupEventInfo UnpackBackupEvent()
		{
			// Pack the data into a backup event info
			return new Internal.BackupEventInfo()
			{ Finished = _finished, SequenceNo = _sequenceNo};
		}

		/// <summary>
		/// Unpacks the values stored in OperatingModeEvent parameter and packs
		/// them into a OperatingModeChangeInfo
		/// The OperatingMode is according to IFactory standards removed from the
		/// OperatingModeChangeInfo BUT we can take local accesss to the 
		/// OperatingMode information.
		/// </summary>
		/// <returns>The operating mode change info containing the last
		/// event</returns>
		public Controllers.ControllerOperatingMode UnpackOperatingModeChange()
		{
			// Returns the mode cached by the last OperatingModeChanged event. Before any such
			// event, it is the enum's default value.
			return operatingModeChanged;
		}

		private DRAVEVIO.Robotics.Internal.RmmpInfo UnpackRmmpInfo(IntPtr data, int userId)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");

		}

		private DRAVEVIO.Robotics.Internal.RmmpInfo UnpackRmmpInfo(int pVar, int userId)
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

	    /// <summary>
	    /// Gets the storage devices.
	    /// </summary>
	    public List<StorageDeviceInfo> GetStorageDevices()
	    {
	        try
	        {
	            var rsd = _robControllerConnection.GetStorageDevices().Result;

                var rsdf = new StorageDeviceInfoFactory();

	            foreach (var item in rsd)
	            {
	                rsdf.AddToStorageDeviceInfoToFactory(item);
	            }


	            return rsdf.ToList();
	        }
	        catch (Exception ex)
	        {
	            throw ExceptionManager.Create(ex.InnerException.HResult);
	        }
	    }

		public UInt32 Subscribe(EventId eventID, object sender,
						EventHandler handler)
		{
			try
			{
				if (eventID == EventId.ConnectionChanged)
				{

					// The shared handler is created and hooked only for the first subscriber.
					// Later subscribers only join the list, so the RobApi event fires once per
					// change, however many subscribers there are.
					if (listConnectionChanged.Count == 0)
					{
						// The handler invokes every listed handler with the sender captured from
						// this first Subscribe call, even for handlers added later with a
						// different sender.
						this.OnConnectionChanged = (object robSender, EventArgs e) =>
						{
							// Caches the connection flag before notifying subscribers, so
							// UnpackConnectionChanged inside a handler already sees the new value.
							this.isConnected = ((RobotStudio.Services.RobApi.RobControllerConnection)robSender).IsConnected;
							foreach (var item in this.listConnectionChanged)
							{
								item.Invoke(sender, e);
							}
						};
						_robControllerConnection.ConnectionStateChanged += this.OnConnectionChanged;
					}
					// Duplicate handlers are not filtered. A handler added twice is invoked twice
					// per change, and Unsubscribe must be called twice to remove it.
					listConnectionChanged.Add(handler);
				}
				else if (eventID == EventId.MasterRapidChanged || eventID == EventId.MasterCfgChanged)
				{
					return _robControllerConnection.SubscribeOnMastership
						((eventID == EventId.MasterRapidChanged) ? RobotStudio.Services.RobApi.RobMastershipResource.Rapid : RobotStudio.Services.RobApi.RobMastershipResource.Configuration,
						(RobotStudio.Services.RobApi.RobMastershipResource resource, string status, uint uid) =>
						{
							// eventID is captured by the closure, so each subscription always
							// writes to the cache for the resource it was created for.
							if (eventID == EventId.MasterRapidChanged)
							{
								rapidMastershipStatus = status;
								// uid is cast from uint to int. A uid above Int32.MaxValue becomes
								// negative, and 0xFFFFFFFF becomes -1, which the unpack code
								// treats as "no master".
								rapidMasterUserID = (int)uid;
							}
							else
							{
								configMastershipStatus = status;
								configMasterUserID = (int)uid;
							}

							handler(sender, new EventArgs());
						}).Result;
				}
				else if (eventID == EventId.OperatingModeChanged)
				{
					return _robControllerConnection.SubscribeOnModeChange(delegate(RobotStudio.Services.RobApi.RobControllerOperatingMode modeChanged)
						{
							operatingModeChanged = modeChanged;
							handler(sender, new EventArgs());
						}).Result;
				}
			
				else if (eventID == EventId.StateChanged)
				{
					return _robControllerConnection.SubscribeOnStateChange(delegate(RobotStudio.Services.RobApi.RobControllerState controllerState)
						{
							robControllerState = controllerState;
							handler(sender, new EventArgs());
						}).Result;

				}
				else if (eventID == EventId.BackupCompleted)
				{
					return _robControllerConnection.BackupRestore.SubscribeOnBackupEvents(delegate(RobotStudio.Services.RobApi.RobBackupEvent robBackEvent, uint value)
						{
							// Only OperationFinished sets _finished to true. Every other backup
							// event resets it to false and updates the sequence number.
							_finished = robBackEvent.Equals(RobotStudio.Services.RobApi.RobBackupEvent.OperationFinished) ? true : false; 
							_sequenceNo = (int)value;
							handler(sender, new EventArgs());

						}).Result;
				}

				else if (eventID == EventId.AutoConditionChanged)
				{
					return _robControllerConnection.SubscribeOnAutoConditionEvent(delegate(bool flag, RobotStudio.Services.RobApi.RobAutoCondition[] robAutoConditionList)
					{
						// Stores the array reference as delivered. The flag argument is not kept.
						arrRobAutoCondition = robAutoConditionList;
						handler(sender, new EventArgs());

					}).Result;
				}
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
			// ConnectionChanged, and any event id not handled above, returns 0. The RobApi
			// subscriptions return the id that RobApi issued.
			return 0;
		}

		/// <summary>
		/// Unpacks the values stored in ConnectionChanged parameter.
		/// </summary>
		/// <returns>A bool value indicating a connected or broken connection.</returns>
		public bool UnpackConnectionChanged()
		{         
			return this.isConnected;
		}

		/// <summary>
		/// Unpacks the values stored in StateSwitchEvent parameter and packs
		/// them into a StateSwitchInfo
		/// </summary>
		/// <returns>The state switch info containing the last
		/// event</returns>
		public int UnpackStateChanged()
		{
			return (int)robControllerState;

		}
		
		/// <summary>
		/// Unsubscribe an event handler from an event.
		/// </summary>
		/// <param name="handler">The event handler</param>
		public void Unsubscribe(EventHandler handler)
		{
			try
			{
				// Only the ConnectionChanged list is touched. Subscriptions made through the
				// RobApi Subscribe calls are not removed by this method.
				this.listConnectionChanged.Remove(handler);
				
				// Unhooks the shared handler once the last subscriber is removed. A later
				// Subscribe then sees an empty list and hooks a fresh handler.
				if(this.listConnectionChanged.Count == 0)
					this._robControllerConnection.ConnectionStateChanged -= this.OnConnectionChanged;
			}
			catch (Exception ex)
			{
				throw ExceptionManager.Create(ex.InnerException.HResult);
			}
		}
	}
}
