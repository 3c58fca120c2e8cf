using System;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Servers
{
	/// <summary>
	/// Tag holding the last command sent to the controller; writing it sends that command and
	/// publishes the reply through the CommandResult tag.
	/// </summary>
	public class CommandTag : SystemTag
	{
		internal new const string TAGNAME = "Command";
        private PluginAPI.Servers.IDataServerTag _commandResultTag;
        private Object _lock1 = new Object();

		internal CommandTag(IPSGroup group) : base(group, TAGNAME)
		{
			_value = "";
		}

		
		public override string Unit
		{
			get { return "string"; }
		}

		public override void SetValue(object value)
		{
            // Use the thread pool queue here since we are doing blocking IO.
            // We don't want to lock up the ICI event queue since this SetValue() is
            // called by an ICI event.
            // This queue may be on its own but just in case we are locking
            // here since ICI might retry this command.
            ThreadPool.QueueUserWorkItem(_ =>
                                             {
                                                 // Serialises commands so a repeated write cannot
                                                 // interleave its send and result update with an
                                                 // earlier one still in progress.
                                                 lock (_lock1)
                                                 {
                                                     _value = value;
                                                     string result = "";
                                                     bool success = _group._server._ips.SendCommand(value.ToString(), out result);
                                                     if (!success)
                                                     {
                                                         Logger.Operator.LogErrorMessage(true, _group._server.Name, "Failed to send IPS command: {0}", value);
                                                     }
                                                     // The result is published even when sending fails,
                                                     // so the CommandResult tag always reflects the
                                                     // latest attempt.
                                                     SetCommandResult(result);
                                                 }
                                             });
		}

		private void SetCommandResult(string value)
		{
			if (_commandResultTag == null)
			{
                // Looked up lazily on first use and cached: the group's own CommandResult tag, so
                // its readers see the reply; a failed lookup is retried on the next command.
                _commandResultTag = Array.Find(_group.TagList, t => t.Name == CommandResultTag.TAGNAME) ?? _group.FindOrCreateTag(CommandResultTag.TAGNAME);
			}
			if (_commandResultTag != null)
			{
                _commandResultTag.Value = value;
			}
			else
			{
				Logger.Internal.LogWarningMessage(_group._server.Name, "Failed to find or create CommandResult tag");
			}
		}

		public override string ToString()
		{
			if (Value == null)
			{
				return null;
			}
			return Value.ToString();
		}
	}
}
