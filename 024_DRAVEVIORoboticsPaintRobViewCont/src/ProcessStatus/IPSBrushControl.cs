/*
 * Shows the IPS brush table and brush number from a process status, and marks the applicator image
 * with error or disabled overlays. Databind moves the StateChanged subscription to the new status
 * and refreshes at once. Each StateChanged then runs UpdateGUI, which hops to the UI thread, fills
 * the two labels and rebuilds the overlay. Double-clicking the image opens the IPS Monitor plugin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    public partial class IPSBrushControl : UserControl
    {
        public IPSBrushControl()
        {
            InitializeComponent();
        }

        public void Databind( IProcessStatus processStatus )
        {
            // Unsubscribing before the field is replaced detaches the handler from the previous
            // status, so a rebind never leaves two statuses driving this control.
            RemoveEvent();
            m_processStatus = processStatus;
            if ( m_processStatus != null )
            {
                m_processStatus.StateChanged += new EventHandler<ProcessStatusEventArgs>( m_processStatus_StateChanged );
                UpdateGUI();
            }
        }

        private void m_processStatus_StateChanged( object sender, ProcessStatusEventArgs e )
        {
            UpdateGUI();
        }

        private void UpdateGUI()
        {
            if ( this.InvokeRequired )
            {
                this.BeginInvoke( new UpdateGUIDelegate( UpdateGUI ) );
                return;
            }

            // A queued update may run after Databind( null ) has cleared the status.
            if ( m_processStatus == null )
            {
                return;
            }
            lblBrushNumber.Text = m_processStatus.BrushNumber.ToString();
            lblBrushTable.Text = m_processStatus.BrushTable.ToString();
            SetImageOverlay();            
        }

        private delegate void UpdateGUIDelegate();

        private void SetImageOverlay()
        {
            if ( this.InvokeRequired )
            {
                // UpdateGUI already runs on the UI thread before it calls this method, so this
                // branch matters only for a direct call from another thread.
                picIPS.BeginInvoke( new UpdateGUIDelegate( SetImageOverlay ) );
                return;
            }

            // A new 48x48 bitmap starts fully transparent, so only the overlays drawn below show
            // on top of the applicator image.
            Image overlay = new Bitmap( 48, 48 );
            using ( Graphics gfx = Graphics.FromImage( overlay ) )
            {
                if ( m_processStatus.ApplicatorError )
                {
                    toolTip.SetToolTip( picIPS, Translation.GetString( "Applicator in Error State" ) );
                    gfx.DrawImageUnscaledAndClipped( Properties.Resources.OverlayError48, picIPS.ClientRectangle );
                }
            
                // Both branches set the tooltip, so the tooltip left at the end reflects
                // ApplicatorState. The error mark stays visible only in the overlay image.
                switch ( m_processStatus.ApplicatorState )
                {
                    case RapidState.Disabled:
                        toolTip.SetToolTip( picIPS, Translation.GetString( "Applicator is Disabled" ) );
                        gfx.DrawImageUnscaledAndClipped( Properties.Resources.OverlayDisabled48, picIPS.ClientRectangle );
                        break;
                    default:
                        toolTip.SetToolTip( picIPS, Translation.GetString( "Applicator is Enable" ) );
                        break;
                }
                picIPS.OverlayImage = overlay;
                // Invalidate(true) repaints this control and its children so the new overlay
                // appears.
                Invalidate( true );
            }
        }

        private void RemoveEvent()
        {
            if ( m_processStatus != null )
            {
                m_processStatus.StateChanged -= new EventHandler<ProcessStatusEventArgs>( m_processStatus_StateChanged );
            }
        }

        private IProcessStatus m_processStatus;

        private void picIPS_DoubleClick( object sender, EventArgs e )
        {
            PluginAPI.RobView.API.Plugins.ActivatePlugin( "IPS Monitor", null );
        }
    }
}
