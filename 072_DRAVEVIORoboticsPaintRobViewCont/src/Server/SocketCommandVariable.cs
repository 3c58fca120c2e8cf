/*
 * Sends a written string to the controller as a socket command and publishes the reply through the
 * separate System.Controller.SocketCommandResult variable. A write queues the work on the thread
 * pool, so the setter returns before the command runs. The worker clears the result, connects,
 * executes the command, and then stores the reply.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    /// <summary>
    /// Implements writing to the special Controller.SocketCommand system variable
    /// </summary>
    internal class SocketCommandVariable : SystemVariable
    {
        /// <summary>
        /// Result variable, cached after being resolved lazily through the server's tag lookup.
        /// </summary>
        private SystemVariable m_SocketCommandResultVariable = null;

        internal SocketCommandVariable( RABServer server , string name )
            : base( server , name )
        {

		}

        private void FindResultVariable()
        {
            if (m_SocketCommandResultVariable == null)
                m_SocketCommandResultVariable = (SystemVariable)_server.FindOrCreateTag("System.Controller.SocketCommandResult");
        }

        private void SetResultVariable(string value)
        {
            try
            {
                if (m_SocketCommandResultVariable == null)
                    FindResultVariable();

                // Any failure here, including the found tag not being a SystemVariable, is logged
                // and swallowed.
                m_SocketCommandResultVariable.Value = value;
            }
            catch (Exception ex) //failed to set value of result variable
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void WriteSocketCommand(object command)
        {
            string cmd = command as string;
            if (string.IsNullOrEmpty(cmd))
                return;

            // Cleared first so a reader does not see the previous reply while the new command is
            // running.
            SetResultVariable("");

            string res = "";
            _server._IRC5Controller._commandClient.Connect();
            _server._IRC5Controller._commandClient.ExecuteCommand(cmd, out res);

            _value = "";
            SetResultVariable(res);
        }

		public override object Value
		{
			set
			{
                ThreadPool.QueueUserWorkItem(new WaitCallback(WriteSocketCommand), value.ToString());
			}
            get
            {
                return _value;
            }
        }
		public override string Unit
		{
			get
			{
				return "string";
			}
		}

	}
}
