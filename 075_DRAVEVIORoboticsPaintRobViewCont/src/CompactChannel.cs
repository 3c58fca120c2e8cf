/*
 * Drives one WPF ellipse indicator from a status tag read through a machine's data server. The
 * constructor finds the ellipse in a canvas, SetSignalGroup creates and activates a server group
 * and subscribes to its updates, and SetStateSignalName adds the tag to that group, so
 * SetSignalGroup has to be called first. Each group update finds the matching tag, moves to the UI
 * thread, reduces the value to true or false and paints the indicator with the OK or Error color.
 * Dispose detaches the handler and removes the group.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Windows.Controls;
using System.Windows.Shapes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls
{
    public class CompactChannel
    {
        private string _name;

        private delegate void SignalUpdateDelegate(IDataServerTag tag);

        System.Windows.Controls.Canvas _canvas;
        System.Windows.Shapes.Ellipse _indicator;
        /// <summary>
        /// Holds its default, OK, until the first tag value arrives; the indicator keeps its canvas
        /// fill until then.
        /// </summary>
        State _state;

        IMachine _machine;
        IDataServerGroup _signalGroup;

        string _stateSignal { get; set; }


        public CompactChannel(String name, System.Windows.Controls.Canvas canvas, int index)
        {
            _name = name;
            _canvas = canvas;

            // Looks up an element named "indicator" plus the index, for example indicator2 for
            // index 2; the cast gives null when no such Ellipse exists.
            _indicator = _canvas.FindName("indicator" + index) as Ellipse;

        }
        public void SetSignalGroup(IMachine machine, string groupName)
        {
            // With no machine or no IPS nothing is created, so later tag updates never arrive.
            if (machine != null && machine.IPS != null)
            {
                _machine = machine;
                // The group name joins groupName and machine.Name directly, for example "Status"
                // and "R1" give "StatusR1".
                _signalGroup = machine.IPS.DataServer.AddServerGroup(groupName + machine.Name);
                _signalGroup.UpdateRate = 50;
                _signalGroup.Active = true;
                _signalGroup.OnGroupUpdate +=new GroupUpdateCallback(_signalGroup_OnGroupUpdate);
            }
        }

        public void SetStateSignalName(string signalName)
        {
            _stateSignal = signalName;

            if (_signalGroup != null)
            {
                // Without a group the name is only stored, and a later SetSignalGroup call does
                // not add it.
                _signalGroup.AddTag(_stateSignal);
            }
        }
        void _signalGroup_OnGroupUpdate(IDataServerGroup group)
        {
            foreach (IDataServerTag tag in group.TagList)
            {
                // Exact, case-sensitive name match; every matching tag in the list triggers an
                // update.
                if (tag.Name == _stateSignal)
                {
                    _stateSignal_OnDataChanged(tag);
                }
            }
        }

        void _stateSignal_OnDataChanged(IDataServerTag tag)
        {
            if (!_indicator.Dispatcher.CheckAccess()) // When the signal is read from the worker thread this method in invoked on the main thread.
            {
                _indicator.Dispatcher.BeginInvoke(new SignalUpdateDelegate(_stateSignal_OnDataChanged), tag);
                return;
            }
            try
            {
                // A null tag or value leaves the last shown state in place.
                if (tag != null && tag.Value != null)
                {
                    bool boolValue = false;
                    // Conversion cases: a bool is used as is; a float is true when nonzero (0.5f
                    // gives true, 0f false); anything else goes through ToString and
                    // Int32.TryParse, so "1" gives true, while "0", "2.5" or "True" give false.
                    if (tag.Value is bool)
                    {
                        boolValue = (bool)tag.Value;
                    }
                    else if (tag.Value is float)
                    {
                        boolValue = Convert.ToBoolean(tag.Value);
                    }
                    else
                    {
                        int intValue;
                        if (Int32.TryParse(tag.Value.ToString(), out intValue))
                        {
                            boolValue = intValue != 0;
                        }
                    }
                    // True shows OK and false shows Error.
                    if (boolValue == true)
                    {
                        this._state = State.OK;
                    }
                    else
                    {
                        this._state = State.Error;
                    }

                    this.DisplayState();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so a bad value does not stop later updates.
                Logger.Internal.LogException(ex);
            }
        }

        private enum State { OK, Warning, Error }

        /// <summary>
        /// Maps the state to the static state brushes defined on PAPControlBase.
        /// </summary>
        void DisplayState()
        {
            switch (_state)
            {
                case State.OK:
                    _indicator.Fill =
                       DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses.PAPControlBase.STATECOLOR_OK;
                    break;
                case State.Warning:
                    _indicator.Fill =
                       DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses.PAPControlBase.STATECOLOR_WARNING;
                    break;
                case State.Error:
                    _indicator.Fill =
                       DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses.PAPControlBase.STATECOLOR_ERROR;
                    break;
                default:
                    break;
            }
        }

        public void Dispose()
        {
            if (_signalGroup != null)
            {
                // Removing a newly created delegate works because delegate equality compares
                // target and method.
                _signalGroup.OnGroupUpdate -= new GroupUpdateCallback(_signalGroup_OnGroupUpdate);
                _signalGroup.Active = false;
                if (_machine != null && _machine.IPS != null && _machine.IPS.DataServer != null)
                {
                    _machine.IPS.DataServer.RemoveServerGroup(_signalGroup);
                }
                // Clearing the field makes a second Dispose call do nothing.
                _signalGroup = null;
            }
        }
    }
}
