/*
 * Reads alarm definitions from an XML file or stream and writes them back with the same element
 * layout. LoadFrom opens the file and passes the stream to LoadFromStream, which turns each
 * AlarmDescription element into an object. A broken element or an unreadable document becomes a
 * configuration-error alarm in the returned list, not a thrown exception. SaveAlarmDescription
 * writes one AlarmDescriptions root with one child element per alarm, built by ToXElement.
 */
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
			// A missing file is not an error: the caller gets an empty list and no error alarm.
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
				// These readers throw when a child element is absent, because Element returns
				// null, and int.Parse and bool.Parse throw on malformed text. Only AutoAcknowledge
				// may be absent, in which case it is false.
				Func<XElement, string> getName = (XElement ele) => ele.Element("Name").Value;
				Func<XElement, string> getTitle = (XElement ele) => ele.Element("Title").Value;
				Func<XElement, string> getDescription = (XElement ele) => ele.Element("Description").Value;
				Func<XElement, string> getSource = (XElement ele) => ele.Element("Source").Value;
				Func<XElement, int> getSeverity = (XElement ele) => int.Parse(ele.Element("Severity").Value);
				Func<XElement, string> getSignalName = (XElement ele) => ele.Element("SignalName").Value;
				Func<XElement, bool> getValue = (XElement ele) => bool.Parse(ele.Element("Value").Value);
				Func<XElement, bool> getAutoAcknowledge = delegate(XElement ele)
				{
					bool result = false;
					if (ele.Element("AutoAcknowledge") != null)
					{
						result = bool.Parse(ele.Element("AutoAcknowledge").Value);
					}
					return result;
				};
				// DTDs are skipped and no resolver is set, so external entities and files the XML
				// refers to are not fetched.
				XmlReaderSettings settings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Ignore,
					XmlResolver = null
				};
				List<XElement> elements;
				using (XmlReader reader = XmlReader.Create(stream, settings))
				{
					// Descendants matches AlarmDescription at any depth, not only directly under
					// the root.
					elements = XDocument.Load(reader).Descendants("AlarmDescription").ToList<XElement>();
				}
				foreach (XElement current in elements)
				{
					try
					{
						string name = getName(current);
						string title = getTitle(current);
						string description = getDescription(current);
						string source = getSource(current);
						int severity = getSeverity(current);
						string signalName = getSignalName(current);
						bool value = getValue(current);
						bool autoAck = getAutoAcknowledge(current);
						list.Add(new AlarmDescription
						{
							Name = name,
							Title = title,
							Description = description,
							Source = source,
							Severity = severity,
							SignalName = signalName,
							Value = value,
							AutoAcknowledge = autoAck
						});
					}
					catch (Exception exception)
					{
						exception.LogException();
						// The suffix is the element's position, so a failure in the third element
						// gives the name AlarmCenterXMLError2, keeping the error alarms from
						// several bad elements apart.
						list.Add(AlarmDescriptionLoader.CreateErrorAlarm(exception, elements.IndexOf(current).ToString()));
					}
				}
				return list;
			}
			catch (Exception exception)
			{
				exception.LogException();
				// Reached when the document itself cannot be read; the single error alarm gets the
				// bare name AlarmCenterXMLError.
				list.Add(AlarmDescriptionLoader.CreateErrorAlarm(exception, string.Empty));
				return list;
			}
		}
		private static AlarmDescriptionConfigurationError CreateErrorAlarm(Exception ex, string subAlarmName)
		{
			ex.LogException();
			// The description is the translated text followed by the exception message, so the
			// user sees the parser's reason.
			return new AlarmDescriptionConfigurationError
			{
				Name = "AlarmCenterXMLError" + subAlarmName,
				Title = Translation.GetString("textId42"),
				Severity = 300,
				Source = "Alarm Center",
				Description = Translation.GetString("textId43") + ex.Message
			};
		}
		public static void SaveAlarmDescription(string fileName, IEnumerable<AlarmDescription> alarmDescriptions)
		{
			XDocument xDocument = new XDocument();
			XElement xElement = new XElement("AlarmDescriptions");
			xDocument.Add(xElement);
			foreach (AlarmDescription current in alarmDescriptions)
			{
				xElement.Add(AlarmDescriptionLoader.ToXElement(current));
			}
			// Save replaces any existing file. AlarmDescriptionId and PlantStructureName are not
			// written, so a reload leaves them at their defaults.
			xDocument.Save(fileName);
		}
		private static XElement ToXElement(AlarmDescription desc)
		{
			XElement xElement = new XElement("AlarmDescription");
			xElement.Add(new XElement("Name", desc.Name));
			xElement.Add(new XElement("Title", desc.Title));
			xElement.Add(new XElement("Description", desc.Description));
			xElement.Add(new XElement("Source", desc.Source));
			// Booleans are written as true or false, which bool.Parse accepts on reload.
			xElement.Add(new XElement("Severity", desc.Severity));
			xElement.Add(new XElement("SignalName", desc.SignalName));
			xElement.Add(new XElement("Value", desc.Value));
			xElement.Add(new XElement("AutoAcknowledge", desc.AutoAcknowledge));
			return xElement;
		}
	}
}
