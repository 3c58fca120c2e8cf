/*
 * Holds one alarm definition as a data object kept in the database and in XML. The Value signal
 * value is true unless set otherwise. Update copies fields from another instance but leaves the
 * Id, Name and PlantStructureName alone.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data
{
	public class AlarmDescription
	{
		/// <summary>
		/// XmlSerializer leaves out the database key.
		/// </summary>
		[XmlIgnore]
		public int AlarmDescriptionId { get; set; }
		public int Severity { get; set; }
		public string Title { get; set; }
		public string Source { get; set; }
		public string Description { get; set; }
		public string PlantStructureName { get; set; }
		public string Name { get; set; }
		public string SignalName { get; set; }
		public bool Value { get; set; }
		/// <summary>
		/// Not stored as a column, so it lives only in memory and in the XML file.
		/// </summary>
		[NotMapped]
		public bool AutoAcknowledge { get; set; }
		public AlarmDescription()
		{
			this.Value = true;
		}
		internal void Update(AlarmDescription alarm)
		{
			this.Title = alarm.Title;
			this.Severity = alarm.Severity;
			this.Description = alarm.Description;
			this.SignalName = alarm.SignalName;
			this.Value = alarm.Value;
			this.Source = alarm.Source;
			this.AutoAcknowledge = alarm.AutoAcknowledge;
		}
	}
}
