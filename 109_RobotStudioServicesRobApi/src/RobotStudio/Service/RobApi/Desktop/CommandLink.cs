/*
 * Makes a WinForms Button that Windows draws as a command link by adding the BS_COMMANDLINK style
 * when the native window is created. The Note text is sent to the native control with the
 * BCM_SETNOTE message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RobotStudio.Service.RobApi.Desktop
{
    internal class CommandLink : Button
    {
        const int BS_COMMANDLINK = 0xE;
        const uint BCM_SETNOTE = 0x1609;

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        static extern int SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        static extern int SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        string _note = "";

        public CommandLink()
        {
            // System rendering lets Windows draw the button, which the command-link style relies
            // on.
            FlatStyle = FlatStyle.System;
        }

        protected override Size DefaultSize => new Size(180, 60);

        protected override CreateParams CreateParams
        {
            get
            {
                var CP = base.CreateParams;
                // The OR keeps the base button styles and adds the command-link one.
                CP.Style |= BS_COMMANDLINK;
                return CP;
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                // Reading Handle creates the native window if it does not exist yet, so setting
                // Note forces handle creation.
                SendMessage(new HandleRef(this, Handle), BCM_SETNOTE, IntPtr.Zero, _note);
            }
        }
    }
}
