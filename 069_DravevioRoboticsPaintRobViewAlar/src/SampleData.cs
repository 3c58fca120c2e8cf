/*
 * Builds fixed in-memory alarm data: alarm descriptions, Alarm objects wrapping descriptions, and
 * a list of signal names. Every getter constructs new objects on each read, so two reads never
 * return the same instances. DemoData returns a fresh SampleData, so a binding can reach these
 * lists through one property.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using System.Collections.Generic;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    public class SampleData
    {
        public List<AlarmDescription> AlarmDescription
        {
            // Holds a single description; reading this property twice yields two separate lists.
            get { return new List<AlarmDescription> {
                    new AlarmDescription()
                    {
                        AlarmDescriptionId = 22,
                        Description = "some text",
                        Name= "name of alarm",
                        Severity =200,
                        Source = "Robot",
                        Title = "title of alarm"

                    }


                }; }
        }
        public SampleData DemoData
        {
            get
            {
                return new SampleData();
            }
        }
        public List<Alarm> Alarms
        {
            get 
            {
                var alarms = new List<Alarm>();
                // All three descriptions below reuse AlarmDescriptionId 22 and severity 200. Only
                // the names, descriptions, SignalName and Value differ, giving one alarm with no
                // signal, one bound to GlobalSignal3, and one bound to GlobalSignal1 with Value
                // false.
                var ad = new AlarmDescription()
                {
                    AlarmDescriptionId = 22,
                    Description = "some text",
                    Name = "alarm1",
                    Severity = 200,
                    Source = "Robot",
                    Title = "title of alarm"

                };
                alarms.Add(new Alarm(ad));


                ad = new AlarmDescription()
                {
                    AlarmDescriptionId = 22,
                    Description = "some text alarm2",
                    Name = "alarm2",
                    Severity = 200,
                    Source = "Robot",
                    Title = "title of alarm",
                    SignalName = "GlobalSignal3"

                };
                alarms.Add(new Alarm(ad));

                ad = new AlarmDescription()
                {
                    AlarmDescriptionId = 22,
                    Description = "some text alar3",
                    Name = "alarm3",
                    Severity = 200,
                    Source = "Robot",
                    Title = "title of alarm",                    
                    Value = false,
                    SignalName = "GlobalSignal1"

                };
                alarms.Add(new Alarm(ad));
                return alarms;
            }
        }


        /// <summary>
        /// Signal names offered for selection; GlobalSignal1 and GlobalSignal3 match the signals
        /// set on the sample alarms above.
        /// </summary>
        public IEnumerable<string> AvailableSignals 
        {
            get { return new List<string>() { "GlobalSignal1", "GlobalSignal2", "GlobalSignal3", "GlobalSignal4", "GlobalSignal5", "GlobalSignal6" }; }
        }
    }
}
