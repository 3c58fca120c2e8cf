/*
 * Shows a robot's process state as a zoomed robot image with a status overlay and a tooltip.
 * Databind moves the StateChanged subscription to the given IProcessStatus and refreshes at once.
 * Each later state change also calls UpdateGUI. UpdateGUI switches to the control's thread when
 * needed, draws a new 48x48 overlay bitmap from the error flag and the robot state, and assigns it
 * to OverlayImage. The constructor creates the tooltip that UpdateGUI writes to, and Dispose
 * unbinds the status before disposing the tooltip.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus.Properties;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    /// <summary>
    /// RobotStatus element in the ProcessStatusView
    /// </summary>
    public class RobotStatusControl : ImageWithOverlay
    {
        /// <summary>
        /// The bound status, or null when nothing is bound; UpdateGUI reads it each time it runs.
        /// </summary>
        private IProcessStatus m_processStatus;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose; each handled robot state
        /// replaces its text.
        /// </summary>
        private ToolTip toolTip;

        #region Construct-Destruct

        /// <summary>
        /// Constructor
        /// </summary>
        public RobotStatusControl()
            : base()
        {
            // Has to run before any Databind call, since UpdateGUI writes to toolTip without
            // checking it for null.
            InitializeComponent();

            // Set some common properties
            this.SizeMode = PictureBoxSizeMode.Zoom;

            // Set initial image(s)
            Image = Resources.Robot_100;
            // This overlay stays until a status is bound and UpdateGUI draws the first real one.
            OverlayImage = Resources.OverlayUnknown48;
        }

        #endregion

        #region ProcessStatus

        ///<summary>
        /// Databind to the ProcessStatus
        /// </summary>
        public void Databind(IProcessStatus processStatus)
        {
            // Unsubscribing first means rebinding the same object leaves one handler, not two.
            if (m_processStatus != null)
            {
                m_processStatus.StateChanged -= m_processStatus_StateChanged;
            }
            m_processStatus = processStatus;
            if (m_processStatus != null)
            {
                m_processStatus.StateChanged += m_processStatus_StateChanged;
                // Refreshes now, so the control shows the current state without waiting for an
                // event; binding null leaves the last overlay and tooltip in place.
                UpdateGUI();
            }
        }

        /// <summary>
        /// The ProcessStatus have been changed
        /// </summary>
        private void m_processStatus_StateChanged(object sender, ProcessStatusEventArgs e)
        {
            // UpdateGUI handles the case where this event arrives off the control's thread.
            UpdateGUI();
        }

        /// <summary>
        /// Update the GUI
        /// </summary>
        private delegate void UpdateGUIDelegate();
        /// <summary>
        /// Rebuilds the 48x48 overlay from the current status; with no status bound it does
        /// nothing.
        /// </summary>
        private void UpdateGUI()
        {
            if (this.InvokeRequired)
            {
                UpdateGUIDelegate d = UpdateGUI;
                // BeginInvoke queues this same method on the control's thread and returns at once;
                // the queued call reads m_processStatus only when it runs.
                this.BeginInvoke(d);
            }
            else
            {
                // Checked after the thread switch, because a Databind(null) may have run before
                // the queued call.
                if (m_processStatus == null)
                {
                    return;
                }
                // Make a transparent image
                Image result = new Bitmap(48, 48);
                // Later draws paint over earlier ones, so the error overlay sits beneath any state
                // overlay.
                using (Graphics gr = System.Drawing.Graphics.FromImage(result))
                {
                    // Draw common overlays:
                    if (m_processStatus.RobotError)
                    {
                        // Draws at the image's own size from the top-left corner, clipped to the
                        // client area; anything outside the 48x48 bitmap is lost.
                        gr.DrawImageUnscaledAndClipped(
                            Resources.OverlayError48, ClientRectangle);
                    }

                    // Set the main image accoring to the robot state
                    switch (m_processStatus.RobotState)
                    {
                        // Unknown and Initializing draw the same overlay and differ only in
                        // tooltip; a state not listed here leaves the tooltip as it was and draws
                        // no state overlay.
                        case Status.Unknown:
                            toolTip.SetToolTip(this, Translation.GetString("Robot in unknown state"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayUnknown48, ClientRectangle);
                            break;
                        case Status.SystemFailure:
                            toolTip.SetToolTip(this, Translation.GetString("Robot in System Failure"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlaySysFail48, ClientRectangle);
                            break;
                        case Status.Disabled:
                            toolTip.SetToolTip(this, Translation.GetString("Robot is Disabled"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayDisabled48, ClientRectangle);
                            break;
                        case Status.Initializing:
                            toolTip.SetToolTip(this, Translation.GetString("Robot in Initializing"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayUnknown48, ClientRectangle);
                            break;
                        case Status.Stopped:
                            toolTip.SetToolTip(this, Translation.GetString("Robot is Stopped"));
                            // MotorsOn picks the coloured stopped overlay, and off picks the gray
                            // one.
                            if (m_processStatus.MotorsOn)
                            {
                                gr.DrawImageUnscaledAndClipped(
                                    Resources.OverlayStopped48, ClientRectangle);
                            }
                            else
                            {
                                gr.DrawImageUnscaledAndClipped(
                                    Resources.OverlayStoppedGray48, ClientRectangle);
                            }
                            break;
                        case Status.StoppedInJob:
                            toolTip.SetToolTip(this, Translation.GetString("Robot is paused in job"));
                            // The job overlay goes down first, so the stopped overlay is drawn on
                            // top of it.
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayJob48, ClientRectangle);
                            if (m_processStatus.MotorsOn)
                            {
                                gr.DrawImageUnscaledAndClipped(
                                    Resources.OverlayStopped48, ClientRectangle);
                            }
                            else
                            {
                                gr.DrawImageUnscaledAndClipped(
                                    Resources.OverlayStoppedGray48, ClientRectangle);
                            }
                            break;
                        case Status.ExecutingJob:
                            // The English text is the translation key, so changing it changes
                            // which translation is found.
                            toolTip.SetToolTip(this, Translation.GetString("Robot is Executeing"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayJob48, ClientRectangle);
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayPlay48, ClientRectangle);
                            break;
                        case Status.ExecutingIdle:
                            toolTip.SetToolTip(this, Translation.GetString("Robot is Ready"));
                            gr.DrawImageUnscaledAndClipped(
                                Resources.OverlayPlay48, ClientRectangle);
                            break;
                    }
                }
                
                // Replaces the overlay with the new bitmap on every refresh.
                OverlayImage = result;

                // Forces a repaint so the new overlay shows.
                this.Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unbinding removes the handler, so later state changes no longer call into this
                // control.
                Databind(null);
                toolTip.Dispose();
            }
            // Runs whether or not disposing is true.
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Called only from the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            toolTip = new ToolTip();
        }
    }
}
