/*
 * Hosts the plant structure editor as an administration plugin: a PlantStructureControl fills the
 * form and a toolbar adds or removes machines and chooses which plant structure folder the
 * application loads. The constructor builds the controls, ties machine selection to the delete
 * button's visibility and fills the structure list from the subfolders of the configured root.
 * OnPluginInit then hands the toolbar to the host, initialises the editor with the live plant
 * structure and applies the user's access rights, refreshing them on every login change. Choosing
 * another structure writes it to the configuration, saves it and offers an application restart,
 * because the new structure is only loaded at start.
 */
using System.IO ;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Properties;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// The function key declared here is the same key UpdateUASAccess queries, so renaming one
    /// without the other cuts the link between the access rule and the toolbar.
    /// </summary>
    [UASFunction("MachineModifications", "Allow user to do machine modifications.")]
    [PluginInfo("PlantStructure Setup", "Administration Tools", "Resources.Bitmap.component_blue24gear.png", "Resources.Bitmap.guard32.png", DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes.Vendors.None)]
    [PluginIcon("PlantStructure Setup", "PlantStructure Setup", "Resources.Bitmap.component_blue32gear.png")]
    public class PlantStructureSetup : PluginBase
    {
        /// <summary>
        /// A sentinel entry in the folder list that means the structure is chosen at startup
        /// instead of fixed in the configuration.
        /// </summary>
        private const string SELECT_AT_STARTUP = "--Select At Startup--";

        #region [   Components    ]
        private System.ComponentModel.IContainer components;
        private DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI.PlantStructureControl _plantStructureGUI;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnAddMachine;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox tscPlantStructure;
        private System.Windows.Forms.ToolStripLabel tslPlantStructure;
        private System.Windows.Forms.ToolStripButton tsbNewPlantStructure;
        private System.Windows.Forms.ToolStripButton tsbDeletePlantStructure;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        #endregion [   Components    ]

        #region [   Constructors    ]
        public PlantStructureSetup()
        {
            this.InitializeComponent();

            // Delete stays hidden until the editor reports a selected machine;
            // m_PlantStructureGUI_MachineSelected toggles it afterwards.
            this.btnDelete.Visible = false;
            this._plantStructureGUI.MachineSelected += new EventHandler<DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI.PlantStructureControlEventArgs>(m_PlantStructureGUI_MachineSelected);

            // SelectedIndexChanged is already wired by InitializeComponent, so setting the
            // selection here runs tscPlantStructure_SelectedIndexChanged; selecting the configured
            // current structure does nothing there because the names match.
            this.PopulatePlantStructureFolders();
        }
        #endregion [   Constructors    ]

        protected override void OnLoad(EventArgs e)
        {
            // When the plant structure has neither machines nor servers, the editor starts adding
            // a machine so an empty plant does not open blank.
            if (MainForm.theRobView.PlantStructure.GetAllElements<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine>().Count == 0 && MainForm.theRobView.PlantStructure.GetAllElements<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IServer>().Count == 0)
            {
                this._plantStructureGUI.AddMachine();
            }
        }

        /// <summary>
        /// Init must run before UpdateUASAccess, since the access update also calls into the editor
        /// control.
        /// </summary>
        protected override void OnPluginInit()
        {
            this.Plugin.Menu = this.toolStrip;
            this._plantStructureGUI.Init(MainForm.theRobView.PlantStructure);
            this.API.UAS.OnUserLoginChanged += new UserLoginChanged(UAS_OnUserLoginChanged);
            this.UpdateUASAccess();
        }

        private void PopulatePlantStructureFolders()
        {
            try
            {
                string PlantStructuresPath = MainForm.theRobView.Config.PlantStructuresRoot;
                string[] PlantStructureFolders = Directory.GetDirectories(PlantStructuresPath, "*.*", SearchOption.TopDirectoryOnly);

                // The chooser is only filled when there are at least two folders; with zero or one
                // there is nothing to pick.
                if (PlantStructureFolders.Length > 1)
                {
                    tscPlantStructure.Items.Clear();
                    string folderName;

                    //Add PlantStructures in folders
                    foreach (string fName in PlantStructureFolders)
                    {
                        // Keeps the text after the last backslash, so "Root\Line1" gives "Line1".
                        folderName = fName.Substring(fName.LastIndexOf('\\') + 1);
                        // A folder named like the sentinel is skipped so that entry appears only
                        // once, at the end of the list.
                        if (folderName != SELECT_AT_STARTUP)
                            tscPlantStructure.Items.Add(folderName);
                    }

                    //Add item to select the PlantStructure at startup
                    int chkIndex = tscPlantStructure.Items.Add(SELECT_AT_STARTUP);

                    //select item
                    if (MainForm.theRobView.Config.SelectPlantStructureAtStartup)
                    {
                        tscPlantStructure.SelectedIndex = chkIndex;
                    }
                    else
                        tscPlantStructure.SelectedItem = MainForm.theRobView.Config.CurrentPlantStructure;
                }
                else
                {
                    // Hides both the chooser and its label together, leaving no empty combo on the
                    // toolbar.
                    tscPlantStructure.Visible = tslPlantStructure.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // A missing or unreadable root folder lands here; it is logged and the chooser
                // keeps its designer state.
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        void UAS_OnUserLoginChanged()
        {
            this.UpdateUASAccess();
        }

        private void UpdateUASAccess()
        {
            // Only full access enables the toolbar; any lower level disables every button and the
            // chooser at once.
            this.toolStrip.Enabled = (this.API.UAS.GetAccessLevel(this.Plugin, "MachineModifications") == AccessLevel.FullAccess);
            this._plantStructureGUI.OnUASChanged(this.API.UAS.GetAccessLevel(this.Plugin, "MachineModifications") == AccessLevel.FullAccess);
        }

        public override void OnTranslation(string language)
        {
        }

        private void m_PlantStructureGUI_MachineSelected(object sender,
            DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI.PlantStructureControlEventArgs e)
        {
            // The event argument says whether a machine is currently selected, so deselection
            // hides Delete again.
            this.btnDelete.Visible = e.MachineSelected;
        }

        private void btnAddMachine_Click(object sender, EventArgs e)
        {
            this._plantStructureGUI.AddMachine();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            this._plantStructureGUI.RemoveMachine();
        }

        private void tscPlantStructure_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedName = tscPlantStructure.SelectedItem.ToString();
            bool loadAtStartup = (selectedName == SELECT_AT_STARTUP);

            // Reselecting the structure already in the configuration changes nothing and shows no
            // prompt.
            if (selectedName != MainForm.theRobView.Config.CurrentPlantStructure)
            {
                //If not selecting at startup, Set Current PlantStructure to selected Item
                if (!loadAtStartup)
                    MainForm.theRobView.Config.CurrentPlantStructure = selectedName;

                //Config whether to select at startup
                MainForm.theRobView.Config.SelectPlantStructureAtStartup = loadAtStartup;
                // Saved before asking, so the choice persists even if the user declines the
                // restart and it then applies at the next launch.
                Config.Save();

                //Restart Application to load new PlantStructure
                string TX_PLANT_CHANGE = Translation.GetString("SelectPlantStructure", "The PlantStructure has changed.\nYou'll need to restart RV5 for these changes to be applied\n\nDo yo want to restart now ?");
                string CAP_PLANT_CHANGE = Translation.GetString("ChangePlantStructure", "PlantStructure Change");

                // The prompt is skipped for the startup sentinel, whose effect is only on the next
                // launch; the short-circuit means no dialog is shown in that case.
                if (!loadAtStartup && MessageBox.Show(TX_PLANT_CHANGE, CAP_PLANT_CHANGE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    Application.Restart();
            }
        }

        private void tsbNewPlantStructure_Click(object sender, EventArgs e)
        {

        }

        private void tsbDeletePlantStructure_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);

            this.API.UAS.OnUserLoginChanged -= new UserLoginChanged(UAS_OnUserLoginChanged);
        }

        /// <summary>
        /// Designer layout: the chooser, its label, the new and delete structure buttons and the
        /// second separator sit right-aligned, and the structure buttons and that separator start
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnAddMachine = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tscPlantStructure = new System.Windows.Forms.ToolStripComboBox();
            this.tslPlantStructure = new System.Windows.Forms.ToolStripLabel();
            this.tsbDeletePlantStructure = new System.Windows.Forms.ToolStripButton();
            this.tsbNewPlantStructure = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._plantStructureGUI = new DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI.PlantStructureControl();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddMachine,
            this.btnDelete,
            this.toolStripSeparator1,
            this.tscPlantStructure,
            this.tslPlantStructure,
            this.tsbDeletePlantStructure,
            this.tsbNewPlantStructure,
            this.toolStripSeparator2});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(813, 30);
            this.toolStrip.TabIndex = 5;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btnAddMachine
            // 
            this.btnAddMachine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddMachine.Image = ((System.Drawing.Image)(DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.AddMachine));
            this.btnAddMachine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddMachine.Name = "btnAddMachine";
            this.btnAddMachine.Size = new System.Drawing.Size(23, 27);
            this.btnAddMachine.Text = "Add machine";
            this.btnAddMachine.Click += new System.EventHandler(this.btnAddMachine_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.RemoveMachine));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 27);
            this.btnDelete.Text = "Delete machine";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // tscPlantStructure
            // 
            this.tscPlantStructure.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tscPlantStructure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscPlantStructure.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tscPlantStructure.Name = "tscPlantStructure";
            this.tscPlantStructure.Size = new System.Drawing.Size(250, 30);
            this.tscPlantStructure.SelectedIndexChanged += new System.EventHandler(this.tscPlantStructure_SelectedIndexChanged);
            // 
            // tslPlantStructure
            // 
            this.tslPlantStructure.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;

            this.tslPlantStructure.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tslPlantStructure.Name = "tslPlantStructure";
            this.tslPlantStructure.Size = new System.Drawing.Size(133, 27);
            this.tslPlantStructure.Text = "PlantStructure:";
            // 
            // tsbDeletePlantStructure
            // 
            this.tsbDeletePlantStructure.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbDeletePlantStructure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeletePlantStructure.Image = ((System.Drawing.Image)(DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.component_blue_delete));
            this.tsbDeletePlantStructure.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeletePlantStructure.Name = "tsbDeletePlantStructure";
            this.tsbDeletePlantStructure.Size = new System.Drawing.Size(23, 27);
            this.tsbDeletePlantStructure.Text = "Delete PlantStructure";
            this.tsbDeletePlantStructure.Visible = false;
            this.tsbDeletePlantStructure.Click += new System.EventHandler(this.tsbDeletePlantStructure_Click);
            // 
            // tsbNewPlantStructure
            // 
            this.tsbNewPlantStructure.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbNewPlantStructure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbNewPlantStructure.Image = ((System.Drawing.Image)(DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.component_blue_new));
            this.tsbNewPlantStructure.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbNewPlantStructure.Name = "tsbNewPlantStructure";
            this.tsbNewPlantStructure.Size = new System.Drawing.Size(23, 27);
            this.tsbNewPlantStructure.Text = "New PlantStructure";
            this.tsbNewPlantStructure.Visible = false;
            this.tsbNewPlantStructure.Click += new System.EventHandler(this.tsbNewPlantStructure_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 30);
            this.toolStripSeparator2.Visible = false;
            // 
            // _plantStructureGUI
            // 
            this._plantStructureGUI.BackColor = System.Drawing.Color.Transparent;
            this._plantStructureGUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this._plantStructureGUI.Location = new System.Drawing.Point(0, 0);
            this._plantStructureGUI.Name = "_plantStructureGUI";
            this._plantStructureGUI.Size = new System.Drawing.Size(813, 509);
            this._plantStructureGUI.TabIndex = 4;
            // 
            // PlantStructureSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(813, 509);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this._plantStructureGUI);
            this.Name = "PlantStructureSetup";
            this.Text = "PlantStructureSetup";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
