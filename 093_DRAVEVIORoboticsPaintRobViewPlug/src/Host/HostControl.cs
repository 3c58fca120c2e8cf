namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a HostSurface's designer view inside a screen's tab page.
    /// </summary>
    public class HostControl : UserControl
    {
        private HostSurface _hostSurface;

        internal HostControl(HostSurface hostSurface)
        {
            _hostSurface = hostSurface;
            Control view = hostSurface.View as Control;
            if (view != null)
            {
                view.Dock = DockStyle.Fill;
                Controls.Add(view);
            }
        }

        internal HostSurface HostSurface
        {
            get { return _hostSurface; }
        }

        internal IDesignerHost DesignerHost
        {
            get { return (IDesignerHost)_hostSurface.GetService(typeof(IDesignerHost)); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _hostSurface != null)
            {
                _hostSurface.Dispose();
                _hostSurface = null;
            }
            base.Dispose(disposing);
        }
    }
}
