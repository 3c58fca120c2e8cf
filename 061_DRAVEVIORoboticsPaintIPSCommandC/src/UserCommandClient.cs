/*
 * Runs a line-based command session with a console over TCP. Start launches a background thread
 * running Main, which calls Connect, switches off echo and carriage-return mode, raises
 * ConnectionChanged and then calls Poll until the socket drops. Every command goes through the
 * five-argument ExecuteCommandX: it sends one line, reads until the reply ends with the prompt,
 * and passes the text to AnalyseBlock, which separates the body from its "$" return code. Commands
 * come back as Offline unless the client is connected and the console counts as ready, which
 * IsIPSReady works out from the "ver appinfo" version or, below 4.50, from a "pibic 1 0" query.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Linq;

using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.IPS.CommandClient
{
	public class UserCommandClient : IDisposable
	{
		#region - Declaration - 
		private static Int32 _port = 23;
		/// <summary>
		/// The console port: 23, or the IPS_CONSOLE_PORT setting (environment) where a console
		/// listens elsewhere, such as a stand-in on this machine.
		/// </summary>
		private static Int32 Port
		{
			get
			{
				Int32 port;
				return Int32.TryParse(Environment.GetEnvironmentVariable("IPS_CONSOLE_PORT"), out port) ? port : _port;
			}
		}
		/// <summary>
		/// Offline comes from a missing connection, a not-ready console or a socket failure; Error
		/// covers a malformed reply or any return code other than CMD_OK.
		/// </summary>
		public enum CmdResult { Success, Error, Offline };
		public delegate void CommandStatusCallback(String command, String[] status);

		#endregion

		#region - Properties - 

		public event ChangedEventHandler<UserCommandClient> IPSReadyStateChanged;
		public event ChangedEventHandler<UserCommandClient> ConnectionChanged;

		private List<PollEventHandler> _lstPollEventHandlers = new List<PollEventHandler>();
		private const Int32 CMD_ERROR = -1;
		private const Int32 CMD_OK = 0;
		private const Int32 CMD_NOT_FOUND = 1;
		private const Int32 CMD_PARAM_MISSING = 2;
		private const Int32 CMD_PARAM_ILLEGAL = 3;
		private const Int32 CMD_DEPENDENT_START = 4;
		/// <summary>
		/// Milliseconds between keep-alive commands when no poll handlers exist; Main waits ten
		/// times this, 5000 ms, between connection attempts.
		/// </summary>
		private Int32 _pollIntervall = 500;

		private IPAddress _host;
		public const int DEFAULT_TIMEOUT = 10000;
		private byte[] _receiveBuffer;
		private Boolean _echoEnabled = true;
		private Boolean _carriageReturn = true;
		private const String TXT_PROMPT = ">\u001a";

		private Socket _socket;
		/// <summary>
		/// Stays 1 until a banner after connecting is parsed; a failed parse keeps the previous
		/// value.
		/// </summary>
		private Int32 _connectedMacID = 1;

		/// <summary>
		/// Guards creating and closing _socket; command exchanges lock _receiveBuffer instead.
		/// </summary>
		private Object _lock = new Object();
		private Boolean _isRunning = true;
		private Boolean _isIPSReady;
		private Boolean _ignoreIPSReady;
		private Version _version;
		private Version _iciVersion = new Version(4,50);

		#endregion

		#region - Constructors - 

		/// <summary>
		/// With autoStart false nothing connects until Start or Connect is called.
		/// </summary>
		public UserCommandClient(IPAddress host, Boolean autoStart = true)
		{
			_host = host;
			_receiveBuffer = new byte[4096];
			if (autoStart)
			{
				Start();
			}
		}

		~UserCommandClient()
		{
			Dispose();
		}
		#endregion

		#region - Properties - 

		/// <summary>
		/// Fetched lazily and left null when GetVersion fails or finds no token starting with "v",
		/// so the next read asks the console again; Main clears it on each new connection.
		/// </summary>
		public Version Version
		{
			get
			{
				if (_version == null)
				{
					GetVersion();
				}
				return _version;
			}
		}
		public Int32 ConnectedMacID
		{
			get
			{
				return _connectedMacID;
			}
		}

		public Boolean IgnoreIPSReady
		{
			get { return _ignoreIPSReady; }
			set { _ignoreIPSReady = value; }
		}

		/// <summary>
		/// MinValue makes the first check on an older version run at once.
		/// </summary>
		private DateTime m_LastChekForReadyState = DateTime.MinValue;

		/// <summary>
		/// Once true the value sticks until Disconnect clears it. Example: on version 4.40 the
		/// first read sends "pibic 1 0"; reply "0" makes it ready, otherwise it stays false and the
		/// next query waits 30000 ms.
		/// </summary>
		public Boolean IsIPSReady
		{
			get
			{
				if (_ignoreIPSReady)
					return true;

				if (_isIPSReady == false)
				{
					if (Version == null)
						return false;

					if (Version.CompareTo(_iciVersion) >= 0)
					{
						IsIPSReady = true;
					}
					else if (DateTime.Now.Subtract(m_LastChekForReadyState).TotalMilliseconds >= 30000)
					{
						//Older versions: periodically verify the loaded status 
						//and accept the ready state if the configuration is actually loaded.
						IsIPSReady = IsIPSConfigLoaded;
						m_LastChekForReadyState = DateTime.Now;
					}
				}
				return _isIPSReady;
			}
			private set
			{
				if (value != _isIPSReady)
				{
					_isIPSReady = value;
					Log.Msg(Log.Severity.Info, _host.ToString(), _isIPSReady ? "IPS is ready (config is loaded)" : "IPS is not ready (lost contact, loading config or upgrading).");
					FireIPSReadyStateChange();
				}
			}
		}

		/// <summary>
		/// Bypasses the ready check to directly query whether the configuration is loaded.
		/// </summary>
		private Boolean IsIPSConfigLoaded
		{
			get
			{

				String reply;

				// Passes ignoreIPSReady true because otherwise ExecuteCommandX would consult
				// IsIPSReady, which calls back here while not ready.
				if (ExecuteCommandX("pibic 1 0", out reply, null, DEFAULT_TIMEOUT, true) == CmdResult.Success && String.Compare(reply, "0") == 0 )
				{
					return true;
				}
				return false;
			}
		}

		public Boolean EchoEnabled
		{
			get
			{
				return _echoEnabled;
			}
			// The field changes only after the console confirms, because AnalyseBlock uses
			// _echoEnabled to decide whether to drop the echoed first line.
			set
			{
				String reply;
				if (value)
				{
					if (ExecuteCommandX("con echoon", out reply, null, DEFAULT_TIMEOUT, true) != CmdResult.Success)
					{
						Log.Msg(Log.Severity.Warning, "UserCommandClient", "Failed to turn echo on ({0})", _host.ToString());
						return;
					}
				}
				else
				{
					if (ExecuteCommandX("con echooff", out reply, null, DEFAULT_TIMEOUT, true) != CmdResult.Success)
					{
						Log.Msg(Log.Severity.Warning, "UserCommandClient", "Failed to turn echo off ({0})", _host.ToString());
						return;
					}
				}
				_echoEnabled = value;
			}
		}
		
		public Boolean CarriageReturnMode
		{
			get
			{
				return _carriageReturn;
			}
			// Same pattern as EchoEnabled; the flag is kept in step with the console only on
			// success.
			set
			{
				String reply;
				if (value)
				{
					if (ExecuteCommandX("con crmodon", out reply, null, DEFAULT_TIMEOUT, true) != CmdResult.Success)
					{
						Log.Msg(Log.Severity.Warning, "UserCommandClient", "Failed to turn carriage return on ({0})", _host.ToString());
						return;
					}
				}
				else
				{
					if (ExecuteCommandX("con crmodoff", out reply, null, DEFAULT_TIMEOUT, true) != CmdResult.Success)
					{
						Log.Msg(Log.Severity.Warning, "UserCommandClient", "Failed to turn carriage return off ({0})", _host.ToString());
						return;
					}
				}
				_carriageReturn = value;
			}
		}

		public IPAddress Address
		{
			get { return _host; }
		}
		#endregion
		#region - Main methods - 

		/// <summary>
		/// Both Error and Offline yield null, so callers cannot tell them apart.
		/// </summary>
		public String ExecuteCommand(String command)
		{
			String returnString;
			if (this.ExecuteCommandX(command, out returnString) != CmdResult.Success)
			{
				returnString = null;
			}
			return returnString;
		}

		/// <summary>
		///This function will send the specified command to the UserCommandServer connected
		///by this UserCommandClient and return when the reply has been received.
		///</summary>
		///<param name="command">The command to be executed</param>
		///<returns>The result of the command execution (Success, Error, Offline)</returns>
		public CmdResult SendCommand(String command)
		{
			return SendCommand(command, null, DEFAULT_TIMEOUT);
		}
		public CmdResult SendCommand(String command, CommandStatusCallback callback, Int32 receiveTimeout)
		{
			String reply = null;
			return this.ExecuteCommandX(command, out reply, callback, receiveTimeout);
		}
		public CmdResult SendCommand(String command, out String reply)
		{
			return this.ExecuteCommandX(command, out reply);
		}
		public CmdResult ExecuteCommand(String command, out String reply)
		{
			return this.ExecuteCommandX(command, out reply);
		}

		private CmdResult ExecuteCommandX(String command, out String result)
		{
			return this.ExecuteCommandX(command, out result, null, DEFAULT_TIMEOUT);
		}
		private CmdResult ExecuteCommandX(String command, out String result, CommandStatusCallback callback, Int32 receiveTimeout)
		{
			return this.ExecuteCommandX(command, out result, callback, receiveTimeout, _ignoreIPSReady);
		}
		/// <summary>
		/// The readiness check is skipped if either the argument or _ignoreIPSReady is set. Any
		/// exception, including a receive timeout, closes the connection and returns Offline, which
		/// also ends Main's inner loop so it reconnects.
		/// </summary>
		private CmdResult ExecuteCommandX(String command, out String result, CommandStatusCallback callback, Int32 receiveTimeout, Boolean ignoreIPSReady)
		{
			byte[] receiveBuffer;
			result = null;

			if (!Connected || !(ignoreIPSReady || _ignoreIPSReady || IsIPSReady))
			{
				return CmdResult.Offline;
			}
			StringBuilder reply = new StringBuilder();
			Int32 receivedBytes, returnCode;
			// Lock object for safety
			lock (receiveBuffer = _receiveBuffer)
			{
				try
				{
					// The timeout is only written when it differs, leaving it at the last caller's
					// value.
					if (_socket.ReceiveTimeout != receiveTimeout)
					{
						_socket.ReceiveTimeout = receiveTimeout;
					}
					_socket.Send(Encoding.GetEncoding(1252).GetBytes(command + "\n"));
					while (_socket.Connected)
					{
						receivedBytes = _socket.Receive(_receiveBuffer);
						if (receivedBytes <= 0)
						{
							throw new Exception("zero bytes received");
						}
						reply.Append(Encoding.GetEncoding(1252).GetChars(_receiveBuffer, 0, receivedBytes));
						if (callback != null)
						{
							// The callback gets each received chunk split at '\n', so one line may
							// arrive across two calls.
							callback(command, (Encoding.GetEncoding(1252).GetString(_receiveBuffer, 0, receivedBytes)).Split('\n'));
						}
						if (reply.ToString().EndsWith(TXT_PROMPT))
						{
							break;
						}
					}
				}
				catch (Exception)
				{
					Disconnect();
					return CmdResult.Offline;
				}
			}
			// Carriage returns are stripped before parsing, so carriage-return mode does not
			// change the result.
			returnCode = this.AnalyseBlock(out result, reply.ToString().Replace("\r", ""));
			if (returnCode != CMD_OK)
			{
				return CmdResult.Error;
			}
			return CmdResult.Success;
		}


		private Int32 AnalyseBlock(out String result, String text)
		{
			result = null;
			if ((text.IndexOf(TXT_PROMPT) < 0) || (text.IndexOf('$') < 0) || (text.LastIndexOf('\n') < text.IndexOf('$')))
			{
				return CMD_ERROR;
			}
			if (_echoEnabled)
			{
				text = text.Remove(0, text.IndexOf('\n') + 1);
			}
			String returnCodeString;
			returnCodeString = text.Substring(text.LastIndexOf('$') + 1, text.LastIndexOf('\n') - text.LastIndexOf('$') - 1);
			text = text.Substring(0, text.LastIndexOf('$'));

			if (returnCodeString.Length == 0)
			{
				return CMD_ERROR;
			}
			Int32 returnCode = Int32.Parse(returnCodeString);
			result = text.Trim('\n');
			return returnCode;
		}




		/// <summary>
		/// Copies _socket into a local so a concurrent Disconnect setting it to null cannot break
		/// the check between the two tests.
		/// </summary>
		public Boolean Connected
		{
			get
			{
				Socket socket = _socket;
				return (socket != null) && (socket.Connected);
			}
		}
		/// <summary>
		/// Checks every 10 ms until connected or the timeout elapses, and logs when it gives up.
		/// </summary>
		private Boolean WaitForConnection(Int32 timeout)
		{
			var waitTime = 0;
			while (!Connected && waitTime < timeout)
			{
				Thread.Sleep(10);
				waitTime += 10;
			}
			var retVal = Connected;
			if (!retVal)
			{
				Log.Msg(Log.Severity.Warning, Address.ToString(), "UserCommandClient - WaitForConnection: Failed to get connection (Connected = {0}, waitTime = {1}, timeout = {2})",Connected,waitTime,timeout);
			}
			return retVal;
		}
		/// <summary>
		/// Echo and carriage-return flags go back to true so the next session's first replies,
		/// including those to Main's switch-off commands, are parsed as if echo were on; clearing
		/// readiness raises IPSReadyStateChanged when it was set.
		/// </summary>
		public void Disconnect()
		{
			lock (_lock)
			{
				if (_socket != null)
				{
					_socket.Close();
					_socket = null;
				}
				_carriageReturn = true;
				_echoEnabled = true;
				IsIPSReady = false;
			}
		}
		/// <summary>
		/// A failed attempt leaves _socket null through Disconnect, so the next call builds a new
		/// socket instead of reusing a closed one.
		/// </summary>
		public void Connect()
		{
			lock (_lock)
			{
				if (_socket == null)
				{
					_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
					_socket.ReceiveTimeout = DEFAULT_TIMEOUT;
				}
			}
			if (!Connected)
			{
				lock (_receiveBuffer)
				{
					try
					{
						IsIPSReady = false;
						IPEndPoint hostEndPoint = new IPEndPoint(_host, Port);
						_socket.Connect(hostEndPoint);
						StringBuilder reply = new StringBuilder();
						// Reads the greeting banner until the prompt; its last line carries the
						// MAC ID.
						while (_socket.Connected)
						{
							Int32 receivedBytes = _socket.Receive(_receiveBuffer);
							if (receivedBytes <= 0)
							{
								throw new Exception("zero bytes received");
							}
							reply.Append(ASCIIEncoding.ASCII.GetChars(_receiveBuffer, 0, receivedBytes));
							if (reply.ToString().EndsWith(TXT_PROMPT))
							{
								GetConnectedMacID(reply.ToString());
								break;
							}
						}
					}
					catch
					{
						Disconnect();
					}
				}
			}
		}
		private void GetConnectedMacID(String reply)
		{
			try
			{
				String connectedMacID = reply.Substring(reply.LastIndexOf("\n") + 1).Replace(TXT_PROMPT, "");
				_connectedMacID = Int32.Parse(connectedMacID);
				Log.Msg(Log.Severity.Info, Address.ToString(), "Connected to MAC ID = {0}", _connectedMacID);
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}
		public void Start()
		{
			Thread thread = new Thread(Main);
			thread.Name = "IPS UserCommand Client";
			// A background thread does not keep the process alive.
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// With handlers, a snapshot of them runs every 10 ms while the list lock is held. Without
		/// handlers, "!ver appinfo" is sent as a keep-alive, and a socket failure there disconnects
		/// and ends Main's inner loop.
		/// </summary>
		private void Poll()
		{
			Boolean hasPollHandlers;
			lock (_lstPollEventHandlers)
			{
				hasPollHandlers = _lstPollEventHandlers.Count > 0;
			}
			if (hasPollHandlers)
			{
				lock (_lstPollEventHandlers)
				{
					PollEventHandler[] tmpLstPollEventHandlers = _lstPollEventHandlers.ToArray();
					foreach (PollEventHandler pollEventHandler in tmpLstPollEventHandlers)
					{
						pollEventHandler();
					}
				}
				Thread.Sleep(10);
			}
			else
			{
				SendCommand("!ver appinfo");
				Thread.Sleep(_pollIntervall);
			}
		}

		/// <summary>
		/// Loops until Dispose clears _isRunning; ConnectionChanged fires once after setup on each
		/// connection and once after it is lost.
		/// </summary>
		private void Main()
		{
			while (_isRunning)
			{
				Connect();
				// We have connected
				if (Connected)
				{
					//Upon new connection - reset states
					_version = null;
					// Both setters send commands, so echo is switched off first, while the echo
					// flag is still true.
					EchoEnabled = false; // Turn off echo (if there is any)
					CarriageReturnMode = false; // Turn off carriage return mode if such is active
					if (ConnectionChanged != null)
					{
						this.ConnectionChanged(this);
					}

					while (Connected)
					{
						Poll();
					}
					if (ConnectionChanged != null)
					{
						this.ConnectionChanged(this);
					}
				}
				Thread.Sleep(10 * _pollIntervall);
			}
		}

		/// <summary>
		/// Adding the same delegate twice has no effect.
		/// </summary>
		public void AddPollHandler(PollEventHandler pollhandler)
		{
			lock (_lstPollEventHandlers)
			{
				if (!_lstPollEventHandlers.Contains(pollhandler))
				{
					_lstPollEventHandlers.Add(pollhandler);
				}
			}
		}

		public void RemovePollHandler(PollEventHandler pollhandler)
		{
			lock (_lstPollEventHandlers)
			{
				if (_lstPollEventHandlers.Contains(pollhandler))
				{
					_lstPollEventHandlers.Remove(pollhandler);
				}
			}
		}

		private void FireIPSReadyStateChange()
		{
			if (IPSReadyStateChanged != null)
			{
				this.IPSReadyStateChanged(this);
			}
		}

		/// <summary>
		/// Example: the reply is split on spaces, and the first token starting with "v", such as
		/// "v4.50.1", becomes Version 4.50.1.
		/// </summary>
		private Boolean GetVersion()
		{
			String reply;
			Boolean res = (ExecuteCommandX("ver appinfo", out reply, null, DEFAULT_TIMEOUT, true) == CmdResult.Success);
			if (res)
			{
				String[] ss = reply.Split(' ');
				foreach (String s in ss)
				{
					if (s.StartsWith("v"))
					{
						_version = new Version(s.Replace("v", ""));
						break;
					}
				}
			}
			else
			{
				Log.Msg(Log.Severity.Debug, this.Address.ToString(), "UserCommandClient: GetVersion() FAILED (result = {0}, reply = {1}", res, reply);
			}
			return res;
		}

		#endregion
		#region IDisposable Members

		/// <summary>
		/// Main leaves its loop after the current sleep, because the flag is checked only once per
		/// cycle.
		/// </summary>
		public void Dispose()
		{
			_isRunning = false;

			this.Disconnect();

		}

		#endregion
	}
}
