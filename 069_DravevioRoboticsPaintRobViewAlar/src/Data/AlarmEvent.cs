/*
 * One history row records a state change of one alarm description, with its time and user; State
 * reads AlarmStateId as an AlarmState and is not stored.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using System;
using System.ComponentModel.DataAnnotations.Schema;
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data
{
	public class AlarmEvent
	{
		public int AlarmEventId { get; set; }
		public int AlarmDescriptionId { get; set; }
		public DateTime TimeStamp { get; set; }
		public int AlarmStateId { get; set; }
		public string User { get; set; }
		[NotMapped]
		internal AlarmState State
		{
			get
			{
				return (AlarmState)this.AlarmStateId;
			}
		}
	}
}
