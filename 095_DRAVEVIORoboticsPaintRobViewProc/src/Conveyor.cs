/*
 * Mirrors six conveyor signals from the machine's data server and exposes them as typed, read-only
 * properties, raising ConveyorStateChanged on each update of the server group. The constructor
 * creates a group named "Conveyor", adds one tag per signal name, gives each a zero error counter,
 * hooks the group update handler and activates the group. Each getter parses the string form of
 * its tag's value and returns 0 or false when the signal is missing, its value is null, or parsing
 * fails (the failure is logged). On every group update, each tag with Bad quality increments its
 * counter. A tag whose counter passes 1000 is removed from the group, and once no tags remain the
 * group is deactivated.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public class Conveyor : IConveyor
    {

        #region Attributes

        /// <summary>
        /// Each name serves both as the tag name passed to AddTag and as the key in _signals and
        /// _signalErrorCount, so the two dictionaries share the same keys.
        /// </summary>
        private static string CT_STARTWINDOW = "ObjectModel.ct.Signal.StWndPassed";
        private static string CT_POSITION = "ObjectModel.ct.Signal.Position";
        private static string CT_OBJECTSINQ = "ObjectModel.ct.Signal.ObjectsInQ";
        private static string CT_WAITWOBJ = "ObjectModel.ct.Signal.WaitWobj";
        private static string CT_SPEED = "ObjectModel.ct.Signal.Speed";
        private static string CT_CONNECTED = "ObjectModel.ct.Signal.Connected";

        /// <summary>
        /// Stays null when the machine, its IPS or its DataServer is missing; _signals then stays
        /// null too, and every getter returns its default.
        /// </summary>
        private IDataServerGroup _serverGroup = null;
        private Dictionary<string, IDataServerTag> _signals = null;
        /// <summary>
        /// Counts are cumulative and never reset: a tag reported Bad on 1001 separate updates
        /// crosses the limit even if good updates came in between.
        /// </summary>
        private Dictionary<string, int> _signalErrorCount = new Dictionary<string, int>();
        private IMachine _machine = null;
        #endregion

        #region Constructor
        public Conveyor(IMachine machine)
        {
            _machine = machine;

            SetupSignals();
        }
        #endregion

        #region Signal Setup
        private void SetupSignals()
        {
            if (_machine != null && _machine.IPS != null && _machine.IPS.DataServer != null)
            {
                _serverGroup = _machine.IPS.DataServer.AddServerGroup("Conveyor");
                _serverGroup.UpdateRate = 100;

                _signals = new Dictionary<string, IDataServerTag>();
                _signals.Add(CT_CONNECTED, AddSignal(CT_CONNECTED));
                _signals.Add(CT_OBJECTSINQ, AddSignal(CT_OBJECTSINQ));
                _signals.Add(CT_POSITION, AddSignal(CT_POSITION));
                _signals.Add(CT_SPEED, AddSignal(CT_SPEED));
                _signals.Add(CT_WAITWOBJ, AddSignal(CT_WAITWOBJ));
                _signals.Add(CT_STARTWINDOW, AddSignal(CT_STARTWINDOW));

                _signalErrorCount.Add(CT_CONNECTED, 0);
                _signalErrorCount.Add(CT_OBJECTSINQ, 0);
                _signalErrorCount.Add(CT_POSITION, 0);
                _signalErrorCount.Add(CT_SPEED, 0);
                _signalErrorCount.Add(CT_WAITWOBJ, 0);
                _signalErrorCount.Add(CT_STARTWINDOW, 0);

                // This handler is attached here; AddServerTagEvents re-attaches it for the first
                // subscriber without adding a second copy, so it runs once per group update.
                _serverGroup.OnGroupUpdate += new GroupUpdateCallback(_serverGroup_OnGroupUpdate);
                // The group is activated only after both dictionaries are filled, because the
                // update handler looks up _signalErrorCount by every key of _signals.
                _serverGroup.Active = true;
            }
        }

        /// <summary>
        /// Unhooks the handler, removes every tag and drops the group from the data server;
        /// _signalErrorCount keeps its counts.
        /// </summary>
        private void RemoveSignals()
        {
            if (_serverGroup != null)
            {
                _serverGroup.OnGroupUpdate -= new GroupUpdateCallback(_serverGroup_OnGroupUpdate);
                _serverGroup.RemoveAllTags();
                if (_machine != null && _machine.IPS != null && _machine.IPS.DataServer != null)
                {
                    _machine.IPS.DataServer.RemoveServerGroup(_serverGroup);
                }

                _serverGroup = null;
            }
            if (_signals != null)
            {
                _signals.Clear();
            }
        }
        #endregion


        #region IConveyor Members

        /// <summary>
        /// Example: a value of 3 becomes "3" and parses to 3; a value such as "3.5" makes int.Parse
        /// throw, which is logged, and 0 is returned.
        /// </summary>
        public int ObjectsInQueue
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_OBJECTSINQ))&& (_signals[CT_OBJECTSINQ].Value != null))
                    {
                        return int.Parse(_signals[CT_OBJECTSINQ].Value.ToString());
                    }
                    return 0;
                }
                catch (Exception ex) 
                {
                    Internal.LogException(ex);
                    
                    return 0;
                }
            }
        }

        /// <summary>
        /// bool.Parse accepts "True" or "False" in any letter case; other text such as "1" throws,
        /// is logged, and gives false.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_CONNECTED))&& (_signals[CT_CONNECTED].Value != null))
                    {
                        return bool.Parse(_signals[CT_CONNECTED].Value.ToString());
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);

                    return false;
                }
            }
        }

        /// <summary>
        /// double.Parse(string) follows the current culture, so the decimal separator it expects
        /// depends on the thread's culture settings.
        /// </summary>
        public double Position
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_POSITION)) && (_signals[CT_POSITION].Value != null)) 
                    {
                        return  double.Parse(_signals[CT_POSITION].Value.ToString());
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);

                    return 0;
                }
            }
        }

        public bool WaitWorkObject
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_WAITWOBJ)) && (_signals[CT_WAITWOBJ].Value != null))
                    {
                        return bool.Parse(_signals[CT_WAITWOBJ].Value.ToString());
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);

                    return false;
                }
            }
        }

        public double Speed
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_SPEED))&& (_signals[CT_SPEED].Value != null))
                    {
                        return double.Parse(_signals[CT_SPEED].Value.ToString());
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);

                    return 0;
                }
            }

        }

        public int StartWindow
        {
            get
            {
                try
                {
                    if ((_signals != null) && (_signals.ContainsKey(CT_STARTWINDOW)) && (_signals[CT_STARTWINDOW].Value != null))
                    {
                        return int.Parse(_signals[CT_STARTWINDOW].Value.ToString());
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);

                    return 0;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Backing delegate for the explicit interface event; null means no subscribers, and the
        /// accessors use that to decide when to attach or detach the group handler.
        /// </summary>
        event EventHandler ConveyorChanged;


        /// <summary>
        ///   Trigered when there is a change in the underlying conveyor data.
        /// </summary>
        event EventHandler IConveyor.ConveyorStateChanged
        {
            add
            {
                // The check runs before adding, so AddServerTagEvents runs only on the change from
                // zero subscribers to one.
                if (ConveyorChanged == null)
                    AddServerTagEvents();

                ConveyorChanged += value;
            }

            remove
            {
                ConveyorChanged -= value;

                // After the last subscriber leaves, the group handler is detached, so Bad-quality
                // counting and tag removal also stop until someone subscribes again.
                if (ConveyorChanged == null)
                    RemoveServerTagEvents();
            }
        }


        private IDataServerTag AddSignal(string signalName)
        {
            if (signalName != null)
            {
                // This relies on _serverGroup already existing; SetupSignals creates the group
                // before it calls AddSignal.
                return _serverGroup.AddTag(signalName);
            }
            return null;

        }

        private void AddServerTagEvents()
        {
            if (_serverGroup != null)
            {
                _serverGroup.OnGroupUpdate -= new GroupUpdateCallback(_serverGroup_OnGroupUpdate);
                _serverGroup.OnGroupUpdate += new GroupUpdateCallback(_serverGroup_OnGroupUpdate);
            }
        }

        private void RemoveServerTagEvents()
        {
            if (_serverGroup != null)
                _serverGroup.OnGroupUpdate -= new GroupUpdateCallback(_serverGroup_OnGroupUpdate);
        }

        private void _serverGroup_OnGroupUpdate(IDataServerGroup group)
        {
            // Iterates all six entries, including tags already removed from the group, because
            // removal does not take them out of _signals.
            foreach (KeyValuePair<string, IDataServerTag> set in _signals)
            {
                if (set.Value.Quality == TagQuality.Bad)
                {
                    _signalErrorCount[set.Key]++;
                }
            }
            CheckIfSignalsShouldBeRemoved();

            // Subscribers are notified on every group update, whether or not any value changed.
            if (ConveyorChanged != null)
            {
                ConveyorChanged(this, new EventArgs());
            }
        }

        private void CheckIfSignalsShouldBeRemoved()
        {

            foreach (KeyValuePair<string, int> set in _signalErrorCount)
            {
                // The limit is exclusive: a tag is kept at 1000 Bad updates and removed on the
                // 1001st; its entry stays in _signals, so its getter still reads it.
                if (set.Value > 1000)
                {
                    _serverGroup.RemoveTag(_signals[set.Key]);
                }
            }
            // When every tag has been removed, the group is marked inactive.
            if (_serverGroup.TagList.Length == 0)
            {
                _serverGroup.Active = false;
            }
        }

        #endregion
    }
}
