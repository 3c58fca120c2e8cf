using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    /// <summary>
    /// A control that recovers or resets errors of the paint process
    /// on the machine selected in RobView.
    /// </summary>
    public partial class CommandPanelExtention : ControlBase
    {
        /// <summary>
        /// The machine selector that keeps track of the selected machine
        /// shared among other components in RobView.
        /// <seealso cref="IMachineSelector"/>
        /// </summary>
        private IMachineSelector m_machineSelector;

        /// <summary>
        /// Creates a new instance of this control and initializes all
        /// UI components contained.
        /// </summary>
        public CommandPanelExtention()
        {
            // This sets all visual parameters to those set by the designer
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the <see cref="IMachineSelector"/>
        /// </summary>
        [DesignerVisible(true)]
        public IMachineSelector ControllerSelector
        {
            get { return m_machineSelector; }
            set
            {
                // Unregister from the prvevious control selector, to prevent unneccesary events      
                if (m_machineSelector != null)
                {
                    // Detach from the old selector first, so a replaced selector no longer calls
                    // into this control.
                    m_machineSelector.SelectedChangedEvent -= m_machineSelector_SelectedMachineChangedEvent;
                }

                // A null value only detaches; the field keeps the previous selector, and the click
                // handlers still read it.
                if (value != null)
                {
                    m_machineSelector = value;
                    m_machineSelector.SelectedChangedEvent += m_machineSelector_SelectedMachineChangedEvent;
                }
            }
        }

        /// <summary>
        /// This method is called when the machine selection is changed in RobView.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event parameter data.</param>
        private void m_machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
        }

        /// <summary>
        /// Private delegate used to perform initialization of UI components.
        /// </summary>
        private delegate void InitDelegate();

        /// <summary>
        /// Called when the control should initialize itself.
        /// This method is called from different thread than the UI thread.
        /// </summary>
        protected override void OnInitControl()
        {
            // This method is called from a different thread than the UI thread
            // and therefore must be marshalled to the UI thread to be able
            // to safely change and use visual components.
            if (InvokeRequired)
            {
                // Marshal call to the correct thread
                BeginInvoke(new InitDelegate(this.OnInitControl));
                // BeginInvoke does not wait, so return here and let the queued call fill the list
                // on the UI thread.
                return;
            }
            // These three modes are the only items added, so SelectedItem can always be cast to
            // StartupMode.
            cmbRecoverMode.Items.Add(StartupMode.StartAfterAnalog);
            cmbRecoverMode.Items.Add(StartupMode.ContinueAfterAnalog);
            cmbRecoverMode.Items.Add(StartupMode.StartBeforeAnalog);
        }

        /// <summary>
        /// Resets the error state of the paint process on the selected machine.
        /// </summary>
        /// <param name="sender">The instance containing the event data.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnResetError_Click(object sender, EventArgs e)
        {
            // With no machine selected, the button does nothing.
            if (m_machineSelector.Selected != null)
            {
                IPaint paintData = m_machineSelector.Selected.GetProcess<IPaint>();
                if (paintData != null)
                {
                    // A failed command is logged and swallowed, so it never escapes the click
                    // handler.
                    try
                    {
                        paintData.PaintCommands.ResetError();
                    }
                    catch (Exception ex)
                    {
                        Internal.LogException(ex);
                    }
                }
            }
        }

        private void btnRecover_Click(object sender, EventArgs e)
        {
            // With no mode picked, nothing is sent to the machine.
            if (cmbRecoverMode.SelectedItem == null)
            {
                return;
            }
            // Only the three listed modes reach Start; any other value falls to default and is
            // ignored.
            switch ((StartupMode)cmbRecoverMode.SelectedItem)
            {
                case StartupMode.StartAfterAnalog:
                case StartupMode.ContinueAfterAnalog:
                case StartupMode.StartBeforeAnalog:
                    // With no machine selected, or no paint process on it, nothing is sent.
                    if (m_machineSelector.Selected != null)
                    {
                        IPaint paintData = m_machineSelector.Selected.GetProcess<IPaint>();
                        if (paintData != null)
                        {
                            try
                            {
                                paintData.PaintCommands.Start((StartupMode)cmbRecoverMode.SelectedItem);
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed, so a failed start never escapes the click
                                // handler.
                                Internal.LogException(ex);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
