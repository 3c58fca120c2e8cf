/*
 * Shows a ModelMapping as an editable grid, one row per ModelMappingData, and writes it back on
 * save. OnShown calls LoadMapping to fill the rows. Clicks on the button cells in columns 0 and 2
 * open file dialogs that write a RAPID module file name or a content-relative asset path into the
 * row. Save and Close rebuilds the whole Data list from the grid and calls Save. The editor form
 * passed to the constructor supplies the initial directories, the content path and the settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class ModelMappingDialogue : Form
    {
        /// <summary>
        /// SaveMapping and the browse handlers use these fields without null checks, so they must
        /// be set through the two-argument constructor before those paths run.
        /// </summary>
        private ModelMapping _modelMapping = null;
        private ShopFloorEditorForm _shopFloorEditorForm = null;

        /// <summary>
        /// Both dialogs are created once per form and reused. Their directory and filter settings
        /// therefore carry over from one row to the next.
        /// </summary>
        private OpenFileDialog _openModelDlg = new OpenFileDialog();
        private OpenFileDialog _openModuleDlg = new OpenFileDialog();



        public ModelMappingDialogue()
        {
            InitializeComponent();

            _openModelDlg.Filter = "XNA content (*.xnb)|*.xnb";
            _openModelDlg.CheckFileExists = true;
            _openModelDlg.AddExtension = true;
            _openModelDlg.CheckPathExists = true;
            _openModelDlg.FilterIndex = 1;
            _openModelDlg.Multiselect = false;
            _openModelDlg.RestoreDirectory = false;

            _openModuleDlg.Filter = "IRC5 RAPID module (*.mod)|*.mod|S4 RAPID program (*.prg)|*.prg|RAPID files (*.mod;*.prg)|*.mod;*.prg";
            _openModuleDlg.CheckPathExists = true;
            _openModuleDlg.CheckFileExists = true;
            _openModuleDlg.AddExtension = true;
            // FilterIndex is 1-based, so 3 preselects the combined "*.mod;*.prg" filter.
            _openModuleDlg.FilterIndex = 3;
            _openModuleDlg.Multiselect = false;
            _openModuleDlg.RestoreDirectory = false;
        }

        public ModelMappingDialogue(ModelMapping modelMapping, ShopFloorEditorForm shopFloorEditorForm)
            : this()
        {
            this._modelMapping = modelMapping;
            this._shopFloorEditorForm = shopFloorEditorForm;
        }


        /// <summary>
        /// Each showing clears the grid and reloads it from _modelMapping, so unsaved edits from an
        /// earlier showing are dropped.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            LoadMapping();
        }


        private void SaveMapping()
        {
            List<ModelMappingData> modelMappingDataList = new List<ModelMappingData>();

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (!row.IsNewRow)
                {
                    ModelMappingData modelData = new ModelMappingData((row.Cells["colModule"].Value != null) ? row.Cells["colModule"].Value.ToString() : string.Empty,
                                                                      (row.Cells["colModel"].Value != null) ? row.Cells["colModel"].Value.ToString() : string.Empty,
                                                                      (float)Convert.ToDouble(row.Cells["colTransXmm"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colTransYmm"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colTransZmm"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colRotXDegrees"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colRotYDegrees"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colRotZDegrees"].Value),
                                                                      (float)Convert.ToDouble(row.Cells["colScale"].Value),
                                                                      Convert.ToBoolean(row.Cells["colCullMode"].Value));

                    modelMappingDataList.Add(modelData);
                }
            }

            // The grid replaces the whole list in row order, so rows deleted in the grid disappear
            // from the saved mapping.
            this._modelMapping.Data = modelMappingDataList;
            this._modelMapping.Save();
        }


        private void LoadMapping()
        {
            try
            {
                // The grid is cleared first so that a reload does not append duplicate rows.
                this.dataGridView1.Rows.Clear();

                if (this._modelMapping != null && this._modelMapping.Data != null)
                {
                    foreach (ModelMappingData data in this._modelMapping.Data)
                    {
                        // Values are passed in the grid's twelve-column order; "..." fills the two
                        // button columns.
                        this.dataGridView1.Rows.Add("...", data.Module, "...", data.AssetName,
                                                    data.TransXmm, data.TransYmm, data.TransZmm,
                                                    data.RotXDegrees, data.RotYDegrees, data.RotZDegrees,
                                                    data.ScaleFactor, data.CullMode);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged, and any rows added before it stay in the grid.
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is a header click, which opens no dialog.
            if (e.RowIndex > -1)
            {
                // These are column positions (0 = colBrowseModule, 2 = colBrowseModel), so
                // reordering the columns means changing these numbers.
                if (e.ColumnIndex == 0) // module
                {
                    ShowBrowseModuleForm(e.RowIndex);
                }

                if (e.ColumnIndex == 2) // model
                {
                    ShowBrowseModelForm(e.RowIndex);
                }
            }
        }


        private void ShowBrowseModuleForm(int rowIndex)
        {
            this._openModuleDlg.InitialDirectory = this._shopFloorEditorForm.ModuleInitialDirectory;

            if (this._openModuleDlg.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen folder is stored on the editor form, so the next module browse, in
                // this or a later dialog, starts there.
                this._shopFloorEditorForm.ModuleInitialDirectory = System.IO.Path.GetDirectoryName(this._openModuleDlg.FileName);

                // SafeFileName keeps only the name, for example "Station.mod", without its folder.
                // Marking the cell dirty raises CurrentCellDirtyStateChanged, which fills in the
                // scale and cull defaults.
                this.dataGridView1.Rows[rowIndex].Cells["colModule"].Value = this._openModuleDlg.SafeFileName;
                this.dataGridView1.NotifyCurrentCellDirty(true);
            }
        }


        /// <summary>
        /// Show dialog to browse existing models in ContentCompiler
        /// </summary>
        /// <param name="rowIndex"></param>
        private void ShowBrowseModelForm(int rowIndex)
        {
            // where ContentCompiler stores WorkPiece content in the user's system: 
            // UserDataContentPath should be à la "c:/projects/shopfloor/content/"
            _openModelDlg.InitialDirectory = System.IO.Path.Combine(_shopFloorEditorForm.UserDataContentPath(), "WorkPieces");

            if (this._openModelDlg.ShowDialog(this) == DialogResult.OK)
            {
                DataGridViewCell cell = this.dataGridView1.Rows[rowIndex].Cells["colModel"];

                // For example, FileName "C:\content\WorkPieces\Car.xnb" with content path
                // "C:\content" becomes "\WorkPieces\Car.xnb", then "\WorkPieces\Car", then
                // "WorkPieces\Car". Replace is case-sensitive, so a path that differs in case or
                // separators stays absolute.
                String fileName = _openModelDlg.FileName.Replace(_shopFloorEditorForm.UserDataContentPath(), "");
                
                fileName = fileName.Replace(".xnb", "");

                if (fileName.StartsWith(@"\"))
                {
                    fileName = fileName.Substring(1);
                }

                cell.Value = fileName;
                this.dataGridView1.NotifyCurrentCellDirty(true);
            }
        }


        private void ShowImportModelForm()
        {
            // Translation calls ModelImportTranslationCompleteDelegate when it finishes with the
            // form; the dialog is shown from there, not here.
            ModelImportDialogue importForm = new ModelImportDialogue("WorkPieces", _shopFloorEditorForm.Settings);

            Translation.TranslateGUI(Assembly.GetAssembly(GetType()), importForm, ModelImportTranslationCompleteDelegate);
        }


        private void ModelImportTranslationCompleteDelegate(Control control)
        {
            // BeginInvoke queues ShowDialog on this form's thread, so the import dialog opens
            // modally, owned by this form, after the current handler returns.
            BeginInvoke((MethodInvoker)(() => ((ModelImportDialogue)control).ShowDialog(this)));
        }




        #region form event handlers

        private void btnImportModel_Click(object sender, EventArgs e)
        {
            ShowImportModelForm();
        }


        private void btnSaveMapping_Click(object sender, EventArgs e)
        {
            // Closing happens only after Save returns, so a failed save leaves the dialog open.
            SaveMapping();
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling this event stops the grid's default error dialog for cell values it cannot
            // convert. Setting Cancel cancels the operation that failed.
            e.Cancel = true;
        }


        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow != null)
            {
                DataGridViewCell scaleCell = dataGridView1.CurrentRow.Cells["colScale"];

                // Without these defaults, a row whose scale was never typed would save with scale
                // 0 and cull mode false. Here it gets 1.0 and true as soon as the row is first
                // edited.
                if (scaleCell != null && scaleCell.Value == null)
                {
                    scaleCell.Value = 1.0f;
                }

                DataGridViewCell cullModeCell = dataGridView1.CurrentRow.Cells["colCullMode"];

                if (cullModeCell != null && cullModeCell.Value == null)
                {
                    cullModeCell.Value = true;
                }
            }
        }



        #endregion

    }
}
