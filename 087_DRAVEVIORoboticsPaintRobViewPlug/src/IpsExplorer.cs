/*
 * Hosts one IPS explorer control that fills the plugin window, and keeps that control tied to the
 * machine chosen in the host's machine selector. On init, the plugin opens the selector,
 * subscribes to its change event and then applies the current selection once, so the control
 * starts in sync. The control's toolbar becomes the plugin menu. Activation marks the control
 * active. Deactivation and disposal both hide its signals-and-parameters view, and disposal also
 * unsubscribes from the selector.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;




namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer {
    /// <summary>
    /// Implementation of the interface for the plugin. Configures component icons and such. 
    /// Takes care of initialization and closing of the plugin at appropriate times.
    /// </summary>
    [PluginIcon("IPS Explorer", "IPS Explorer", "branch_element32.png")]
    [PluginInfo("IPS Explorer", "IPS", "branch_element24.png", null, Vendors.DRAVEVIO, CreationData.Default)]
    public class IpsExplorer : PluginBase {
        public IpsExplorer() {
            InitializeComponent();
        }

        protected override void OnPluginInit() {
            m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            m_MachineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);
            // Calling the handler directly applies the selection that already existed before
            // subscribing; the event alone would only report later changes.
            m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected));

            Plugin.Menu = m_IpsExplorerControl1.toolStrip1;
        }

        void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e) {
            try {
                // The event can still fire after the control is gone, so returning here avoids
                // touching a disposed control.
                if(m_IpsExplorerControl1.IsDisposed)
                    return;

                if(e.Machine != null) {
                    m_Machine = e.Machine;
                    m_IpsExplorerControl1.MachineName = m_Machine.Name;
                }
                else {
                    m_Machine = null;
                    m_IpsExplorerControl1.MachineName = "";
                }
                // The enable step is queued with BeginInvoke to run on the thread that owns the
                // control's handle. The control stays disabled while no machine is selected,
                // matching its disabled designer default.
                m_IpsExplorerControl1.BeginInvoke(new MethodInvoker(()=>{
                    m_IpsExplorerControl1.Enabled = m_Machine != null;
                }));

            }
            catch(Exception ee) {
                // The exception is logged and not rethrown, so a failure here does not escape to
                // whoever raised the event.
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ee);
            }
        }

        protected override void OnPluginActivate(object sender, ActivationData activationdata) {
            m_IpsExplorerControl1.Active = true;
        }

        protected override void OnPluginDeactivate() {
            m_IpsExplorerControl1._signalsAndParams.HideEx();
            m_IpsExplorerControl1.Active = false;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            if(m_MachineSelector != null) {
                // A new delegate still removes the earlier one, because delegate equality compares
                // target and method. The null check covers disposal before OnPluginInit has run.
                m_MachineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);
            }
            m_IpsExplorerControl1._signalsAndParams.HideEx();
            base.Dispose(disposing);
        }

        #region Initiation
        private System.ComponentModel.IContainer components = null;
        private IMachine m_Machine = null;
        private IMachineSelector m_MachineSelector = null;
        private IpsExplorerControlDot m_IpsExplorerControl1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            
            this.m_IpsExplorerControl1 = new IpsExplorerControlDot();
            this.SuspendLayout();
            // 
            // m_IpsExplorerControl1
            // 
            this.m_IpsExplorerControl1.BackColor = System.Drawing.Color.White;
            this.m_IpsExplorerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_IpsExplorerControl1.Enabled = false;
            this.m_IpsExplorerControl1.GraphGenToolAlgo = IpsToDot.GraphGenTool.dot;
            this.m_IpsExplorerControl1.GraphicType = IpsToDot.GraphPicType.gif;
            this.m_IpsExplorerControl1.Location = new System.Drawing.Point(0, 0);
            this.m_IpsExplorerControl1.MachineName = "";
            this.m_IpsExplorerControl1.Margin = new System.Windows.Forms.Padding(0);
            this.m_IpsExplorerControl1.Name = "m_IpsExplorerControl1";
            this.m_IpsExplorerControl1.Size = new System.Drawing.Size(741, 589);
            this.m_IpsExplorerControl1.TabIndex = 0;
            // 
            // IpsExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(741, 589);
            this.Controls.Add(this.m_IpsExplorerControl1);
            this.Name = "IpsExplorer";
            this.Text = "Form1";
            this.ResumeLayout(false);

        }

 
        #endregion
    }
}
