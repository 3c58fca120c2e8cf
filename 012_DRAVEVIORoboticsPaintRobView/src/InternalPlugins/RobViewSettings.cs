using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// Shows RobView's own settings (Properties.Settings) for editing; Save writes them, Reload
    /// throws unsaved changes away. Most settings take effect at the next start.
    /// </summary>
    [PluginInfo("RobView Settings", "System Tools", "Resources.Bitmap.control_panel32.png", "Resources.Bitmap.control_panel32.png", DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes.Vendors.DRAVEVIO, CreationData.BuiltIn)]
    public class RobViewSettings : PluginBase
    {
        private PropertyGrid propertyGrid;
        private Button btnSave;
        private Button btnReload;

        public RobViewSettings()
        {
            InitializeComponent();
        }

        protected override void OnPluginInit()
        {
            base.OnPluginInit();
            propertyGrid.SelectedObject = Properties.Settings.Default;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Save();
            Logger.Operator.LogInformationMessage("RobView Settings", "The settings were saved. Most of them take effect when RobView is started again.");
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Reload();
            propertyGrid.Refresh();
        }

        private void InitializeComponent()
        {
            this.propertyGrid = new PropertyGrid();
            this.btnSave = new Button();
            this.btnReload = new Button();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyGrid.Location = new Point(8, 8);
            this.propertyGrid.Size = new Size(584, 420);
            this.propertyGrid.TabIndex = 0;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.Location = new Point(436, 436);
            this.btnSave.Size = new Size(75, 26);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnReload
            // 
            this.btnReload.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnReload.Location = new Point(517, 436);
            this.btnReload.Size = new Size(75, 26);
            this.btnReload.TabIndex = 2;
            this.btnReload.Text = "Reload";
            this.btnReload.Click += new EventHandler(this.btnReload_Click);
            // 
            // RobViewSettings
            // 
            this.ClientSize = new Size(600, 470);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnReload);
            this.Name = "RobViewSettings";
            this.Text = "RobView Settings";
            this.ResumeLayout(false);
        }
    }
}
