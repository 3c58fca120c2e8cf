/*
 * Shows an overlay telling the user that the plugin cannot work because the selected machine
 * lacks, or is not connected to, a required controller or IPS. The constructor hooks the
 * plant-structure machine selector, and each selection change moves the event subscriptions to the
 * new machine. Every machine, controller or IPS event ends in SetStatus, which recomputes four
 * flags from the required settings. SetupScreen then marshals to the UI thread to pick the button
 * mode, build the message and show or hide the control. The two buttons open other plugins by
 * name, depending on those flags.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses
{
    public partial class ConnectionStatusControl : UserControl, ICustomTranslation
    {
        /// <summary>
        /// Machine whose events are currently subscribed; RemoveEvents must run on it before it is
        /// replaced.
        /// </summary>
        IMachine m_machine;
        bool m_controllerRequired;
        bool m_ipsRequired;
        PlantStructure.Selectors.IMachineSelector m_machineSelector;
        private string m_ipsText;
        private string m_controllerText;
        /// <summary>
        /// Plugin whose Name starts the message; when null a generic phrase is used instead.
        /// </summary>
        private IPlugin m_Plugin;

        public ConnectionStatusControl(IPlugin plugin)
        {
            m_Plugin = plugin;
            InitializeComponent();
            // Hidden until SetupScreen finds a problem to report.
            this.Visible = false;

            if (RobView.API != null && RobView.API.PlantStructure != null)
            {
                m_machineSelector = RobView.API.PlantStructure.Selector.ShowMachineSelector(this);
                m_machineSelector.SelectedChangedEvent += new EventHandler<PlantStructure.Selectors.MachineSelectorEventArgs>(m_machineSelector_SelectedMachineChangedEvent);
                // Calling the handler once with the current selection subscribes to the starting
                // machine and computes the first status without waiting for a change event.
                m_machineSelector_SelectedMachineChangedEvent(this, new PlantStructure.Selectors.MachineSelectorEventArgs(m_machineSelector.Selected));

            }
        }

        /// <summary>
        /// Set whether the control should check for a connected controller
        /// </summary>
        public bool ControllerRequired
        {
            get
            {
                return m_controllerRequired;
            }
            set
            {
                // Setting either requirement recomputes the status at once, so toggling it shows
                // or hides the overlay immediately.
                m_controllerRequired = value;
                SetStatus();
            }
        }

        /// <summary>
        /// Set whether the control should check for a connected ips
        /// </summary>
        public bool IpsRequired
        {
            get
            {
                return m_ipsRequired;
            }
            set
            {
                m_ipsRequired = value;
                SetStatus();
            }
        }

        /// <summary>
        /// Remove evnets and start disposing
        /// </summary>
        /// <param name="disposing">is the control disponsing now?</param>
        protected override void Dispose(bool disposing)
        {


            // Unsubscribing from the machine, its controller and IPS, and the selector removes
            // their references to this control's handlers, which would otherwise keep it reachable
            // and receiving events after disposal.
            if (m_machine != null )
            {
                RemoveEvents();
            }

            if (m_machineSelector != null)
            {
                m_machineSelector.SelectedChangedEvent -= new EventHandler<PlantStructure.Selectors.MachineSelectorEventArgs>(m_machineSelector_SelectedMachineChangedEvent);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The machine selector has changed the machine selected. Add and/or remove the allocation of events if the old machine is valid.
        /// And set the new machine as apropiate
        /// 
        /// When finished call SetStatus()
        /// </summary>
        /// <param name="sender">the machine that has changed the machine</param>
        /// <param name="e">the selected machine</param>
        void m_machineSelector_SelectedMachineChangedEvent(object sender, PlantStructure.Selectors.MachineSelectorEventArgs e)
        {
            // Handlers are detached from the previous machine first so a machine that is switched
            // away no longer calls SetStatus.
            if (m_machine != null)
            {
                RemoveEvents();
            }

            if (e.Machine != null)
            {
                m_machine = e.Machine;
                e.Machine.IPSCreated += new ContentChange<IMachine, IPS.IIPS>(m_machine_IPSCreated);
                e.Machine.IPSRemoved += new ContentChange<IMachine, IPS.IIPS>(m_machine_IPSRemoved);
                e.Machine.ControllerCreated += new ContentChange<IMachine, Controllers.IController>(m_machine_ControllerCreated);
                e.Machine.ControllerRemoved += new ContentChange<IMachine, Controllers.IController>(m_machine_ControllerRemoved);

                // Controller and IPS may be absent here; if one appears later, the Created
                // handlers subscribe to it.
                if (m_machine.Controller != null)
                {
                    e.Machine.Controller.ConnectionChanged += new Controllers.ConnectionChangedEventHandler(content_ConnectionChanged);
                }
                if (m_machine.IPS != null)
                {
                    e.Machine.IPS.ConnectionChanged += new IPS.ConnectionChangedEventHandler(content_ConnectionChanged);
                }
            }
            else
            {
                m_machine = null;
            }
            SetStatus();
        }

        /// <summary>
        /// Remove events
        /// </summary>
        private void RemoveEvents()
        {
            m_machine.IPSCreated -= new ContentChange<IMachine, IPS.IIPS>(m_machine_IPSCreated);
            m_machine.IPSRemoved -= new ContentChange<IMachine, IPS.IIPS>(m_machine_IPSRemoved);
            m_machine.ControllerCreated -= new ContentChange<IMachine, Controllers.IController>(m_machine_ControllerCreated);
            m_machine.ControllerRemoved -= new ContentChange<IMachine, Controllers.IController>(m_machine_ControllerRemoved);

            // These unsubscribes use the machine's current controller and IPS; ones removed
            // earlier were already detached in the Removed handlers.
            if (m_machine.Controller != null)
            {
                m_machine.Controller.ConnectionChanged -= new Controllers.ConnectionChangedEventHandler(content_ConnectionChanged);
            }
            if (m_machine.IPS != null)
            {
                m_machine.IPS.ConnectionChanged -= new IPS.ConnectionChangedEventHandler(content_ConnectionChanged);
            }
        }

        /// <summary>
        /// checks the ips and controller flags. ie we are missing/not connected to a machine or we are missing/not connected to the controller/ips
        /// 
        /// call setupscreen () in the end (on the frontend - this)
        /// </summary>
        private void SetStatus()
        {
            // Flags are reset first so each call reflects only the current state; with neither
            // requirement set, or no machine selected, all stay false and the control is hidden.
            Clear();
            if (m_controllerRequired || m_ipsRequired)
            {
                if (m_machine != null)
                {
                    // Missing and not-connected are exclusive per device: the else branch only
                    // runs when the device exists, so reading Connected never hits a null.
                    // Example: controller required, present but disconnected, sets only
                    // m_ctrlNotConnected.
                    if (m_controllerRequired && m_machine.Controller == null)
                    {
                        m_ctrlMissing = true;
                    }
                    else if (m_controllerRequired && m_machine.Controller.Connected == false)
                    {
                        m_ctrlNotConnected = true;
                    }
                    if (m_ipsRequired && m_machine.IPS == null)
                    {
                        m_ipsMissing = true;
                    }
                    else if (m_ipsRequired && m_machine.IPS.Connected == false)
                    {
                        m_ipsNotConnected = true;
                    }
                }
            }
            SetupScreen();
        }

        /// <summary>
        /// Sets up the screen, ie call showPlantstructure if missing ips or controller, otherwise show the connection status.
        /// 
        /// call setConecctionText, findControllerAndips test at end
        /// </summary>
        private void SetupScreen()
        {
            // BeginInvoke needs a window handle, so one is created if the control has not been
            // shown yet.
            if (!IsHandleCreated)
                CreateHandle();

            // Work is posted to the UI thread because the status can change from machine,
            // controller or IPS events; the flags are read when the delegate runs, not when it is
            // queued.
            BeginInvoke(new MethodInvoker(delegate()
            {
                // A missing device points the button at plant-structure setup; otherwise it leads
                // to the communication status view.
                if (m_ctrlMissing || m_ipsMissing)
                {
                    ShowPlantStructure();
                }
                else
                {
                    ShowConnectionStatus();
                }

                // Any of the four flags makes the control visible and brings it to the front of
                // its siblings; with none set it is hidden.
                if (m_ctrlMissing || m_ipsMissing || m_ctrlNotConnected || m_ipsNotConnected)
                {
                    picMachine.BackgroundImage = m_machine.Image;
                    FindControllerAndIPSText();
                    SetConnectionText();
                    Visible = true;
                    BringToFront();
                }
                else
                {
                    Visible = false;
                }
            })); 
        }

        /// <summary>
        /// setup the text del text.
        /// </summary>
        private void SetConnectionText()
        {
            // Builds the device list from the requirements: both give the translated "Conntroller"
            // followed by " and IPS"; only IPS gives null plus "IPS", which concatenates to just
            // "IPS"; only controller keeps "Conntroller".
            string controllerAndIps = m_controllerRequired ? Translation.GetString("Conntroller") : null;
            controllerAndIps = m_ipsRequired ?
                                    controllerAndIps != null ?
                                        controllerAndIps + Translation.GetString(" and IPS") 
                                        : controllerAndIps + Translation.GetString("IPS")
                                    : controllerAndIps;
            // Joins the plugin name, the requirement phrase, the device list and the detail
            // sentences from FindControllerAndIPSText, which must run first; null parts
            // concatenate as empty.
            lblConnectionText.Text = (m_Plugin == null ? Translation.GetString("This plugin ") : m_Plugin.Name)
                                        + Translation.GetString(" requiers a connection to ")
                                            + controllerAndIps + m_controllerText + m_ipsText;
        }

        private void ShowConnectionStatus()
        {           
            btnPlantOrOperation.Image = Properties.Resources.environment;
            lblPlantConection.Text = Translation.GetString("Check connection status of controller, IPS and server");
            btnPlantOrOperation.Text = Translation.GetString("Comm status");
        }

        private void ShowPlantStructure()
        {
            btnPlantOrOperation.Image = Properties.Resources.plantStructure;
            lblPlantConection.Text = Translation.GetString("Update the Machine with connection to Controller and IPS");
            btnPlantOrOperation.Text = Translation.GetString("PlantStructure Setup");
        }

        /// <summary>
        /// creates diffrent messages, depending, if the ips or controller is (not connected or ot set at all) 
        /// </summary>
        private void FindControllerAndIPSText()
        {
            // Both texts are reset so a device that has recovered contributes no sentence.
            m_controllerText = null;
            m_ipsText = null;
            if (m_ctrlMissing)
            {
                m_controllerText = Translation.GetString(" the selected machine do not have a controller attatch to it.");
            }
            else if (m_ctrlNotConnected)
            {
                m_controllerText = Translation.GetString(" the selected machine have a controller but RobView could not get a connection to it.");
            }

            if (m_ipsMissing)
            {
                m_ipsText = Translation.GetString(" the selected machine do not have a IPS attatch to it.");
            }
            else if (m_ipsNotConnected)
            {
                m_ipsText = Translation.GetString(" the selected machine have a IPS but RobView could not get a connection to it.");
            }
        }
       
        /// <summary>
        /// Clear the flags.
        /// </summary>
        private void Clear()
        {
            m_ipsMissing = false;
            m_ipsNotConnected = false;
            m_ctrlMissing = false;
            m_ctrlNotConnected = false;
        }

        /// <summary>
        /// If the controller or the ips is missing, open the plantstructure setup.
        /// Otherwise open commstatus
        /// </summary>
        /// <param name="sender">button Clicker</param>
        /// <param name="e">unknown</param>
        private void btnConnectionStatus_Click(object sender, EventArgs e)
        {
            // Uses the flags from the last SetStatus, matching the mode SetupScreen gave the
            // button.
            if (m_ctrlMissing || m_ipsMissing)
            {
                RobView.API.Plugins.ActivatePlugin("PlantStructure Setup");
                return;
            }
            RobView.API.Plugins.ActivatePlugin("Communication Status");
        }

        /// <summary>
        /// Opens the operator log
        /// </summary>
        /// <param name="sender">unknow</param>
        /// <param name="e">unknow</param>
        private void btnOperatorLog_Click(object sender, EventArgs e)
        {
            RobView.API.Plugins.ActivatePlugin("Operator Log");
        }

        /// <summary>
        /// The removed controller's ConnectionChanged handler is detached before recomputing so it
        /// no longer updates this control.
        /// </summary>
        void m_machine_ControllerRemoved(IMachine element, Controllers.IController content)
        {
            content.ConnectionChanged -= new Controllers.ConnectionChangedEventHandler(content_ConnectionChanged);
            SetStatus();
        }

        /// <summary>
        /// A newly created controller is subscribed so its later connection changes also refresh
        /// the status.
        /// </summary>
        void m_machine_ControllerCreated(IMachine element, Controllers.IController content)
        {
            content.ConnectionChanged += new Controllers.ConnectionChangedEventHandler(content_ConnectionChanged);
            SetStatus();
        }

        void m_machine_IPSRemoved(IMachine element, IPS.IIPS content)
        {
            content.ConnectionChanged -= new IPS.ConnectionChangedEventHandler(content_ConnectionChanged);
            SetStatus();
        }

        void m_machine_IPSCreated(IMachine element, IPS.IIPS content)
        {
            content.ConnectionChanged += new IPS.ConnectionChangedEventHandler(content_ConnectionChanged);
            SetStatus();
        }

        /// <summary>
        /// Both overloads ignore their arguments and recompute everything from m_machine.
        /// </summary>
        void content_ConnectionChanged(IPS.IIPS ips, bool connected)
        {
            SetStatus();
        }

        void content_ConnectionChanged(Controllers.IController controller, bool connected)
        {
            SetStatus();
        }

        /// <summary>
        /// Status flags written by SetStatus and read by SetupScreen, FindControllerAndIPSText and
        /// the connection button handler.
        /// </summary>
        bool m_ipsMissing, m_ipsNotConnected, m_ctrlMissing, m_ctrlNotConnected;


        public void OnTranslation(string language)
        {
            // Translates this control's texts through the Localization helper, using the assembly
            // of its runtime type.
            Localization.Translation.TranslateGUI(Assembly.GetAssembly(GetType()), this, null);
        }
    }
}
