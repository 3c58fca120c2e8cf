/*
 * Lets the user edit a ModelMapping as a grid in which each row links a module file name to a
 * workpiece asset name with a translation, a rotation and a scale. The two-argument constructor
 * stores the mapping and its file path, OnShown fills the grid from the mapping, and Save And
 * Close rebuilds the mapping's data from the grid rows and serializes it to that path. Buttons in
 * the grid's first and third columns open reused file dialogs that write into the module and model
 * cells. The robot and tool combo boxes keep each other consistent: any robot that is not an
 * IRB5500 forces EMU_24K, and any other tool switches a non-IRB5500 robot to an IRB5500 one.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.Scene;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer {
    public partial class ModelMappingGUI : Form {

        #region -- Attributes -----------------------------------------------

        /// <summary>
        /// Set only by the two-argument constructor; LoadMapping shows an empty grid when it or its
        /// Data is null.
        /// </summary>
        private ModelMapping _modelMapping;
        string _mappingPath;

        /// <summary>
        /// Each dialog is created once and reused for every row, so its filter and directory
        /// settings are applied a single time in the constructor.
        /// </summary>
        OpenFileDialog _openModelDlg = new OpenFileDialog();
        OpenFileDialog _openModuleDlg = new OpenFileDialog();

        #endregion -- Attributes ----------------------------------------------

        #region -- Initialization -------------------------------------------

        public ModelMappingGUI()
        {
            InitializeComponent();

            //
            // OpenFileDialog for XNA models
            // 
            _openModelDlg.AddExtension = true;
            _openModelDlg.CheckFileExists = true;
            _openModelDlg.CheckPathExists = true;
            _openModelDlg.Filter = "XNA Content(*.XNB)|*.XNB|All files (*.*)|*.*";
            _openModelDlg.FilterIndex = 1;
            _openModelDlg.Multiselect = false;
            _openModelDlg.RestoreDirectory = true;
            // ShowBrowseModelForm also strips this directory from the chosen file name, so asset
            // names end up relative to the Content folder.
            _openModelDlg.InitialDirectory = Path.Combine(PluginAPI.RobView.API.TargetPath, "Content");

            //
            // OpenFileDialog for RAPID .MOD
            //
            _openModuleDlg.AddExtension = true;
            _openModuleDlg.CheckFileExists = true;
            _openModuleDlg.CheckPathExists = true;
            _openModuleDlg.Filter = "RAPID module(*.MOD)|*.MOD|All files (*.*)|*.*";
            _openModuleDlg.FilterIndex = 1;
            _openModuleDlg.Multiselect = false;
            _openModuleDlg.RestoreDirectory = true;
            _openModuleDlg.InitialDirectory = Path.Combine(PluginAPI.RobView.API.TargetPath, "PlantStructures\\Default\\Cell");

            // The enum values themselves are stored as items, so the properties and handlers can
            // cast SelectedItem straight back to the enum.
            foreach (RobotTool.ToolType t in Enum.GetValues(typeof(RobotTool.ToolType)))
            {
                cbToolType.Items.Add(t);
            }

            foreach (Robot.RobotType r in Enum.GetValues(typeof(Robot.RobotType)))
            {
                cbRobotType.Items.Add(r);
            }

            // These assignments raise the SelectedIndexChanged handlers. EMU_24K leaves the robot
            // alone, and IRB5400 is not an IRB5500, so the robot handler sets EMU_24K again and
            // both choices stay as written.
            cbToolType.SelectedItem = RobotTool.ToolType.EMU_24K;
            cbRobotType.SelectedItem = Robot.RobotType.IRB5400_12_1200_1620;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls and dialogs exist before the
        /// fields are set; the grid is filled later, in OnShown.
        /// </summary>
        public ModelMappingGUI(ModelMapping modelMapping, string mappingPath) : this() {

            _modelMapping = modelMapping;
            _mappingPath = mappingPath;

        }

        #endregion -- Initialization ----------------------------------------------

        #region -- Properties ----------------------------------------------------

        /// <summary>
        /// Selected tool type
        /// </summary>
        public RobotTool.ToolType ToolType {
            get {
                if (cbToolType.SelectedItem == null) {
                    // Fallback when no tool is selected.
                    return RobotTool.ToolType.EMU_24K;
                }

                return (RobotTool.ToolType)cbToolType.SelectedItem;
            }
        }

        /// <summary>
        /// Selected robot type
        /// </summary>
        public Robot.RobotType RobotType {
            get {
                if (cbRobotType.SelectedItem == null) {
                    // Fallback when no robot is selected; unlike the constructor's initial choice,
                    // it is an IRB5500 type.
                    return Robot.RobotType.IRB5500_ProArm_A_1300_1720;
                }

                return (Robot.RobotType)cbRobotType.SelectedItem;
            }
        }

        #endregion -- Properties ---------------------------------------------------

        #region -- Methods -------------------------------------------------------

        /// <summary>
        /// Save current ModelMapping
        /// </summary>
        void SaveMapping() {
            // Builds a fresh list from every grid row and replaces the mapping's Data with it, so
            // deleted rows drop out of the saved file.
            List<ModelMappingData> mappings = new List<ModelMappingData>();
            ModelMappingData data;

            foreach (DataGridViewRow row in dataGridView1.Rows) {

                // Skips the grid's blank row for new entries, which holds no user data.
                if (!row.IsNewRow) {
                    data = new ModelMappingData(Convert.ToString(row.Cells["colModule"].Value),
                        row.Cells["colModel"].Value != null ? row.Cells["colModel"].Value.ToString() : null,
                        (float) Convert.ToDouble(row.Cells["colTransXmm"].Value),
                        (float) Convert.ToDouble(row.Cells["colTransYmm"].Value),
                        (float) Convert.ToDouble(row.Cells["colTransZmm"].Value),
                        (float) Convert.ToDouble(row.Cells["colRotXDegrees"].Value),
                        (float) Convert.ToDouble(row.Cells["colRotYDegrees"].Value),
                        (float) Convert.ToDouble(row.Cells["colRotZDegrees"].Value),
                        (float) Convert.ToDouble(row.Cells["colScale"].Value));

                    mappings.Add(data);
                }
            }

            _modelMapping.Data = mappings;
            _modelMapping.Serialize(_mappingPath);
        }

        /// <summary>
        /// Load existing ModelMapping
        /// </summary>
        void LoadMapping() {
            try {

                // Clearing first keeps a repeated load from duplicating rows.
                dataGridView1.Rows.Clear();

                if (_modelMapping != null && _modelMapping.Data != null) {

                    foreach (ModelMappingData data in _modelMapping.Data) {
                        // Values are positional and must follow the column order set in
                        // InitializeComponent; each "..." fills a button column.
                        dataGridView1.Rows.Add(new object[] { "...", data.Module, "...", data.AssetName, data.TransXmm, data.TransYmm, data.TransZmm,
                            data.RotXDegrees, data.RotYDegrees, data.RotZDegrees, data.ScaleFactor });
                    }
                }

            } catch (Exception ex) {
                // Failures are logged and not rethrown, so the grid may hold only the rows added
                // before the error.
                RobView.PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e) {

            // A RowIndex of -1 is the header. The column indexes 0 and 2 are the browse button
            // columns by position, so moving a column means changing these numbers.
            if (e.RowIndex > -1) {
                if (e.ColumnIndex == 0) {      // module search dialog button pressed
                    ShowBrowseModuleForm(e.RowIndex);
                } else if (e.ColumnIndex == 2) { // model search dialog button pressed
                    ShowBrowseModelForm(e.RowIndex);
                }
            }
        }

        private void ShowBrowseModuleForm(int rowIndex) {
            DialogResult result = _openModuleDlg.ShowDialog(this);

            if (result == DialogResult.OK) {
                DataGridViewCell cell = dataGridView1.Rows[rowIndex].Cells["colModule"];

                // SafeFileName holds only the file name, so the module's directory is not stored.
                cell.Value = _openModuleDlg.SafeFileName;
            }
        }

        private void ShowBrowseModelForm(int rowIndex) {
            DialogResult result = _openModelDlg.ShowDialog(this);

            if (result == DialogResult.OK) {
                DataGridViewCell cell = dataGridView1.Rows[rowIndex].Cells["colModel"];

                // For example, with Content at C:\App\Content and C:\App\Content\Parts\door.xnb
                // chosen, this gives \Parts\door.xnb, then \Parts\door, then Parts\door. Replace
                // is case-sensitive, so only a lower-case .xnb is removed, and a file outside
                // Content keeps its full path.
                string modelPath = _openModelDlg.FileName.Replace(_openModelDlg.InitialDirectory, "");
                modelPath = modelPath.Replace(".xnb", "");

                if (modelPath.StartsWith("\\")) {
                    modelPath = modelPath.Substring(1);

                }

                cell.Value = modelPath;
            }
        }

        private void ShowImportModelForm() {
            ModelImportGUI modelImportGui = new ModelImportGUI();

            // The import dialog is shown from the callback once TranslateGUI has finished with it.
            Translation.TranslateGUI(System.Reflection.Assembly.GetAssembly(this.GetType()), modelImportGui, ModelImportTranslationCompleteDelegate);
        }

        private void ModelImportTranslationCompleteDelegate(Control control) {
            // BeginInvoke queues ShowDialog onto this form's UI thread, whichever thread calls the
            // callback.
            BeginInvoke(new MethodInvoker(delegate { ((ModelImportGUI)control).ShowDialog(this); }));
        }

        #endregion -- Methods -------------------------------------------------------

        #region -- Event handlers ------------------------------------------------

        private void btnSaveMapping_Click(object sender, EventArgs e) {
            // If SaveMapping throws, Close is not reached and the form stays open.
            SaveMapping();

            this.Close();
        }

        private void btnImportModel_Click(object sender, EventArgs e) {
            ShowImportModelForm();
        }

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // Cancelling suppresses the grid's default error dialog when a cell value cannot be
            // formatted or parsed.
            e.Cancel = true;
        }

        private void cbRobotType_SelectedIndexChanged(object sender, EventArgs e) {
            if (!IsIrb5500((Robot.RobotType)cbRobotType.SelectedItem)) {
                cbToolType.SelectedItem = RobotTool.ToolType.EMU_24K;
            }
        }

        private void cbToolType_SelectedIndexChanged(object sender, EventArgs e) {
            // Reads the robot through the RobotType property, which falls back to an IRB5500 type
            // when nothing is selected.
            if((RobotTool.ToolType)cbToolType.SelectedItem != RobotTool.ToolType.EMU_24K && !IsIrb5500(RobotType)) {
                cbRobotType.SelectedItem = Robot.RobotType.IRB5500_ProArm_A_1300_1720;
            }
        }

        /// <summary>
        /// The robot types name each IRB5500 variant; the rule holds for all of them.
        /// </summary>
        private static bool IsIrb5500(Robot.RobotType robotType) {
            // Depends on the enum member names, so any new IRB5500 member needs the same prefix
            // for the tool rule to apply to it.
            return robotType.ToString().StartsWith("IRB5500");
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);

            // Runs on every show and refills the grid from _modelMapping, so grid edits that were
            // not saved are discarded.
            LoadMapping();
        }

        #endregion -- Event handlers ----------------------------------------------
    }
}
