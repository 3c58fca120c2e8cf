using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data
{
	internal class AlarmDescriptionLoader
	{
		public static List<AlarmDescription> LoadFrom(string fileName)
		{
			// A missing file is not an error: it yields an empty list, and no configuration-error
			// alarm is raised.
			if (!File.Exists(fileName))
			{
				return new List<AlarmDescription>();
			}
			List<AlarmDescription> result;
			using (FileStream stream = File.OpenRead(fileName))
			{
				result = AlarmDescriptionLoader.LoadFromStream(stream);
			}
			return result;
		}
		public static List<AlarmDescription> LoadFromStream(Stream stream)
		{
			List<AlarmDescription> list = new List<AlarmDescription>();
			try
			{
				// Every accessor except AutoAcknowledge throws if its element is absent or
				// unparsable, and the per-element catch below turns that into an error alarm.
				Func<XElement, string> func = (XElement ele) => ele.Element("Name").Value;
				Func<XElement, string> func2 = (XElement ele) => ele.Element("Title").Value;
				Func<XElement, string> func3 = (XElement ele) => ele.Element("Description").Value;
				Func<XElement, string> func4 = (XElement ele) => ele.Element("Source").Value;
				Func<XElement, int> func5 = (XElement ele) => int.Parse(ele.Element("Severity").Value);
				Func<XElement, string> func6 = (XElement ele) => ele.Element("SignalName").Value;
				Func<XElement, bool> func7 = (XElement ele) => bool.Parse(ele.Element("Value").Value);
				// AutoAcknowledge is optional and defaults to false when the element is missing.
				Func<XElement, bool> func8 = delegate(XElement ele)
				{
					bool result = false;
					if (ele.Element("AutoAcknowledge") != null)
					{
						result = bool.Parse(ele.Element("AutoAcknowledge").Value);
					}
					return result;
				};
				// DTDs are ignored and no external resources are resolved while reading the file.
				XmlReaderSettings settings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Ignore,
					XmlResolver = null
				};
				List<XElement> list2;
				using (XmlReader reader = XmlReader.Create(stream, settings))
				{
					// Descendants matches AlarmDescription elements at any depth, not only direct
					// children of the root.
					list2 = XDocument.Load(reader).Descendants("AlarmDescription").ToList<XElement>();
				}
				foreach (XElement current in list2)
				{
					try
					{
						string text = func(current);
						string title = func2(current);
						string text2 = func3(current);
						string text3 = func4(current);
						int severity = func5(current);
						string signalName = func6(current);
						bool value = func7(current);
						bool autoAck = func8(current);
						list.Add(new AlarmDescription
						{
							Name = text,
							Title = title,
							Description = text2,
							Source = text3,
							Severity = severity,
							SignalName = signalName,
							Value = value,
							AutoAcknowledge = autoAck
						});
					}
					catch (Exception exception)
					{
						exception.LogException();
						// The zero-based position of the bad element becomes the error alarm name
						// suffix, so the third bad entry gives "AlarmCenterXMLError2".
						AlarmDescriptionConfigurationError item = AlarmDescriptionLoader.CreateErrorAlarm(exception, list2.IndexOf(current).ToString());
						list.Add(item);
					}
				}
				return list;
			}
			catch (Exception exception2)
			{
				exception2.LogException();
				AlarmDescriptionConfigurationError item2 = AlarmDescriptionLoader.CreateErrorAlarm(exception2, string.Empty);
				list.Add(item2);
				return list;
			}
		}
		/// <summary>
		/// Logs the exception again even though both callers have already logged it.
		/// </summary>
		private static AlarmDescriptionConfigurationError CreateErrorAlarm(Exception ex, string subAlarmName)
		{
			ex.LogException();
			return new AlarmDescriptionConfigurationError
			{
				Name = "AlarmCenterXMLError" + subAlarmName,
				Title = Translation.GetString("textId42"),
				Severity = 300,
				Source = "Alarm Center",
				Description = Translation.GetString("textId43") + ex.Message
			};
		}
		/// <summary>
		/// Overwrites the file with one root element; it round-trips with LoadFromStream because
		/// the element names match the readers above.
		/// </summary>
		public static void SaveAlarmDescription(string fileName, IEnumerable<AlarmDescription> alarmDescriptions)
		{
			XDocument xDocument = new XDocument();
			XElement xElement = new XElement("AlarmDescriptions");
			xDocument.Add(xElement);
			foreach (AlarmDescription current in alarmDescriptions)
			{
				xElement.Add(AlarmDescriptionLoader.ToXElement(current));
			}
			xDocument.Save(fileName);
		}
		private static XElement ToXElement(AlarmDescription desc)
		{
			XElement xElement = new XElement("AlarmDescription");
			xElement.Add(new XElement("Name", desc.Name));
			xElement.Add(new XElement("Title", desc.Title));
			xElement.Add(new XElement("Description", desc.Description));
			xElement.Add(new XElement("Source", desc.Source));
			xElement.Add(new XElement("Severity", desc.Severity));
			xElement.Add(new XElement("SignalName", desc.SignalName));
			xElement.Add(new XElement("Value", desc.Value));
			xElement.Add(new XElement("AutoAcknowledge", desc.AutoAcknowledge));
			return xElement;
		}
	}
}
