/*
 * Shows whether a machine's controller and IPS are connected. Databind stores the machine and
 * process status and subscribes to ConnectionModeChanged. The first bind and each later
 * notification run UpdateGUI, which moves itself onto the UI thread and calls SetConnectionStatus.
 * SetConnectionStatus picks a connected or broken-chain image and builds a translated text for the
 * label. The background is painted with a cached diagonal orange gradient instead of the default
 * fill.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    public partial class ConnectionStatus : UserControl
    {
        public ConnectionStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null processStatus still stores the machine, but nothing is subscribed and UpdateGUI
        /// does not run. The label and image then keep their designer state until a later bind.
        /// </summary>
        public void Databind( IMachine machine, IProcessStatus processStatus )
        {
            _processStatus = processStatus;
            _machine = machine;
            if ( _processStatus != null )
            {
                _processStatus.ConnectionModeChanged += new EventHandler<ProcessStatusEventArgs>( m_processStatus_ConnectionModeChanged );
                UpdateGUI();
            }
        }

        private void m_processStatus_ConnectionModeChanged( object sender, ProcessStatusEventArgs e )
        {
            UpdateGUI();
        }

        private void UpdateGUI()
        {
            if ( this.InvokeRequired )
            {
                // ConnectionModeChanged may be raised off the UI thread. BeginInvoke queues this
                // same method on the control's thread and returns without waiting, so the queued
                // call skips this branch.
                this.BeginInvoke( (MethodInvoker)UpdateGUI );
                return;
            }

            SetConnectionStatus();
        }

        private bool IsControllerConnected()
        {
            // The short-circuit order makes a missing machine or controller count as disconnected
            // instead of throwing.
            return _machine != null && _machine.Controller != null && _machine.Controller.Connected;
        }

        private bool IsIpsConnected()
        {
            return _machine != null && _machine.IPS != null && _machine.IPS.Connected;
        }

        private void SetConnectionStatus()
        {
            // The connected image needs both links up; either one down or missing gives the
            // broken-chain image.
            picConnection.Image = IsControllerConnected() && IsIpsConnected() ? Properties.Resources.Connected : Properties.Resources.ChainBroken48;
            String msg = "";
            // Each piece is translated separately and then joined. For example, a connected
            // controller C1 and an IPS I1 that exists but is offline give "Connected to
            // Controller: C1, IPS: I1 is disconnected".
            if ( _machine != null )
            {
                if ( IsControllerConnected() )
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( "Connected to Controller: " ) + _machine.Controller.Name;
                }
                else if ( _machine.Controller != null )
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( "Controller: " ) + _machine.Controller.Name + DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( " is disconnected" );
                }
                else
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( "Controller is missing" );
                }

                if ( IsIpsConnected() )
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( ", Connected to IPS: " ) + _machine.IPS.Name;
                }
                else if ( _machine.IPS != null )
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( ", IPS: " ) + _machine.IPS.Name + DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( " is disconnected" );
                }
                else
                {
                    msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( ", IPS is missing" );
                }
            }
            else
            {
                msg += DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation.GetString( "No Machine Configured" );
            }

            lblConnectionText.Text = msg;
        }

        public LinearGradientBrush GradientBrush
        {
            get
            {
                // The brush is built once from the client rectangle on first use and is reused on
                // every later paint.
                if ( brush == null )
                {
                    brush = new LinearGradientBrush( ClientRectangle, Color.FromArgb( 255, 253, 129, 79 ), Color.FromArgb( 255, 233, 39, 00), LinearGradientMode.ForwardDiagonal );
                }
                return brush;
            }
        }

        /// <summary>
        /// This replaces the default background fill without calling the base method, so the
        /// gradient is the only background drawn.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
            e.Graphics.FillRectangle( GradientBrush, this.ClientRectangle );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
        }

        private IProcessStatus _processStatus;
        private IMachine _machine;
        private LinearGradientBrush brush;
    }
}
