using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramEditor
{
    /// <summary>
    /// Runs an external editor (FileName) for the plug-in and, on Windows, docks its main window
    /// inside this control. LaunchApp starts one instance with the given arguments; ExitApp
    /// closes it. With HasSplashScreen the main window is looked for until the editor has shown
    /// it rather than taking the first window it opens.
    /// </summary>
    public class AppHoster : UserControl
    {
        private Process _process;

        [DefaultValue("")]
        public string FileName { get; set; } = "";

        [DefaultValue(false)]
        public bool HasSplashScreen { get; set; }

        /// <summary>True when no editor was started or the started one has ended.</summary>
        [Browsable(false)]
        public bool HasExited
        {
            get
            {
                try
                {
                    return _process == null || _process.HasExited;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }
        }

        public void LaunchApp(string arguments)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return;
            }
            _process = Process.Start(new ProcessStartInfo(FileName, arguments) { UseShellExecute = false });
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && _process != null)
            {
                DockMainWindow();
            }
        }

        public void ExitApp()
        {
            Process process = _process;
            _process = null;
            if (process == null)
            {
                return;
            }
            try
            {
                if (!process.HasExited)
                {
                    process.CloseMainWindow();
                    if (!process.WaitForExit(3000))
                    {
                        process.Kill();
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                process.Dispose();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && !HasExited && _process.MainWindowHandle != IntPtr.Zero)
            {
                MoveWindow(_process.MainWindowHandle, 0, 0, Width, Height, true);
            }
        }

        private void DockMainWindow()
        {
            // A splash screen is the first window; wait until the main window replaces it.
            IntPtr first = IntPtr.Zero;
            for (int i = 0; i < 100 && !HasExited; i++)
            {
                _process.Refresh();
                IntPtr handle = _process.MainWindowHandle;
                if (handle != IntPtr.Zero && (!HasSplashScreen || (first != IntPtr.Zero && handle != first)))
                {
                    SetParent(handle, Handle);
                    SetWindowLong(handle, GWL_STYLE, WS_VISIBLE);
                    MoveWindow(handle, 0, 0, Width, Height, true);
                    return;
                }
                if (first == IntPtr.Zero)
                {
                    first = handle;
                }
                Thread.Sleep(100);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ExitApp();
            }
            base.Dispose(disposing);
        }

        private const int GWL_STYLE = -16;
        private const int WS_VISIBLE = 0x10000000;

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr child, IntPtr newParent);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);
    }
}
