/*
 * Sends PCP commands to a robot controller by writing a command string into one data-server tag
 * and waiting for the reply in a second tag. The constructor starts a background setup that picks
 * a client id from the operating system, creates the signalling events and subscribes to both
 * tags; public calls wait up to three seconds for that setup to finish. ExecutePCPCommand can
 * first take the PCP master with a GetMaster command. It then waits for the command tag to be
 * free, clears any old response, writes the command with a fresh serial number and, when a reply
 * is expected, waits for a response that starts with the command id. Tag-change callbacks set the
 * events that these waits block on.
 */
using System;
using System.Threading;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Remote;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5 {
    public class PaintCommandProtocol {
        
        private const string PCP_PREFIX = "Rapid.pnttask.cmddisp.";
        private const string PCP_COMMAND = "Rapid.pnttask.cmddisp.PCP_Command";
        private const string PCP_RESPONSE = "Rapid.pnttask.cmddisp.PCP_Response";
        /// <summary>
        /// Number of waits in ReadPCPResponse, so a reply may take up to twice the command's
        /// Timeout.
        /// </summary>
        private const int MAXTRY = 2;
        
        /// <summary>
        /// Set on the background thread; read it through ClientId, which waits for setup to finish.
        /// </summary>
        protected ClientID _clientId;
        
        // PCP server/tag variables
        private IDataServerGroup _PCPServerGroup;
        protected IDataServerTag _PCPCommandTag;
        protected IDataServerTag _PCPResponseTag;
        
        // Event triggered when the command is issued in the controller
        protected AutoResetEvent _eventCommandFinished;
        // Event triggered when a new response strig is received
        protected AutoResetEvent _eventResponseFinished;
        // Event triggered when the controller connection is initialized
        private AutoResetEvent _initializationFinished = new AutoResetEvent(false);

        // Serial number for PCP commands
        private int _serialNumber;
        // PCPMaster control
        private bool _holdsPCPMaster;
        /// <summary>
        /// Together with _holdsPCPMaster, this decides whether ExecutePCPCommand sends a
        /// ReleaseMaster after the command.
        /// </summary>
        private bool _holdsPCPMasterExternal;
        
        private bool _initialized;
        private IRC5Controller _controller;
   
        /// <summary>
        /// The constructor returns at once. Any exception during setup is only logged, and the
        /// completion flag is still raised, so callers do not wait for a setup that failed. In that
        /// case a tag may stay null and ExecutePCPCommand returns failure.
        /// </summary>
        internal PaintCommandProtocol(IRC5Controller controller) {
            _controller = controller;
            // Do all the initialization in the background to speed up the connection
            ThreadPool.QueueUserWorkItem(obj => {
                try {
                    // Check the underlaying operating system
                    CheckPlatformAndSetClientId();
                    
                    // The events are created on the background thread, so no wait or callback may
                    // use them before setup has finished.
                    _eventCommandFinished = new AutoResetEvent(false);
                    _eventResponseFinished = new AutoResetEvent(false);
                    // Get the PCP communication variables
                    GetProtocolVariables();
                } catch (Exception e) {
                    Logger.Internal.LogException(e);
                }
                
                // Notify we have finished initialization
                _initializationFinished.Set();
                // This flag is set after the event is signalled; WaitInitializationFinished checks
                // it first.
                _initialized = true;
            });
        }
        
        /// <summary>
        /// Reading this can block for up to 3000 ms; on timeout it returns whatever _clientId holds
        /// at that moment.
        /// </summary>
        public ClientID ClientId {
            get {
                // Better wait till the background initialization is finished
                if(!WaitInitializationFinished()) {
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "Background Initialization did not finish");
                }
                return _clientId;
            }
        }

        /// <summary>
        /// Each read advances the counter. The first read returns 1, the 10000th returns 10000, and
        /// the 10001st returns 1 again.
        /// </summary>
        public int SerialNumber {
            get {
                // The serial number is limited to 10000 so to prevent overflows
                return ((_serialNumber++) % 10000) + 1;
            }
        }
        
        /// <summary>
        /// Returns failure without sending anything when setup timed out, when either tag is
        /// missing, or when a required master could not be taken.
        /// </summary>
        public PCPCommandExecuteResult ExecutePCPCommand(PCPCommand pcpCommand) {
            if(!WaitInitializationFinished()) {
                Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "Background Initialization did not finish");
                return new PCPCommandExecuteResult(false);
            }
            
            if (_PCPCommandTag == null || _PCPResponseTag == null) {
                return new PCPCommandExecuteResult(false);
            }
            
            if (pcpCommand.PCPMasterRequiered) {
                if (!RequestPCPMasterInternal()) {
                    return new PCPCommandExecuteResult(false);
                }
            }

            PCPCommandExecuteResult result = ExecutePCPCommandInternal(pcpCommand);

            // The master is released only when this call acquired it. It is released whether or
            // not the command succeeded.
            if (_holdsPCPMaster && !_holdsPCPMasterExternal) { // Release the PCP master after the request.
                // The release goes through ExecutePCPCommandInternal, so it adds one more command
                // round trip and one more serial number.
                ReleasePCPMasterInternal();
            }
            
            return result;
        }

        /// <summary>
        /// Order matters: the response event is reset first so an old signal cannot pass for this
        /// command's reply. The command tag must be empty before the new command is written, and
        /// the old response is cleared before writing.
        /// </summary>
        private PCPCommandExecuteResult ExecutePCPCommandInternal(PCPCommand pcpCommand) {
            _eventResponseFinished.Reset();
            if(!CheckPCPCommandClear(pcpCommand)) {
                return new PCPCommandExecuteResult(false);
            }
            // The result of the clear is not checked; a failed clear still lets the command be
            // sent.
            CheckPCPResponseClear();
            if (!WritePCPCommand(pcpCommand)) {
                return new PCPCommandExecuteResult(false);
            }
            // Commands that expect no reply succeed as soon as the tag write succeeds.
            if(!pcpCommand.Response) {
                return new PCPCommandExecuteResult(true);
            }
            return ReadResultFromCommand(pcpCommand);
        }
        
        /// <summary>
        /// Reading SerialNumber here uses up a number even if the tag write then fails.
        /// </summary>
        private bool WritePCPCommand(PCPCommand pcpCommand) {
            // Build the command and increment the serialNumber!
            string comando = pcpCommand.BuildCommand(SerialNumber, ClientId);
            Logger.Internal.LogMessage(Severity.Debug, _controller.Name, "Sending PCP command {0}", comando);
            
            // Write the command in the controller
            try {
                _PCPCommandTag.Value = comando;
            } catch(Exception e) {
                Logger.Internal.LogException(e);
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Counts null, "" and a value made only of two double quotes as empty. Callbacks and
        /// checks use it so that writes that clear a tag are not taken as data.
        /// </summary>
        private bool IsNullOrEmpty(string s){
            if( s == null )
                return true;
            if( s.CompareTo("") == 0 )
                return true;
            if( s.CompareTo("\"\"") == 0 )
                return true;
            return false;
        }
        
        /// <summary>
        /// When the command tag is busy, waits up to the command's Timeout for
        /// _eventCommandFinished. On timeout it reads the tag once more, and only a value that is
        /// still non-empty causes failure. The event is reset afterwards so that later waits cannot
        /// see this signal.
        /// </summary>
        private bool CheckPCPCommandClear(PCPCommand pcpCommand) {
            try {
                if (!IsNullOrEmpty(_PCPCommandTag.Value.ToString())) {
                    if (!_eventCommandFinished.WaitOne(pcpCommand.Timeout, false)) {
                        if (!IsNullOrEmpty(_PCPCommandTag.Value.ToString())) {
                            Logger.Internal.LogMessage(Severity.Error, _controller.Name, "PCPExecuteCommand failed: Timeout waiting for m_pcpCommand to be empty. value=" + _PCPCommandTag.Value.ToString());
                            return false;
                        }
                    }
                    _eventCommandFinished.Reset();
                }
                return true;
            } catch(Exception e) {
                Logger.Internal.LogException(e);
                return false;
            }
        }
        
        /// <summary>
        /// A non-empty reply is parsed, and the response tag is then cleared. If clearing fails,
        /// the result reports failure but still carries the parsed response.
        /// </summary>
        private PCPCommandExecuteResult ReadResultFromCommand(PCPCommand pcpCommand) {
            string serialResult = ReadPCPResponse(pcpCommand);
            
            if(!IsNullOrEmpty(serialResult)) {
                PCPResponse pcpresponse = new PCPResponse(serialResult);
                if (ClearPCPResponse()) {
                    _eventCommandFinished.Reset();
                    Logger.Internal.LogMessage(Severity.Debug, _controller.Name, "PCP result from command {0} = {1}", pcpCommand.ToString(), serialResult);
                    return new PCPCommandExecuteResult(true, pcpresponse);
                } else {
                    return new PCPCommandExecuteResult(false, pcpresponse);
                }
            } else {
                return new PCPCommandExecuteResult(false);
            }
        }
        
        // ReadPCPResponse returns the response on the pcpCommand.Id or timeout
        private string ReadPCPResponse(PCPCommand pcpCommand) {
            // Each try waits up to Timeout. The first signal ends the loop, so a reply that does
            // not match is not retried.
            string result = null;
            for(int i = 0; i < MAXTRY; ++i) {
                if(_eventResponseFinished.WaitOne(pcpCommand.Timeout, false)) {
                    result = TrimRABString(_PCPResponseTag.Value.ToString());
                    break;
                } else {
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "Timeout {0} waiting for PCP response from command {1}. Attempt {2}", pcpCommand.Timeout, pcpCommand.ToString(), (i+1));
                }
            }
            
            // The reply must start with the command id written in decimal. For id 12, "12..." is
            // accepted, and anything else gives null.
            if ((result != null) && (result.StartsWith(((int)pcpCommand.CommandId).ToString()))) {
                return result;
            }
            return null;
        }
        
        /// <summary>
        /// Quotes are trimmed before the test, so a tag holding only quotes is seen as already
        /// clear and is not written.
        /// </summary>
        private bool CheckPCPResponseClear() {
            string serialResult = TrimRABString(_PCPResponseTag.Value.ToString());
            if (IsNullOrEmpty(serialResult)) {
                return true;
            }
            return ClearPCPResponse();
        }
        
        private bool ClearPCPResponse() {
            try {
                _PCPResponseTag.Value = "";
            } catch(Exception e) {
                Logger.Internal.LogException(e);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns at once if the master is already held. It calls ExecutePCPCommandInternal
        /// directly, which skips the setup wait and the master handling of the public method.
        /// </summary>
        private bool RequestPCPMasterInternal() {
            if (_holdsPCPMaster) {
                return true;
            }
            
            try {
                Logger.Internal.LogMessage(Severity.Debug, _controller.Name, "RequestPCPMaster()");
                PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.GetMaster, true, new Object[] {1});
                pcpCommand.PCPMasterRequiered = false; // Avoid endless recursion in ExecutePCPCommand

                PCPCommandExecuteResult commandResult = ExecutePCPCommandInternal(pcpCommand);
                
                if(!commandResult.Success) {
                    Logger.Operator.LogWarningMessage(_controller.Name, "Failed to request PCP master");
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "RequestPCPMaster() failed: PCPExecuteCommand");
                    return false;
                }
                // The master counts as granted only when the reply has at least five return
                // parameters and the fifth parses to 0. A fifth value that is not a number throws,
                // and the catch below returns false.
                if(commandResult.PcpResponse.ReturnParameters == null ||
                   commandResult.PcpResponse.ReturnParameters.Length < 5 ||
                   int.Parse(commandResult.PcpResponse.ReturnParameters[4]) != 0) {
                    Logger.Operator.LogWarningMessage(_controller.Name, "Failed to request PCP master");
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "RequestPCPMaster() failed: (result[4]) != 0)");
                    return false;
                }
                Logger.Internal.LogMessage(Severity.Debug, _controller.Name, "RequestPCPMaster(): Finished successfully");
                // Stays true until ReleasePCPMasterInternal runs, so later commands that need the
                // master do not ask for it again.
                _holdsPCPMaster = true;
                return true;
            } catch(Exception e) {
                Logger.Internal.LogException(e);
                return false;
            }
        }
        
        private void ReleasePCPMasterInternal() {
            try {
                PCPCommand pcpCommand = new PCPCommand(PaintCommandIds.ReleaseMaster, true, new Object[] {1});
                pcpCommand.PCPMasterRequiered = false; // Avoid endless recursion in ExecutePCPCommand

                PCPCommandExecuteResult commandResult = ExecutePCPCommandInternal(pcpCommand);
                
                // The flag is cleared even when the release command fails, so the next command
                // that needs the master sends GetMaster again.
                _holdsPCPMaster = false;
                if(!commandResult.Success) {
                    Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "ReleasePCPMaster() failed: PCPExecuteCommand");
                    return;
                }
                Logger.Internal.LogMessage(Severity.Debug, _controller.Name, "ReleasePCPMaster() success");
            } catch(Exception e) {
                Logger.Internal.LogException(e);
            }
        }
        
        /// <summary>
        /// WinCE counts as the TPU; every other platform is ExternalGUI.
        /// </summary>
        private void CheckPlatformAndSetClientId() {
            // This is done into the thread to speed up the connection
            PlatformID p = Environment.OSVersion.Platform;
            if (p == PlatformID.WinCE) {
                _clientId = ClientID.TPU;
            } else {
                _clientId = ClientID.ExternalGUI;
            }
        }
        
        private void GetProtocolVariables() {
            _PCPServerGroup = _controller.DataServer.AddServerGroup("PCPTags");
            // Both tags are added to this group, and its update settings apply to the change
            // callbacks below.
            _PCPServerGroup.UpdateRate = 200;
            _PCPServerGroup.Active = true;

            _PCPCommandTag = _PCPServerGroup.AddTag("System.Controller.SocketCommand");
            // A missing tag is only logged here; ExecutePCPCommand later refuses to run while
            // either tag is null.
            if (_PCPCommandTag == null) {
                Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "DRAVEVIO.Robotics.Paint.Controller.Paint.PaintCommmandProtocol::PaintCommandProtocol(...): Failed to initialize m_pcpCommand variable");
            } else {
                _PCPCommandTag.OnDataChanged += new DataChangeCallback(m_PCPCommandTag_OnDataUpdate);
            }

            _PCPResponseTag = _PCPServerGroup.AddTag("System.Controller.SocketCommandResult");
            if(_PCPResponseTag != null) {
                _PCPResponseTag.OnDataChanged += new DataChangeCallback(m_PCPResponseTag_OnDataUpdate);
            } else {
                Logger.Internal.LogMessage(Severity.Warning, _controller.Name, "DRAVEVIO.Robotics.Paint.Controller.Paint.PaintCommmandProtocol::PaintCommandProtocol(...): Failed to initialize m_pcpResponse variable");
            }
        }
        
        /// <summary>
        /// Only non-empty values set the event, so the empty string written by ClearPCPResponse
        /// does not wake a waiting reader.
        /// </summary>
        private void m_PCPResponseTag_OnDataUpdate(IDataServerTag tag) {
            if (!IsNullOrEmpty(tag.ToString())) {
                Logger.Internal.LogDebugMessage("m_PCPResponseTag_OnDataUpdate", tag.ToString());
                _eventResponseFinished.Set();
            }
        }
        
        /// <summary>
        /// Only non-empty values set _eventCommandFinished, which CheckPCPCommandClear waits on.
        /// </summary>
        private void m_PCPCommandTag_OnDataUpdate(IDataServerTag tag) {
            if (!IsNullOrEmpty(tag.ToString())) {
                Logger.Internal.LogDebugMessage("m_PCPCommandTag_OnDataUpdate", tag.ToString());
                _eventCommandFinished.Set();
            }
        }
        
        /// <summary>
        /// Removes double quotes at both ends only; quotes inside the text are kept.
        /// </summary>
        private string TrimRABString(string s) {
            return s.Trim(new char[] { '"' });
        }
        
        /// <summary>
        /// The AutoResetEvent resets after it releases one waiter, so once setup is done the
        /// _initialized flag is what lets callers pass at once. Otherwise this waits at most 3000
        /// ms and returns false on timeout.
        /// </summary>
        private bool WaitInitializationFinished() {
            //wait for background initialization
            if (_initialized) {
                return true;
            }
            
            // 3000 ms = 3s
            return _initializationFinished.WaitOne(3000, false);
        }
    }
}
