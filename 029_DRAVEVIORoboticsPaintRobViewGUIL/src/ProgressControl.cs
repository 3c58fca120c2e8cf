using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// A "busy" panel shown on behalf of plugins: each plugin shows it with a message (and a
    /// percentage, -1 for none) over one of its controls and hides it again. While several plugins
    /// hold it, the latest request is shown; it is hidden when the last one is released.
    /// </summary>
    public class ProgressControl : Panel
    {
        private class Request
        {
            public string Message;
            public Control Control;
            public int Percent;
        }

        private readonly List<KeyValuePair<IPlugin, Request>> _requests = new List<KeyValuePair<IPlugin, Request>>();
        private readonly Label _label = new Label();
        private readonly ProgressBar _progressBar = new ProgressBar();
        private readonly PictureBox _picture = new PictureBox();
        private int _percent = -1;

        public ProgressControl()
        {
            BorderStyle = BorderStyle.FixedSingle;
            _picture.Image = Properties.Resources.loading;
            _picture.SizeMode = PictureBoxSizeMode.Zoom;
            _picture.SetBounds(10, 10, 100, 50);
            _label.AutoSize = false;
            _label.TextAlign = ContentAlignment.MiddleLeft;
            _label.SetBounds(120, 10, 320, 50);
            _progressBar.SetBounds(10, 80, 430, 20);
            _progressBar.Minimum = 0;
            _progressBar.Maximum = 100;
            Controls.Add(_picture);
            Controls.Add(_label);
            Controls.Add(_progressBar);
        }

        /// <summary>The message now shown.</summary>
        public string Message
        {
            get { return _label.Text; }
        }

        /// <summary>The percentage now shown, -1 when none is.</summary>
        public int Percent
        {
            get { return _percent; }
        }

        public void ShowProgressIndicator(string message, IPlugin plugin, Control control, int percent)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => ShowProgressIndicator(message, plugin, control, percent)));
                return;
            }
            lock (_requests)
            {
                _requests.RemoveAll(r => r.Key == plugin);
                _requests.Add(new KeyValuePair<IPlugin, Request>(plugin, new Request { Message = message, Control = control, Percent = percent }));
            }
            UpdateView();
        }

        public void HideProgressIndicator(IPlugin plugin)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => HideProgressIndicator(plugin)));
                return;
            }
            lock (_requests)
            {
                _requests.RemoveAll(r => r.Key == plugin);
            }
            UpdateView();
        }

        private void UpdateView()
        {
            Request current = null;
            lock (_requests)
            {
                if (_requests.Count > 0)
                    current = _requests[_requests.Count - 1].Value;
            }
            if (current == null)
            {
                _percent = -1;
                Visible = false;
                return;
            }
            _label.Text = current.Message;
            _percent = current.Percent;
            _progressBar.Visible = current.Percent >= 0;
            if (current.Percent >= 0)
                _progressBar.Value = Math.Min(100, current.Percent);

            // Centred over the requesting control when it sits in the same window, else over the parent.
            if (Parent != null)
            {
                Rectangle area = Parent.ClientRectangle;
                if (current.Control != null && current.Control != Parent && current.Control.IsHandleCreated && Parent.IsHandleCreated)
                    area = Parent.RectangleToClient(current.Control.RectangleToScreen(current.Control.ClientRectangle));
                Location = new Point(area.X + (area.Width - Width) / 2, area.Y + (area.Height - Height) / 2);
            }
            Visible = true;
            BringToFront();
        }
    }
}
