/*
 * Contract for a live alarm built on an AlarmDescription, exposing its state, value, received and
 * cleared times, acknowledgement, and a tag check that returns a bool.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
	public interface IAlarm
	{
		AlarmDescription AlarmDescription { get; }
		string Name { get; }
		AlarmState State { get; }
		void Acknowledge();
		bool CheckAlarm(IDataServerTag[] allTags);
		string Value { get; }
		DateTime ReceivedTime { get; }
		DateTime ClearedTime { get; }
	}
}
