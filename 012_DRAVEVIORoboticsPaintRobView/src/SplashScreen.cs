using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// The startup splash: version, licence and the current startup step. It runs on its own
    /// thread so the GUI thread can go on with the startup; it closes on FadeOut or when its
    /// time is up. Calls made while no splash is shown do nothing.
    /// </summary>
    internal static class SplashScreen
    {
        private static readonly object _lock = new object();
        private static SplashForm _form;

        /// <summary>
        /// Shows the splash for at most <paramref name="milliseconds"/>.
        /// </summary>
        internal static void Show(string version, string description, int milliseconds)
        {
            lock (_lock)
            {
                if (_form != null)
                    return;
                ManualResetEvent shown = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    SplashForm form = new SplashForm(version, description, milliseconds);
                    form.Shown += (s, e) => shown.Set();
                    lock (_lock)
                    {
                        _form = form;
                    }
                    Application.Run(form);
                    lock (_lock)
                    {
                        if (_form == form)
                            _form = null;
                    }
                    shown.Set();
                });
                thread.Name = "Splash screen";
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                shown.WaitOne(5000);
            }
        }

        internal static void SetProgressText(string text)
        {
            SplashForm form = _form;
            if (form != null)
                form.BeginInvokeIfAlive(() => form.ProgressText = text);
        }

        /// <summary>
        /// Fades the splash out and closes it.
        /// </summary>
        internal static void FadeOut()
        {
            SplashForm form = _form;
            if (form != null)
                form.BeginInvokeIfAlive(form.StartFadeOut);
        }

        private class SplashForm : Form
        {
            private readonly Label _progress = new Label();
            private readonly System.Windows.Forms.Timer _fadeTimer = new System.Windows.Forms.Timer();
            private readonly System.Windows.Forms.Timer _closeTimer = new System.Windows.Forms.Timer();

            internal SplashForm(string version, string description, int milliseconds)
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.CenterScreen;
                ShowInTaskbar = false;
                TopMost = true;
                BackColor = Color.White;
                Size = new Size(400, 160);

                Label title = new Label { Text = "RobView 5", Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold), Location = new Point(16, 16), AutoSize = true };
                Label versionLabel = new Label { Text = string.Format("Version {0}  {1}", version, description), Location = new Point(18, 64), AutoSize = true };
                _progress.Location = new Point(18, 120);
                _progress.Size = new Size(364, 20);
                Controls.Add(title);
                Controls.Add(versionLabel);
                Controls.Add(_progress);

                _fadeTimer.Interval = 50;
                _fadeTimer.Tick += (s, e) =>
                {
                    Opacity -= 0.1;
                    if (Opacity <= 0.05)
                        Close();
                };
                _closeTimer.Interval = Math.Max(1, milliseconds);
                _closeTimer.Tick += (s, e) => Close();
                _closeTimer.Start();
            }

            internal string ProgressText
            {
                set { _progress.Text = value; }
            }

            internal void StartFadeOut()
            {
                _closeTimer.Stop();
                _fadeTimer.Start();
            }

            internal void BeginInvokeIfAlive(Action action)
            {
                try
                {
                    if (IsHandleCreated && !IsDisposed)
                        BeginInvoke(action);
                }
                catch (InvalidOperationException)
                {
                    // closed in the meantime
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _fadeTimer.Dispose();
                    _closeTimer.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
