/*
 * A cell tag whose integer value mirrors the paint process's current master. The machine
 * constructor starts a background task that gets the IPaint process, waits for it to initialise,
 * subscribes to MasterChanged and seeds the value. Later master changes arrive through
 * PaintCommands_MasterChanged and SetValue, which stores the value and raises the data-changed
 * event. The Value setter, by contrast, stores the value silently. Quality always reports Good,
 * and Dispose detaches the MasterChanged handler at most once.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    internal class MasterTag : CellTag
    {
        private CellGroup _cellGroup;
        private IMachine _machine;
        private IPaint _paint;
        private bool _disposed;

        public MasterTag(string name, CellGroup cellGroup)
            : base(name, cellGroup)
        {
            _cellGroup = cellGroup;
        }

        /// <summary>
        /// Returns before the background task finishes, so the value holds whatever the base set
        /// until the paint process is initialised; the default CancellationToken never cancels the
        /// wait.
        /// </summary>
        public MasterTag(string name, IMachine machine, CellGroup cellGroup)
            : this(name, cellGroup)
        {
            _machine = machine;
            Task.Run(async () =>
            {
                // Runs on a thread-pool thread, so the first SetValue, and the data-changed
                // handlers it triggers, run off the UI thread.
                _paint = _machine.GetProcess<IPaint>();

                if (_paint != null)
                {
                    await _paint.WaitInitialized(new CancellationToken());
                    if (_paint.PaintCommands != null)
                    {
                        _paint.PaintCommands.MasterChanged += PaintCommands_MasterChanged;
                        SetValue((int)_paint.PaintCommands.Master);
                    }
                }
            });
        }

        /// <summary>
        /// Gets the quality of the item.
        /// </summary>
        public override TagQuality Quality
        {
            get { return TagQuality.Good; }
        }

        /// <summary>
        /// Gets the unit for the value. 
        /// </summary>
        /// <value>The unit.</value>
        public override string Unit
        {
            get { return "Master Tag"; }
        }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public override object Value
        {
            get
            {
                return _value;
            }

            // Stores only values whose text parses as an Int32 and raises no data-changed event,
            // e.g. "7" stores 7 while "7.5" or "abc" leave the value unchanged.
            set
            {
                int val = 0;
                if (Int32.TryParse(value.ToString(), out val))
                {
                    _value = val;
                }
            }
        }

        public override void SetValueNoChangeLogEntry(object value)
       {
            // Goes through the Value setter, so it applies the same Int32 parsing and fires no
            // event.
            Value = value;
        }

        public override string ToString()
        {
            if (_value == null)
            {
                return "(null)";
            }
            return _value.ToString();
        }

        /// <summary>
        /// Sets the instance value and raises a data changed event.
        /// </summary>
        /// <param name="value">The value.</param>
        internal override void SetValue(int value)
        {
            // Of the setters here, only SetValue raises the data-changed event, so CellComboBox
            // subscribers see master changes but not direct Value assignments.
            _value = value;
            FireDataChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops after the first.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_paint != null && _paint.PaintCommands != null)
                {
                    _paint.PaintCommands.MasterChanged -= PaintCommands_MasterChanged;
                }
            }

            _disposed = true;
        }

        private void PaintCommands_MasterChanged(object sender, MasterChangedEventArgs e)
        {
            SetValue((int)e.Master);
        }

        private void Tag_OnDataChanged(IDataServerTag tag)
        {
            // Uses the first node of a list-valued tag, e.g. a first node of "4" sets 4; a
            // non-list value or an unparsable first node leaves the value unchanged.
            List<IDataNode> arguments = (tag.Value as List<IDataNode>);

            if (arguments != null)
            {
                int value = -1;

                if (int.TryParse(arguments[0].Value.ToString(), out value))
                {
                    SetValue(value);
                }
            }
        }
    }
}
