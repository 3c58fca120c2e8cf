/*
 * Supplies a design-time AlarmManagerVm built with the test constructor, so no AlarmManager is
 * attached and no events are subscribed. It fills the collection with four plain-value AlarmVm
 * entries and selects the first one. Each get builds a new instance.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    #region Using Directives

    using System.Linq;

    using Microsoft.Win32;

    using Model;

    #endregion

    internal class SampleData
    {
        public static AlarmManagerVm DemoData
        {
            get
            {
                // Alarms has no setter, so this collection initializer adds to the existing
                // collection. These entries have no IAlarm, so only members with a plain-value
                // fallback, such as Title, Source, Description, State, ShowState, ShowAcknowledge
                // and AlarmName, give values from them.
                AlarmManagerVm d = new AlarmManagerVm(false)
                                               {
                                                   Alarms =
                                                       {
                                                           new AlarmVm(
                                                               "test title", 
                                                               "PLC", 
                                                               "this could be some sort of description", 
                                                               AlarmState.Unacknowledged), 
                                                           new AlarmVm(
                                                               "test title2", 
                                                               "PLC", 
                                                               "this could be some sort of description", 
                                                               AlarmState.Acknowledge), 
                                                           new AlarmVm(
                                                               "test title3", 
                                                               "PLC", 
                                                               "this could be some sort of description", 
                                                               AlarmState.Unacknowledged), 
                                                           new AlarmVm(
                                                               "a much Longer title that do not have any good info", 
                                                               "Robot", 
                                                               "this could be some sort of description", 
                                                               AlarmState.Unacknowledged), 
                                                       }
                                               };
                // The collection was just filled, so this selects the first sample entry rather
                // than null.
                d.SelectedAlarm = d.Alarms.FirstOrDefault();
                return d;
            }
        }
    }
}
