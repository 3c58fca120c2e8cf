using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine;

namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors
{
    /// <summary>
    /// The main window's selector pop-up: it hosts the control of the selector the active plugin
    /// uses. It stays hidden until the window shows it, and is Initialized once a selector is set.
    /// </summary>
    public class SelectorControl : Panel
    {
        private IBaseGUISelector _selector;

        public SelectorControl()
        {
            Visible = false;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;
            Size = new Size(400, 300);
        }

        public bool Initialized
        {
            get { return _selector != null; }
        }

        public IBaseGUISelector Selector
        {
            get { return _selector; }
        }

        public void SetSelectorControl(IBaseGUISelector selector)
        {
            _selector = selector;
            Controls.Clear();
            if (selector == null || selector.SelectorControl == null)
                return;
            Control control = selector.SelectorControl;
            Size = control.Size;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
        }

        /// <summary>
        /// Highlights the current selection in the hosted selector.
        /// </summary>
        public void UpdateHighlighter()
        {
            MachineSelectorControl machineSelectorControl = _selector != null ? _selector.SelectorControl as MachineSelectorControl : null;
            if (machineSelectorControl != null)
                machineSelectorControl.UpdateHighlighter();
        }
    }
}
