/*
 * Hosts the LCM plugin: a WinForms toolbar sits above an ElementHost that embeds the WPF overview,
 * and one ControllerVm drives both. Toolbar handlers either toggle controller flags or open modal
 * WPF dialogs and pass a confirmed result back to the controller. Activation loads data on a
 * background task, and F5 asks for a refresh. Translation relabels the toolbar and the overview
 * inside BeginInvokeCheckDisposed.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm
{
    /// <summary>
    /// Main Gui plugin.
    /// </summary>
    [UASFunction("DeleteData", "Allow user to delete data from database")]
    [PluginIcon("Life Cycle Management", "Life Cycle Management", "text_list_bullets64.png")]
    [PluginInfo("Life Cycle Management", "Diagnostics", "text_list_bullets64.png", "text_list_bullets64.png", PluginAPI.Attributes.Vendors.None)]
    public class LcmGuiPluginForm : PluginBase
    {
        private System.ComponentModel.IContainer components;
        private LcmOverviewControl _overviewControl = null;
        /// <summary>
        /// This single controller is shared by the overview's DataContext and every toolbar
        /// handler. The field initializer creates it before the constructor body runs.
        /// </summary>
        private ControllerVm _controller = new ControllerVm();

        public LcmGuiPluginForm()
        {
            // This must run first, because it creates elementHost1, which is null until then.
            InitializeComponent();

            _overviewControl = new LcmOverviewControl();
            // The controller is bound before the control is hosted, so its bindings resolve
            // against the controller from the start.
            _overviewControl.DataContext = _controller;

            elementHost1.Child = _overviewControl;
        }

        protected override void OnPluginInit()
        {
            base.Plugin.Menu = this.toolStrip1;

            LcmController.Current.StartLogger();

            // Access rights are applied right after init, so the delete button starts in the state
            // the current user's level allows.
            UpdatePluginUAS();
        }

        protected override void UpdatePluginUAS()
        {
            // Delete is disabled for every access level other than FullAccess on the DeleteData
            // function that the class attribute declares.
            this.btnDeleteData.Enabled = API.UAS.GetAccessLevel(Plugin, "DeleteData") == AccessLevel.FullAccess;
        }

        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);

            this.BeginInvokeCheckDisposed(() =>
            {
                // The key ends in "ToolTipTex", so translation entries must use that exact
                // spelling to replace the default.
                btnResetItem.Text = Translation.GetString("toolStrip1.btnResetItem.ToolTipTex", "Reset Item");

                _overviewControl.OnTranslation(language);
            });
        }

        protected override bool OnProcessCommandKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Only F5 is claimed. It requests a refresh and returns true, and every other key
            // returns false so it is not marked handled.
            if (keyData == System.Windows.Forms.Keys.F5)
            {
                if (_controller != null)
                    _controller.ExecuteRefreshCommand(null);
            }
            else
            {
                return false;
            }

            return true;
        }

        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            try
            {
                base.OnPluginActivate(sender, activationdata);

                // GetData runs on a thread-pool task, so activation returns at once. The catch
                // below sees only exceptions thrown synchronously, not those raised inside the
                // task.
                Task.Run(() =>
                {
                    if (_controller != null)
                        _controller.GetData();
                });
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogWarningMessage("LcmGuiPluginForm", "OnPluginActivate error: " + ex.Message);
            }
        }

        private void btnGroup_Click(object sender, EventArgs e)
        {
            // Grouping is toggled first and the check mark then mirrors the new value. Invalidate
            // makes the button redraw with it.
            _controller.GroupByMachine = !_controller.GroupByMachine;

            if (_controller.GroupByMachine)
                btnGroup.CheckState = System.Windows.Forms.CheckState.Checked;
            else
                btnGroup.CheckState = System.Windows.Forms.CheckState.Unchecked;

            btnGroup.Invalidate();
        }

        private void btnResetItem_Click(object sender, EventArgs e)
        {
            // Without a selected row the button does nothing.
            if (_controller.SelectedItem != null)
            {
                var resetItemWindow = new DetailLcmItemWindow();
                resetItemWindow.Databind(_controller.SelectedItem);
                resetItemWindow.Translate();
                // The detail window is bound to the selected item, translated and switched to
                // reset mode before it is shown.
                resetItemWindow.ResetMode();

                var result = resetItemWindow.ShowDialog();

                // The item is reset only when the dialog returns true. A closed or cancelled
                // dialog leaves it untouched.
                if (result.HasValue && result.Value)
                {
                    _controller.ResetLcmItem(_controller.SelectedItem);
                }
            }
        }

        private void btnHideOffline_Click(object sender, EventArgs e)
        {
            _controller.HideOffline = !_controller.HideOffline;

            // Unlike btnGroup, this sets Checked and swaps the funnel icon. The designer shows the
            // button checked with the tick icon before any click, whatever HideOffline starts as.
            btnHideOffline.Checked = _controller.HideOffline;

            if (btnHideOffline.Checked)
                btnHideOffline.Image = Properties.Resources.funneltick;
            else
                btnHideOffline.Image = Properties.Resources.funnel;
        }

        private void btnDeleteData_Click(object sender, EventArgs e)
        {
            // Only machine names go to the dialog. Its single SelectedMachine name is passed to
            // DeleteMachine after OK.
            var machines = _controller.Robots.Select(x => x.Name).ToList();

            var window = new DeleteLcmDataWindow();
            window.Databind(machines);
            window.Translate();

            var result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                _controller.DeleteMachine(window.SelectedMachine);
            }
        }

        private void btnFilterSetup_Click(object sender, EventArgs e)
        {
            // Each Robot is copied into a MachineVm, so edits in the dialog touch only these
            // copies until OK sends the list to UpdateMachinesVisible. With no robots the dialog
            // gets no data and Machines is null.
            var machines = _controller.Robots.Select(x => new MachineVm(x)).ToList();

            var window = new FilterSetupWindow();
            window.Databind(machines);
            window.Translate();

            var result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                _controller.UpdateMachinesVisible(window.Machines);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on a managed dispose and only when it exists. Base
            // disposal follows in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblFilter = new System.Windows.Forms.ToolStripLabel();
            this.btnResetItem = new System.Windows.Forms.ToolStripButton();
            this.btnGroup = new System.Windows.Forms.ToolStripButton();
            this.btnHideOffline = new System.Windows.Forms.ToolStripButton();
            this.btnDeleteData = new System.Windows.Forms.ToolStripButton();
            this.btnFilterSetup = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 25);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(800, 425);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnResetItem,
            this.toolStripSeparator1,
            this.lblFilter,
            this.btnGroup,
            this.btnHideOffline,
            this.btnDeleteData,
            this.btnFilterSetup});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(800, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // lblFilter
            // 
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(36, 22);
            this.lblFilter.Text = "Filter:";
            // 
            // btnResetItem
            // 
            this.btnResetItem.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources.table_row_edit;
            this.btnResetItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnResetItem.Name = "btnResetItem";
            this.btnResetItem.Size = new System.Drawing.Size(82, 22);
            this.btnResetItem.Text = "Reset Item";
            this.btnResetItem.Click += new System.EventHandler(this.btnResetItem_Click);
            // 
            // btnGroup
            // 
            this.btnGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnGroup.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources.tables;
            this.btnGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGroup.Name = "btnGroup";
            this.btnGroup.Size = new System.Drawing.Size(23, 22);
            this.btnGroup.Text = "Group by Robot";
            this.btnGroup.Click += new System.EventHandler(this.btnGroup_Click);
            // 
            // btnHideOffline
            // 
            this.btnHideOffline.Checked = true;
            this.btnHideOffline.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnHideOffline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnHideOffline.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources.funneltick;
            this.btnHideOffline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHideOffline.Name = "btnHideOffline";
            this.btnHideOffline.Size = new System.Drawing.Size(23, 22);
            this.btnHideOffline.Text = "Hide offline";
            this.btnHideOffline.Click += new System.EventHandler(this.btnHideOffline_Click);
            // 
            // btnDeleteData
            // 
            this.btnDeleteData.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnDeleteData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDeleteData.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources.table_row_delete;
            this.btnDeleteData.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeleteData.Name = "btnDeleteData";
            this.btnDeleteData.Size = new System.Drawing.Size(23, 22);
            this.btnDeleteData.Text = "Delete data";
            this.btnDeleteData.Click += new System.EventHandler(this.btnDeleteData_Click);
            // 
            // btnFilterSetup
            // 
            this.btnFilterSetup.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnFilterSetup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFilterSetup.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources.funnel_edit;
            this.btnFilterSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFilterSetup.Name = "btnFilterSetup";
            this.btnFilterSetup.Size = new System.Drawing.Size(23, 22);
            this.btnFilterSetup.Text = "Filter setup";
            this.btnFilterSetup.Click += new System.EventHandler(this.btnFilterSetup_Click);
            // 
            // LcmGuiPluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "LcmGuiPluginForm";
            this.Text = "LcmGuiPluginForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Controls created by the designer; elementHost1 is the one that carries the WPF overview.
        /// </summary>
        private ElementHost elementHost1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnResetItem;
        private System.Windows.Forms.ToolStripButton btnGroup;
        private System.Windows.Forms.ToolStripButton btnHideOffline;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel lblFilter;
        private System.Windows.Forms.ToolStripButton btnDeleteData;
        private System.Windows.Forms.ToolStripButton btnFilterSetup;
    }
}
