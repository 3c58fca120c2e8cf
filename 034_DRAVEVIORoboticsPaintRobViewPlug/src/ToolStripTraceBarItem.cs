using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor
{
    /// <summary>
    /// Tool strip item for the grid resolution: an up-down box in milliseconds (Min..Max) whose
    /// Value is in seconds. ValueChanged fires when the value changes, or on the next assignment
    /// after ForceValue(true) even when the value is the same.
    /// </summary>
    public class ToolStripTraceBarItem : ToolStripControlHost
    {
        private bool _force;

        public ToolStripTraceBarItem()
            : base(new NumericUpDown { Minimum = 10, Maximum = 1000, Increment = 10 })
        {
            UpDown.ValueChanged += (s, e) => OnValueChanged();
        }

        public event EventHandler ValueChanged;

        private NumericUpDown UpDown => (NumericUpDown)Control;

        public int Min
        {
            get { return (int)UpDown.Minimum; }
            set { UpDown.Minimum = value; }
        }

        public int Max
        {
            get { return (int)UpDown.Maximum; }
            set { UpDown.Maximum = value; }
        }

        /// <summary>The grid resolution in seconds; held to Min..Max milliseconds.</summary>
        public double Value
        {
            get { return (double)UpDown.Value / 1000.0; }
            set
            {
                decimal ms = Math.Max(UpDown.Minimum, Math.Min(UpDown.Maximum, (decimal)Math.Round(value * 1000.0)));
                if (ms == UpDown.Value)
                {
                    if (_force)
                    {
                        OnValueChanged();
                    }
                }
                else
                {
                    UpDown.Value = ms;
                }
                _force = false;
            }
        }

        /// <summary>Makes the next Value assignment raise ValueChanged even if the value is unchanged.</summary>
        public void ForceValue(bool force)
        {
            _force = force;
        }

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
