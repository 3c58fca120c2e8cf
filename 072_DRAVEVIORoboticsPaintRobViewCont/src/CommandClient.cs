using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
  /// <summary>
  /// Implements the simple client for PCP command server.
  /// </summary>
  internal class CommandClient
  {
    /// <summary>
    /// Enumeration that set results of executed commands.
    /// </summary>
    public enum CmdResult
    {
      Success = 0,
      Error = 1,
      Offline = 2,
    }

    // Response messages.
    private const string CMD_FAILURE = "FAIL: ";
    private const string CMD_EXECUTING = "EXEC: ";
    private const string CMD_DONE = "DONE: ";

    // Members.
    private IPAddress m_Host;
    private Socket m_Socket = null;
    private int m_Port = 8888;
    private byte[] m_ReceiveBuffer = new byte[4096];
    private int m_ReceiveTimeOut = 30000;
    // A reply has no end mark: it is complete once no more of it arrives within this pause
    // (microseconds), which outlasts the delayed acknowledgement that can hold a later segment.
    private const int REPLY_PAUSE = 250000;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="host">The IP address for connection</param>
    /// <param name="port">The TCP port</param>
    public CommandClient(IPAddress host, int port)
    {
      m_Host = host;
      m_Port = port;
    }

    /// <summary>
    /// Gets or sets the socket receive time out value 
    /// </summary>
    public int ReceiveTimeOut
    {
      get { return m_ReceiveTimeOut; }
      set { m_ReceiveTimeOut = value; }
    }

    /// <summary>
    /// Gets the connection status
    /// </summary>
    public bool Connected
    {
      get
      {
        bool locked = false;
        try
        {
          // All socket access is serialised on the receive buffer object; the lock is reentrant,
          // so ExecuteCommandX can read this property while already holding it.
          System.Threading.Monitor.Enter(m_ReceiveBuffer, ref locked);
          return m_Socket != null && m_Socket.Connected;
        }
        finally
        {
          if (locked) System.Threading.Monitor.Exit(m_ReceiveBuffer);
        }
      }
    }

    /// <summary>
    /// Gets IP address
    /// </summary>
    public IPAddress Address
    {
      get { return m_Host; }
    }

    /// <summary>
    /// Opens the connection
    /// </summary>
    public void Connect()
    {
      bool locked = false;
      try
      {
        System.Threading.Monitor.Enter(m_ReceiveBuffer, ref locked);
        // A new socket is created on every call, so Connect replaces any earlier socket without
        // closing it; call Disconnect first to release it.
        m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        m_Socket.ReceiveTimeout = m_ReceiveTimeOut;
        if (!m_Socket.Connected)
        {
          try
          {
            // A failed connect is only logged, so callers learn of it through Connected being
            // false, not from an exception.
            m_Socket.Connect(m_Host, m_Port);
          }
          catch (Exception ex)
          {
            Logger.Internal.LogException(ex);
          }
        }
      }
      finally
      {
        if (locked) System.Threading.Monitor.Exit(m_ReceiveBuffer);
      }
    }

    /// <summary>
    /// Reads the execution result
    /// </summary>
    /// <returns>The response string</returns>
    private string ReadResult()
    {
      StringBuilder sb = new StringBuilder();
      int count = 0;
      m_Socket.ReceiveTimeout = m_ReceiveTimeOut;
      // Receive blocks up to ReceiveTimeOut milliseconds and throws a SocketException with
      // TimedOut when nothing arrives.
      while ((count = m_Socket.Receive(m_ReceiveBuffer)) > 0)
      {
        sb.Append(Encoding.ASCII.GetChars(m_ReceiveBuffer, 0, count));
        // The reply is taken as complete once no more bytes arrive within REPLY_PAUSE, so a reply
        // split across several segments is read whole.
        if (!m_Socket.Poll(REPLY_PAUSE, SelectMode.SelectRead))
          break;
      }
      if (sb.Length > 0)
        return sb.ToString();
      // An empty reply yields the text "(null)", which AnalyseResult reports as Error because it
      // carries no DONE or EXEC prefix.
      return "(null)";
    }

    /// <summary>
    /// Executes command
    /// </summary>
    /// <param name="command">Command string</param>
    /// <param name="result">Response string</param>
    /// <returns>The result of execution</returns>
    private CmdResult ExecuteCommandX(string command, out string result)
    {
      bool locked = false;
      try
      {
        System.Threading.Monitor.Enter(m_ReceiveBuffer, ref locked);
        if (!Connected)
        {
          result = CmdResult.Offline.ToString();
          return CmdResult.Offline;
        }
        try
        {
          // The command is sent as given, with no terminator added; the caller must include
          // whatever delimiter the server expects.
          m_Socket.Send(Encoding.ASCII.GetBytes(command));
          result = ReadResult();
          Logger.Change.LogDataChange("IRC5_" + Address.ToString(), "Socket PCP", "Socket command was sent to the controller", "", command);
        }
        catch (SocketException sktex)
        {
          if (sktex.SocketErrorCode == SocketError.TimedOut)
            Logger.Internal.LogMessage(Severity.Error, this.Address.ToString(), "Socket command timed out. Command = {0}, TimeOut = {1}", command, m_Socket.ReceiveTimeout);
          else
            Logger.Internal.LogException(sktex);
          result = sktex.Message;
          // Any send or receive failure, including a timeout, is reported as Offline rather than
          // Error, with the exception message as the reply.
          return CmdResult.Offline;
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
          result = ex.Message;
          return CmdResult.Offline;
        }
      }
      finally
      {
        if (locked) System.Threading.Monitor.Exit(m_ReceiveBuffer);
      }
      // The reply is classified after the lock is released, since it only inspects the string.
      return AnalyseResult(result);
    }

    /// <summary>
    /// Analyses result of command execution
    /// </summary>
    /// <param name="result">The response string</param>
    /// <returns>Result of execution</returns>
    private CmdResult AnalyseResult(string result)
    {
      if (string.IsNullOrEmpty(result))
        return CmdResult.Error;
      // Both a finished command and one still executing count as success; anything else, including
      // a FAIL reply, is Error.
      if (result.StartsWith(CMD_DONE))
        return CmdResult.Success;
      else if (result.StartsWith(CMD_EXECUTING))
        return CmdResult.Success;
      return CmdResult.Error;
    }

    /// <summary>
    /// Closes the connection
    /// </summary>
    public void Disconnect()
    {
      bool locked = false;
      try
      {
        System.Threading.Monitor.Enter(m_ReceiveBuffer, ref locked);
        if (m_Socket != null)
        {
          m_Socket.Close();
          m_Socket = null;
        }
      }
      finally
      {
        if (locked) System.Threading.Monitor.Exit(m_ReceiveBuffer);
      }
    }

    /// <summary>
    /// Sends command to the PCP server
    /// </summary>
    /// <param name="command">The command string</param>
    /// <returns>The response string or NULL</returns>
    public string ExecuteCommand(string command)
    {
      string result;
      // Any non-success outcome, Error or Offline, collapses to null here, so callers cannot tell
      // the two apart.
      if (ExecuteCommandX(command, out result) != CmdResult.Success)
        result = null;
      return result;
    }

    /// <summary>
    /// Sends command to the PCP server
    /// </summary>
    /// <param name="command">The command string</param>
    /// <returns>Completion code</returns>
    public CmdResult SendCommand(string command)
    {
      string result = null;
      return ExecuteCommandX(command, out result);
    }

    /// <summary>
    /// Sends command to the PCP server
    /// </summary>
    /// <param name="command">The command string</param>
    /// <param name="reply">The response string</param>
    /// <returns>Completion code</returns>
    public CmdResult ExecuteCommand(string command, out string reply)
    {
      return ExecuteCommandX(command, out reply);
    }
  }
}
