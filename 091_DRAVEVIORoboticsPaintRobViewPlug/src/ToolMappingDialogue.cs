/*
 * Shows a grid in which each row links a tooldata name to a tool model asset, a spray distance, a
 * user-data flag, a menu flag and a preview image, and writes the rows back to a ToolModelMapping
 * on save. When the form is shown, rows are filled from the mapping's Data before the tooldata
 * combo list is built, because that list also takes in names already present in rows. The browse
 * columns open a .xnb picker rooted in either the standard or the user content folder and derive
 * an asset name relative to that root. The image column copies a chosen PNG into the plugin's
 * resource folder for user-data assets. SaveMapping checks every row before it replaces the
 * mapping's Data and saves.
 */
#region References

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class ToolMappingDialogue : Form
    {
        /// <summary>
        /// Shared by both browse columns; its InitialDirectory is set again on every browse, so
        /// only the filter and file checks carry over between uses.
        /// </summary>
        private readonly OpenFileDialog _openModelDlg = new OpenFileDialog();
        /// <summary>
        /// CopyImageFile reads this dialog's FileName, so it has to run right after the user picks
        /// a PNG here.
        /// </summary>
        private readonly OpenFileDialog _openImageDlg = new OpenFileDialog();

        /// <summary>
        /// All three stay null when only the designer constructor is used; LoadMapping tolerates a
        /// null mapping, but the other methods read _rapidProgram and _shopFloorEditorForm
        /// directly.
        /// </summary>
        private ToolModelMapping _modelMapping;
        private ShopFloorEditorForm _shopFloorEditorForm;
        private RapidProgram _rapidProgram;

        /// <summary>
        /// For designer usage.
        /// </summary>
        public ToolMappingDialogue()
        {
            InitializeComponent();

            // The model picker accepts one existing .xnb file only.
            _openModelDlg.AddExtension = true;
            _openModelDlg.CheckFileExists = true;
            _openModelDlg.CheckPathExists = true;
            _openModelDlg.Filter = "XNA content (*.xnb)|*.xnb";
            _openModelDlg.FilterIndex = 1;
            _openModelDlg.Multiselect = false;
            _openModelDlg.RestoreDirectory = false;


            _openImageDlg.AddExtension = true;
            _openImageDlg.CheckFileExists = true;
            _openImageDlg.CheckPathExists = true;
            _openImageDlg.Filter = "PNG (*.png)|*.png";
            _openImageDlg.FilterIndex = 1;
            _openImageDlg.Multiselect = false;
            _openImageDlg.RestoreDirectory = false;
        }

        /// <summary>
        /// Chains to this() so the grid and both file dialogs are set up before the collaborators
        /// are stored.
        /// </summary>
        public ToolMappingDialogue(ToolModelMapping modelMapping, ShopFloorEditorForm shopFloorEditorForm, RapidProgram rapidProgram)
            : this()
        {
            _modelMapping = modelMapping;
            _shopFloorEditorForm = shopFloorEditorForm;
            _rapidProgram = rapidProgram;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Rows must be loaded first, because UpdateTooldataList adds each row's current
            // tooldata name to the combo items so loaded values remain valid choices.
            LoadMapping();

            UpdateTooldataList();
        }

        /// <summary>
        /// Returns false at the first non-new row that lacks a tooldata or asset name, leaving
        /// _modelMapping unchanged; only when every row passes is Data replaced and Save called.
        /// The message shows the zero-based row index, so the top row is reported as row 0.
        /// </summary>
        private bool SaveMapping()
        {
            List<ToolModelMappingData> mappingData = new List<ToolModelMappingData>();

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (!row.IsNewRow)
                {
                    if (row.Cells["colTooldata"].Value == null || string.IsNullOrWhiteSpace(row.Cells["colTooldata"].Value.ToString())
                        || row.Cells["colToolAsset"].Value == null || string.IsNullOrWhiteSpace(row.Cells["colToolAsset"].Value.ToString()))
                    {
                        MessageBox.Show(this, string.Format(Translation.GetString("ErrorMissingToolInfo", "Missing tooldata name or tool asset name on row {0}. Please check configuration."), row.Index.ToString()), Translation.GetString("ToolCfgError", "Tool configuration error"));
                        return false;
                    }

                    ToolModelMappingData tmmData = new ToolModelMappingData(row.Cells["colTooldata"].Value.ToString(),
                        row.Cells["colToolAsset"].Value.ToString(), (float)Convert.ToDouble(row.Cells["colSprayDistance"].Value),
                        Convert.ToBoolean(row.Cells["colUserData"].Value),
                        Convert.ToBoolean(row.Cells["colMenuInclude"].Value));

                    mappingData.Add(tmmData);
                }
            }

            _modelMapping.Data = mappingData;
            _modelMapping.Save();
            return true;
        }

        private void LoadMapping()
        {
            try
            {
                // Clearing first keeps rows from piling up if the form is shown again.
                dataGridView1.Rows.Clear();

                if (_modelMapping != null && _modelMapping.Data != null)
                {
                    foreach (ToolModelMappingData m in _modelMapping.Data)
                    {
                        // Values follow the column order: tooldata, the two browse buttons' "...",
                        // asset name, spray distance, user flag, menu flag, then the image the
                        // editor form finds for that asset and flag.
                        dataGridView1.Rows.Add(m.Tooldata, "...", "...", m.AssetName, m.SprayDistance, m.UserData, m.MenuInclude,
                            _shopFloorEditorForm.FindImage(m.AssetName, m.UserData));
                    }

                    // A second pass tints the image cell of user-data rows light blue, the same
                    // color ShowBrowseModelForm gives when a user-content model is picked.
                    foreach (DataGridViewRow row in dataGridView1.Rows)
                    {
                        if (row.Cells["colUserData"].Value != null && (bool)row.Cells["colUserData"].Value)
                        {
                            row.Cells["colLoadImage"].Style.BackColor = Color.LightBlue;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the grid keeps whatever rows were added before it.
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// The base list is the program's tooldata if it has any, otherwise the standard set; names
        /// in existing rows are added, then duplicates that differ only in case collapse to one
        /// entry, e.g. "tool0" and "Tool0" give a single item.
        /// </summary>
        private void UpdateTooldataList()
        {
            List<string> tooldataList = new List<string>();

            if (_rapidProgram.ToolData.Any())
            {
                tooldataList.AddRange(_rapidProgram.ToolData);
            }
            else
            {
                tooldataList.AddRange(RapidFacade.GetStandardToolData());
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells["colTooldata"].Value != null)
                {
                    tooldataList.Add(row.Cells["colTooldata"].Value.ToString());
                }
            }

            tooldataList = tooldataList.Select(s => s).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();

            foreach (string td in tooldataList)
            {
                colTooldata.Items.Add(td);
            }

        }

        /// <summary>
        /// openFilePath is the content root for the clicked column; the picker opens in its Tools
        /// subfolder, created if missing. Example: root C:\App\Content and file
        /// C:\App\Content\Tools\Gun.xnb give "\Tools\Gun.xnb", then "\Tools\Gun", then "Tools\Gun".
        /// A file under neither root leaves the name "Invalid path" and the user flag as it was.
        /// </summary>
        private void ShowBrowseModelForm(int rowIndex, string openFilePath)
        {
            _openModelDlg.InitialDirectory = Path.Combine(openFilePath, "Tools");

            Directory.CreateDirectory(_openModelDlg.InitialDirectory);

            if (_openModelDlg.ShowDialog(this) == DialogResult.OK)
            {
                DataGridViewCell modelNameCell = dataGridView1.Rows[rowIndex].Cells["colToolAsset"];
                DataGridViewCell userDataCell = dataGridView1.Rows[rowIndex].Cells["colUserData"];
                DataGridViewCell imageCell = dataGridView1.Rows[rowIndex].Cells["colLoadImage"];
                string assetName = "Invalid path";

                // The standard root is tested first, so a file whose path contains both roots
                // counts as standard.
                if (_openModelDlg.FileName.Contains(StandardContentPath()))
                {
                    userDataCell.Value = false;
                    assetName = _openModelDlg.FileName.Replace(StandardContentPath(), "");
                    imageCell.Style.BackColor = Color.White;
                }
                else if (_openModelDlg.FileName.Contains(UserDataContentPath()))
                {
                    userDataCell.Value = true;
                    assetName = _openModelDlg.FileName.Replace(UserDataContentPath(), "");
                    imageCell.Style.BackColor = Color.LightBlue;
                }
                assetName = assetName.Replace(".xnb", "");
                if (assetName.StartsWith("\\"))
                {
                    assetName = assetName.Substring(1);
                }
                modelNameCell.Value = assetName;

                imageCell.Value = _shopFloorEditorForm.FindImage(assetName, Convert.ToBoolean(userDataCell.Value));
                // Marking the cell dirty raises CurrentCellDirtyStateChanged, which gives an empty
                // spray distance the value 0.
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Acts only for rows with a non-empty asset name flagged as user data, so standard assets
        /// keep their image; the folder of the chosen file is stored on the editor form for the
        /// next time.
        /// </summary>
        private void ShowLoadImageForm(int rowIndex)
        {
            DataGridViewCell modelNameCell = dataGridView1.Rows[rowIndex].Cells["colToolAsset"];
            DataGridViewCell userDataCell = dataGridView1.Rows[rowIndex].Cells["colUserData"];
            DataGridViewCell imageCell = dataGridView1.Rows[rowIndex].Cells["colLoadImage"];
            if (modelNameCell.Value != null)
            {
                string assetName = modelNameCell.Value.ToString();

                if (!string.IsNullOrEmpty(assetName) && Convert.ToBoolean(userDataCell.Value))
                {
                    _openImageDlg.InitialDirectory = _shopFloorEditorForm.ImageInitialDirectory;
                    if (_openImageDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        _shopFloorEditorForm.ImageInitialDirectory = Path.GetDirectoryName(_openImageDlg.FileName);
                        CopyImageFile(assetName);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the chosen PNG to Resources\&lt;asset&gt;.png under the plugin data path,
        /// overwriting any existing file; an asset name like "Tools\Gun" needs its subfolder, hence
        /// CreateDirectory on the target's directory. Every user-data row with the same asset name
        /// gets the same single new Image instance.
        /// </summary>
        private void CopyImageFile(string assetName)
        {
            try
            {
                string copyFileName = Path.Combine(UserDataImagePath(), assetName + ".png");
                Directory.CreateDirectory(Path.GetDirectoryName(copyFileName));

                List<DataGridViewRow> affectedRows = new List<DataGridViewRow>();
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Cells["colUserData"].Value != null && (bool)row.Cells["colUserData"].Value
                        && row.Cells["colToolAsset"].Value != null && row.Cells["colToolAsset"].Value.ToString() == assetName)
                    {
                        affectedRows.Add(row);
                    }
                }
                // An Image loaded with Image.FromFile keeps its file locked until disposed, so the
                // old images are detached and disposed before File.Copy tries to overwrite a
                // target they may have come from.
                foreach (DataGridViewRow row in affectedRows)
                {
                    Image oldImage = row.Cells["colLoadImage"].Value as Image;
                    row.Cells["colLoadImage"].Value = null;
                    if (oldImage != null)
                        oldImage.Dispose();
                }

                File.Copy(_openImageDlg.FileName, copyFileName, true);

                Image newImage = Image.FromFile(copyFileName);
                foreach (DataGridViewRow row in affectedRows)
                {
                    row.Cells["colLoadImage"].Value = newImage;
                }

            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Takes the folder of the executing assembly and swaps the plugin's install subpath for
        /// "Content", e.g.
        /// ...\Plugins\Applications\DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor becomes
        /// ...\Content; if that subpath is absent, the folder comes back unchanged.
        /// </summary>
        private string StandardContentPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName).Replace(@"Plugins\Applications\DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor", "Content");
        }

        private string UserDataContentPath()
        {
            return Path.Combine(PluginAPI.RobView.API.DataPath, "Content");
        }

        private string UserDataImagePath()
        {
            return Path.Combine(_shopFloorEditorForm.PluginDataPath, "Resources");
        }

        /// <summary>
        /// The import dialog is translated first and is shown only from the translation completion
        /// callback.
        /// </summary>
        private void ShowImportModelForm()
        {
            ModelImportDialogue modelImportDialogue = new ModelImportDialogue("Tools", _shopFloorEditorForm.Settings);

            Translation.TranslateGUI(Assembly.GetAssembly(this.GetType()), modelImportDialogue,
                ModelImportTranslationCompleteDelegate);
        }

        /// <summary>
        /// BeginInvoke queues ShowDialog onto the thread that owns this form, whatever thread runs
        /// the callback, and the import dialog opens modal with this form as its owner.
        /// </summary>
        private void ModelImportTranslationCompleteDelegate(Control control)
        {
            this.BeginInvoke((MethodInvoker)(() =>
            {
                ((ModelImportDialogue)control).ShowDialog(this);
            }));
        }

        private void btnImportModel_Click(object sender, EventArgs e)
        {
            ShowImportModelForm();
        }

        private void btnSaveMapping_Click(object sender, EventArgs e)
        {
            // A failed check keeps the dialog open so the reported row can be fixed.
            if (SaveMapping())
            {
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region DataGridView

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks carry RowIndex -1 and are ignored.
            if (e.RowIndex > -1)
            {
                if (e.ColumnIndex == dataGridView1.Columns.IndexOf(colBrowseStandardToolAsset))
                {
                    ShowBrowseModelForm(e.RowIndex, StandardContentPath());
                }
                else if (e.ColumnIndex == dataGridView1.Columns.IndexOf(colBrowseUserToolAsset))
                {
                    ShowBrowseModelForm(e.RowIndex, UserDataContentPath());
                }
                else if (e.ColumnIndex == dataGridView1.Columns.IndexOf(colLoadImage))
                {
                    ShowLoadImageForm(e.RowIndex);
                }
            }
        }

        private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            // Return on a browse or image cell does the same as clicking it.
            if (e.KeyCode == Keys.Return)
            {
                if (dataGridView1.CurrentCell.ColumnIndex == dataGridView1.Columns.IndexOf(colBrowseStandardToolAsset))
                {
                    if (dataGridView1.CurrentRow != null)
                        ShowBrowseModelForm(dataGridView1.CurrentRow.Index, StandardContentPath());
                }
                else if (dataGridView1.CurrentCell.ColumnIndex == dataGridView1.Columns.IndexOf(colBrowseUserToolAsset))
                {
                    if (dataGridView1.CurrentRow != null)
                        ShowBrowseModelForm(dataGridView1.CurrentRow.Index, UserDataContentPath());
                }
                else if (dataGridView1.CurrentCell.ColumnIndex == dataGridView1.Columns.IndexOf(colLoadImage))
                {
                    if (dataGridView1.CurrentRow != null)
                        ShowLoadImageForm(dataGridView1.CurrentRow.Index);
                }
            }
        }

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true; // to avoid exception in grid
        }

        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Any edit in a row gives it a numeric spray distance of 0 if none is set.
            if (dataGridView1.CurrentRow != null)
            {
                DataGridViewCell cell = dataGridView1.CurrentRow.Cells["colSprayDistance"];
                if (cell != null && cell.Value == null)
                {
                    cell.Value = 0.0f;
                }

            }
        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (dataGridView1.CurrentCell.ColumnIndex == dataGridView1.Columns.IndexOf(colTooldata))
            {
                var cb = e.Control as ComboBox;
                if (cb != null)
                {
                    // DropDown style lets the user type a name that is not yet in the list;
                    // removing before adding keeps a single Validating subscription, because the
                    // grid hands out the same editing control again.
                    cb.DropDownStyle = ComboBoxStyle.DropDown;
                    cb.Validating -= comboBox_HandleComboBoxValidating;
                    cb.Validating += comboBox_HandleComboBoxValidating;
                }
            }
        }

        /// <summary>
        /// Typed text not yet listed is added to the editing control, to the column's Items and to
        /// the cell; a combo cell whose value is missing from the column's Items raises DataError.
        /// </summary>
        void comboBox_HandleComboBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var cb = sender as DataGridViewComboBoxEditingControl;

            if (cb != null)
            {
                if (!cb.Items.Contains(cb.Text))
                {
                    var dgvComboColumn = dataGridView1.Columns[dataGridView1.CurrentCell.ColumnIndex] as DataGridViewComboBoxColumn;
                    cb.Items.Add(cb.Text);
                    dgvComboColumn.Items.Add(cb.Text);
                    dataGridView1.CurrentCell.Value = cb.Text;
                }
            }
        }
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Leaving a tooldata cell marks it dirty again so the dirty-state handler runs for
            // that row.
            if (dataGridView1.CurrentCell.ColumnIndex == dataGridView1.Columns.IndexOf(colTooldata))
            {
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }
        #endregion DataGridView
    }
}
