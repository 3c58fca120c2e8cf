using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    [PluginAPI.Plugins.Attributes.PluginInfo("Add-a-color Editor", "Editors", "Resources.palette24.png", null, PluginAPI.Attributes.Vendors.DRAVEVIO)]
    [PluginAPI.UAS.Attributes.UASFunction("Create/Remove files", "Allow users to create/delete the index files")]
    [PluginAPI.UAS.Attributes.UASFunction("Add/Remove colors", "Allow users to Add/Remove colors from the system")]
    [PluginAPI.UAS.Attributes.UASFunction("Change mapping", "Allow users to change mapping")]
    public class AddAColorForm : PluginAPI.Plugins.PluginBase
    {
        private PluginAPI.PlantStructure.Selectors.IMachineSelector _selector = null;
        private PluginAPI.PlantStructure.IMachine _machine = null; //the selected machine
        private MappingFiles _mappingFiles = null; //the mapping files that are currently in use.
        private PluginAPI.Process.Paint.IPaint _paint = null; //the paint process for the selected machine
        private DataTable _addAColorTable = null;  //a table containing all add-a-color data from the mapping file
        private int _numberOfColumns = 0; // Number of selectable colums shown.
        private bool _isChanged = false; //if data from the mapping file has changed

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlAdmin;
        private System.Windows.Forms.DataGridView dgvAddAColor;
        private System.Windows.Forms.ToolStrip toolstrip;
        private System.Windows.Forms.ToolStripButton btnSave;
        private ConfigurationControl2 configurationControl;

        public AddAColorForm()
        {
            InitializeComponent();
            this.AutoScroll = false; // Do not add scroll bars
            dgvAddAColor.RowValidating += new DataGridViewCellCancelEventHandler(dgvAddAColor_RowValidating);
            //Controller (machine) is required for the plugin to show a machine selector.
            ControllerRequired = true;
        }


        /// <summary>
        /// Validate rows before entering a new row
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">Event arguments</param>
        void dgvAddAColor_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (dgvAddAColor.Columns.Contains(AddAColorTableFactory.MATERIAL_INDEX))
            {
                // The last row is the grid's new-row placeholder when adding rows is allowed, so
                // leaving it must not be blocked for an empty material index.
                if (e.RowIndex >= dgvAddAColor.Rows.Count - 1)
                    return;

                dgvAddAColor[AddAColorTableFactory.MATERIAL_INDEX, e.RowIndex].ErrorText = "";

                // Skips the check only when this is the last grid row and the validated cell is
                // DBNull. Any other row with an empty material index is held back with an error
                // text.
                if (!((e.RowIndex + 1) == dgvAddAColor.Rows.Count && dgvAddAColor[e.ColumnIndex, e.RowIndex].Value.GetType() == typeof(System.DBNull)))
                {
                    if (dgvAddAColor[AddAColorTableFactory.MATERIAL_INDEX, e.RowIndex].Value.GetType() == typeof(System.DBNull))
                    {
                        e.Cancel = true;
                        dgvAddAColor[AddAColorTableFactory.MATERIAL_INDEX, e.RowIndex].ErrorText = PluginAPI.Localization.Translation.GetString("Every row needs a Material index number");
                    }
                }
            }
        }

        /// <summary>
        /// init the add-do-color GUI
        /// </summary>
        protected override void OnPluginInit()
        {
            Plugin.Menu = this.toolstrip;
            //Have to call this first to make sure GUI controls works, else we might get thread exceptions
            if (InvokeRequired)
            {
                // Re-enters on the GUI thread. The Menu assignment above runs on both passes.
                BeginInvoke(new MethodInvoker(this.OnPluginInit));
                return;
            }

            try
            {
                // Screen access is applied before the machine selector is shown, so the grid
                // starts out with the current user's permissions.
                API.UAS.OnUserLoginChanged += new UserLoginChanged(UpdateScreenWithUAS);
                UpdateScreenWithUAS();

                //try to find the machine
                _selector = API.PlantStructure.Selector.ShowMachineSelector(this);
                _selector.SelectedChangedEvent += new EventHandler<PluginAPI.PlantStructure.Selectors.MachineSelectorEventArgs>(m_selector_SelectedMachineChangedEvent);
                // Loads the machine that is already selected, because the event only fires on
                // later changes.
                m_selector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(_selector.Selected));
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Handels exceptions on invalid input to gui
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">Exception data</param>
        void dgvAddAColor_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception is System.FormatException)
            {
                MessageBox.Show(Translation.GetString("The input to ", "The input to ") + this.dgvAddAColor.Columns[e.ColumnIndex].Name
                    + Translation.GetString(" is of wrong format, it needs to be ", " is of wrong format, it needs to be ") + dgvAddAColor.Columns[e.ColumnIndex].ValueType,
                    Translation.GetString("Not a valid input", "Not a valid input"), MessageBoxButtons.OK);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Select a new color for the facility
        /// </summary>
        ///Used by pop up window
        void dgvAddAColor_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 is never treated as a button column, and the header row (index -1) is
            // ignored.
            if (e.RowIndex > -1 && e.ColumnIndex > 0 && dgvAddAColor.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {

                SelectFileDialog open = new SelectFileDialog();
                CavityAndMap cavityAndMap = dgvAddAColor.Columns[e.ColumnIndex].Tag as CavityAndMap;

                if (cavityAndMap != null)
                    open.Databind(_machine, cavityAndMap);
                else //if we dont have a CavityAndMap assume cavity 1 (as with hart)
                    open.Databind(_machine, (int)(dgvAddAColor.Columns[e.ColumnIndex].Tag));
                if (open.ShowDialog() == DialogResult.OK)
                {
                    // Only positive grades are written to the cell. Enter commits the edit so the
                    // table sees the new value.
                    if (open.SelectedGrade > 0)
                    {
                        dgvAddAColor.CurrentCell.Value = open.SelectedGrade;
                        SendKeys.Send("{Enter}");
                    }
                    //means that we chose color that was greater than no_of_channels
                    else if (open.SelectedGrade == -2)
                    {
                        API.Plugins.GetPluginByName("Color Change Sequence Editor").Activate(this, new ActivationData());
                    }
                }
            }
        }

        /// <summary>
        /// called when user UAS has changed, update the menu buttons
        /// </summary>
        private void UpdateScreenWithUAS()
        {
            //update Admin functions if you can create files
            if (API.UAS.GetAccessLevel(Plugin, "Create/Remove files") == AccessLevel.FullAccess)
            {
                pnlAdmin.Enabled = true;
            }
            else
            {
                pnlAdmin.Enabled = false;
            }

            //you not allowed to change mapping grid
            if (API.UAS.GetAccessLevel(Plugin, "Change mapping") == AccessLevel.FullAccess)
            {
                // Removing the handler before adding it keeps a single subscription, because this
                // runs again on every login change.
                dgvAddAColor.CellClick -= new DataGridViewCellEventHandler(dgvAddAColor_CellClick);
                dgvAddAColor.CellClick += new DataGridViewCellEventHandler(dgvAddAColor_CellClick);
                dgvAddAColor.ReadOnly = false;
            }
            else
            {
                dgvAddAColor.CellClick -= new DataGridViewCellEventHandler(dgvAddAColor_CellClick);
                dgvAddAColor.ReadOnly = true;
            }

            //you not allowed to add/remove colors from the grid
            if (API.UAS.GetAccessLevel(Plugin, "Add/Remove colors") == AccessLevel.FullAccess)
            {
                dgvAddAColor.AllowUserToAddRows = true;
                dgvAddAColor.AllowUserToDeleteRows = true;
                // Full add/remove access still enables saving only when there are changes; without
                // that access saving is always disabled.
                EnableSaveButton();
            }
            else
            {
                dgvAddAColor.AllowUserToAddRows = false;
                dgvAddAColor.AllowUserToDeleteRows = false;
                this.btnSave.Enabled = false;
            }
        }

        /// <summary>
        /// Called when the Machine in the global machine selector has been changed
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">Event args, contains the new machine</param>
        private void m_selector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            //we dont need to worry about GUI control or even Invoke required since we are surrounding it with
            //Invoke below
            MethodInvoker gui = null;
            try
            {
                //since this can be called from another thread we want to make sure
                //that the controls are updated from the main thread

                //Remove screen on startup (so we wont get 2 screens)
                if (gui == null)
                    gui = new MethodInvoker(delegate
                        {
                            this.dgvAddAColor.DataSource = null;
                            this.dgvAddAColor.Columns.Clear();
                        });

                // Invoke blocks until the grid is unbound and its columns are cleared on the GUI
                // thread, so the reload queued by UpdateForm cannot bind before this reset
                // finishes.
                if (e.Machine != _machine)
                    Invoke(gui);

                //only create screen if we have a new machine,ignore if the same
                if (e.Machine != null)
                {

                    // Only a different machine rebuilds the mapping files and reloads the table;
                    // reselecting the same machine keeps any unsaved edits in place.
                    if (_machine != e.Machine)
                    {
                        _machine = e.Machine;
                        // A new MappingFiles object is created per machine, and the form
                        // subscribes to its Changed event.
                        _mappingFiles = new MappingFiles(_machine);
                        _isChanged = false;
                        _mappingFiles.Changed += new EventHandler<MappingFilesChangedEventArgs>(_mappingFiles_Changed);
                        UpdateForm();

                    }
                }
                else //remove the table if the machine has been removed
                {
                    // Clearing the machine also clears the paint process, so btnSave_Click returns
                    // early while no machine is selected.
                    _machine = null;
                    _paint = null;
                    DeleteTable();
                    DataBindAndResizeScreen();
                }

                EnableSaveButton();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Called when a mapping file has changed by someone
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">Event arguments, new/changed mapping file</param>
        void _mappingFiles_Changed(object sender, MappingFilesChangedEventArgs e)
        {
            if (e.MappingFileState == MappingFileState.Created)
            {
                string columnName = AddAColorTableFactory.GetColumnName(e.Cavity, e.Map);
                // The Changed event can arrive off the GUI thread, so the table and grid are only
                // touched inside this marshalled delegate.
                this.BeginInvokeCheckDisposed(delegate()
                {
                    //If we dont have a column for the deposit mapping s, now it
                    //has been updated so we will add it.
                    if (_addAColorTable == null)
                        return;
                    if (!_addAColorTable.Columns.Contains(columnName))
                    {
                        DataColumn column = AddAColorTableFactory.CreateColumn(e.Cavity, e.Map);
                        _addAColorTable.Columns.Add(column);
                    }
                    //Set the initialize value from the material index
                    foreach (DataRow eachRow in _addAColorTable.Rows)
                    {
                        if (eachRow.RowState != DataRowState.Deleted)
                        {
                            // A new or updated mapping starts out mapping each material to itself.
                            // For example, a row with material index 12 gets 12 in the new column.
                            // Deleted rows are skipped because reading their fields throws.
                            int materialIndex = (int)eachRow[AddAColorTableFactory.MATERIAL_INDEX];
                            eachRow[columnName] = materialIndex;

                        }
                    }

                    // The grid columns are rebuilt from the table so the new column gets its
                    // button or pair column type and its tag.
                    dgvAddAColor.Columns.Clear();
                    CreateColumns();
                    dgvAddAColor.DataSource = _addAColorTable;

                    // Adding or removing a column does not change any DataRow state, so GetChanges
                    // would not report it; this flag makes the save button and the closing prompt
                    // see it.
                    _isChanged = true;
                    this.EnableSaveButton();
                });
            }
            else if (e.MappingFileState == MappingFileState.Deleted)
            {
                string columnName = AddAColorTableFactory.GetColumnName(e.Cavity, e.Map);
                this.BeginInvokeCheckDisposed(delegate()
                {
                    //Remove column if mapping file is deleted
                    if (dgvAddAColor.Columns.Contains(columnName))
                    {
                        // Only the grid column is removed here; the data column stays in the
                        // table.
                        dgvAddAColor.Columns.Remove(columnName);
                    }
                    _isChanged = true;
                    //we might have set changes to true so save should be enabled
                    //nothing has changed since last changed but save might be enabled already.
                    this.EnableSaveButton();
                });
            }
        }

        /// <summary>
        /// Remove all old tables
        /// </summary>
        private void DeleteTable()
        {
            if (_addAColorTable != null)
            {
                // Handlers are detached so a dropped table cannot keep calling EnableSaveButton.
                _addAColorTable.RowChanged -= new DataRowChangeEventHandler(m_addAColorTable_RowChanged);
                _addAColorTable.RowDeleted -= new DataRowChangeEventHandler(m_addAColorTable_RowDeleted);
            }
            _addAColorTable = null;
        }

        /// <summary>
        /// Enable save button when we change the GUI
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        void m_addAColorTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            EnableSaveButton();
        }

        /// <summary>
        /// Enable save button if we delete a row
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        void m_addAColorTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            EnableSaveButton();
        }

        /// <summary>
        /// Make the save button clickable if things have changed.
        /// </summary>
        private void EnableSaveButton()
        {
            //dont invoke before handle has been created, could lead to deadlock when handle is created
            if(this.IsDisposed || !IsHandleCreated)
                return;

            // Runs asynchronously on the GUI thread, so the button state reflects the table as it
            // is when the delegate runs, not when this method was called.
            this.BeginInvoke(new MethodInvoker(delegate
            {
                // GetChanges returns null when nothing has changed, so the null check must come
                // before Rows.Count.
                if (_isChanged ||
                    (_addAColorTable != null && _addAColorTable.GetChanges() != null && _addAColorTable.GetChanges().Rows.Count > 0))
                    this.btnSave.Enabled = true;
                else
                    this.btnSave.Enabled = false;
            }));
        }

        /// <summary>
        /// Create the screen and get the data we need for it, done in another thread
        /// </summary>
        private void UpdateForm()
        {
            SetLoadingScreen(true);
            //Screen update in another thread so GUI will get updated faster
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoUpdateFormWork));
        }

        /// <summary>
        /// Update the screen and data
        /// </summary>
        /// <param name="obj">unused</param>
        private void DoUpdateFormWork(object obj)
        {
            IPaint paint = GetPaintProcessFromMachine();
            //no point of doing more things if we do not have a paint process
            if (paint != null && paint.MaterialChange != null)
            {
                // Runs on a thread-pool thread. The table and the column count are assigned here,
                // and the GUI only reads them after DataBindAndResizeScreen marshals back.
                _addAColorTable = AddAColorTableFactory.CreateAddAColorTable(_mappingFiles, paint, out _numberOfColumns);
                _addAColorTable.RowChanged += new DataRowChangeEventHandler(m_addAColorTable_RowChanged);
                _addAColorTable.RowDeleted += new DataRowChangeEventHandler(m_addAColorTable_RowDeleted);
                // Both handlers are attached before binding, so edits made right after loading
                // enable saving.
                DataBindAndResizeScreen();
            }
            else
            {
                // Without a paint process or material change there is nothing to show, but the
                // progress display must still be hidden.
                SetLoadingScreen(false);
            }
        }

        /// <summary>
        /// Get the paint from the machine
        /// </summary>
        /// <returns>The IPaint process</returns>
        private IPaint GetPaintProcessFromMachine()
        {
            if (_machine != null)
            {
                _paint = _machine.GetProcess<IPaint>();
                return _paint;
            }
            else
                return null;
        }

        private delegate void DataBindAndResizeScreenDelegate(DataTable addAColorTable);
        /// <summary>
        /// Configure the screen and databind the data
        /// We need to do that in the GUI thread
        /// </summary>
        private void DataBindAndResizeScreen()
        {
            if (this.InvokeRequired)
            {
                // Called from the worker thread in DoUpdateFormWork, so it re-enters itself on the
                // GUI thread.
                this.BeginInvoke(new MethodInvoker(DataBindAndResizeScreen));
                return;
            }

            if (_addAColorTable == null)
            {
                dgvAddAColor.Columns.Clear();
            }
            else
            {
                CreateColumns();
            }
            dgvAddAColor.DataSource = _addAColorTable;

            // Also runs with a null table, so that clearing the machine rebinds the configuration
            // control as well.
            this.configurationControl.Databind(_mappingFiles, _paint);

            SetLoadingScreen(false);
        }

        /// <summary>
        /// Create all columns
        /// </summary>
        private void CreateColumns()
        {
            dgvAddAColor.Columns.Clear();
            foreach (DataColumn column in _addAColorTable.Columns)
            {
                DataGridViewColumn eColumn = CreateColumn(column);
                dgvAddAColor.Columns.Add(eColumn);
            }
        }

        /// <summary>
        /// Create a new column based on the data column
        /// Get the column type and the tag
        /// </summary>
        /// <param name="column">column to create a column out of</param>
        /// <returns>a new DataGridViewColumn</returns>
        private DataGridViewColumn CreateColumn(DataColumn column)
        {
            DataGridViewColumn newColumn = null;

            // Tagged columns are cavity mappings. Clean-by-color and fill-by-color mappings become
            // button columns that open the selection dialog in dgvAddAColor_CellClick; every other
            // tagged column becomes a material/int pair column.
            if (column is AddAColorDataColumn && ((AddAColorDataColumn)column).Tag != null)
            {
                CavityAndMap cavityAndMap = ((AddAColorDataColumn)column).Tag as CavityAndMap;

                if (cavityAndMap != null)
                {
                    if (cavityAndMap.cavityMaterialMapType == CavityMaterialMapType.CleanByColor ||
                        cavityAndMap.cavityMaterialMapType == CavityMaterialMapType.FillByColor)
                    {
                        //Create the button for the column
                        DataGridViewButtonColumn buttonColumn = new DataGridViewButtonColumn();
                        buttonColumn.DataPropertyName = column.ColumnName;
                        buttonColumn.Name = column.ColumnName;
                        buttonColumn.HeaderText = column.Caption;
                        //Button column steals the tag so we need to put the value in the tag
                        //in the new, button, column
                        buttonColumn.Tag = ((AddAColorDataColumn)column).Tag;
                        newColumn = buttonColumn;
                    }
                    else
                        newColumn = new MaterialIntPairColumn(column);
                }
                else
                    newColumn = new MaterialIntPairColumn(column);

                return newColumn;
            }

            // Untagged int columns get the pair column too; any other type is shown as plain text.
            if (column.DataType == typeof(int))
                newColumn = new MaterialIntPairColumn(column);
            else
            {
                newColumn = new DataGridViewTextBoxColumn();
                newColumn.DataPropertyName = column.ColumnName;
                newColumn.Name = column.ColumnName;
                newColumn.HeaderText = column.Caption;
            }
            return newColumn;
        }

        private delegate void UpdateGUIDelegate(bool value);
        /// <summary>
        /// Show a loading GUI or disable it if we are done doing calculations.
        /// </summary>
        /// <param name="value">Bool, If were are done updating data should be false</param>
        private void SetLoadingScreen(bool value)
        {
            if (value)
                PluginAPI.RobView.API.GUI.ShowProgress("Loading...", Plugin, this);
            else
                PluginAPI.RobView.API.GUI.HideProgress(Plugin);
        }

        /// <summary>
        /// Save all the date to the mapping file.
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // With no paint process nothing was loaded, so there is nothing to save and this
            // returns silently.
            if (_paint == null)
                return;
            if (_addAColorTable == null || _paint.MaterialChange == null)
                throw new Exception("No data to save");

            //don't save if we have not made any changes
            if (HaveChanges())
            {
                // The transaction is opened before writing, so the save to the mapping files is
                // committed as one unit.
                PluginAPI.Replicator.VersionControl.IVersionControlTransaction t = _machine.Controller.Replica.VersionControlCreateTransaction(new PluginAPI.Replicator.IReplica[] { _machine.IPS.Replica });
                //Cancel cell inputs, if not something weird happens like adding not saving 10 and have the real value in the table
                dgvAddAColor.CancelEdit();
                AddAColorTableFactory.SaveAddAColorTable(_mappingFiles, _addAColorTable, _paint);
                t.CommitTransaction();
            }

            // Also reached when there were no changes, so the button and flag are reset either
            // way.
            btnSave.Enabled = false;
            _isChanged = false;
        }

        /// <summary>
        /// Ask user if we should save before quitting without saving
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private void AddAColorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            //if the data table is null we don't have to worry about unsaved data
            if (_addAColorTable != null && HaveChanges())
            {
                // Answering No cancels the close; Yes closes and discards the changes.
                if (MessageBox.Show(Translation.GetString("You will loose all you changes, are you sure you want to close?"), Translation.GetString("Unsaved data"), MessageBoxButtons.YesNo) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Check if we have made any changes to the data table
        /// </summary>
        /// <returns>true if we have made changes</returns>
        private bool HaveChanges()
        {
            // The && binds tighter than ||, so this is true when the flag is set or when the table
            // has pending row changes.
            return _isChanged || (_addAColorTable != null && _addAColorTable.GetChanges() != null) && _addAColorTable.GetChanges().Rows.Count > 0; 
        }

        /// <summary>
        /// clean up and unsubscribe to events when cleaning up
        /// </summary>
        /// <param name="disposing">true if the object should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // These unsubscriptions run even when disposing is false, so the selector and the
            // login event stop calling into a disposed form.
            if (_selector != null)
                _selector.SelectedChangedEvent -= new EventHandler<PluginAPI.PlantStructure.Selectors.MachineSelectorEventArgs>(m_selector_SelectedMachineChangedEvent);

            if (API != null && API.UAS != null)
                API.UAS.OnUserLoginChanged -= new UserLoginChanged(UpdateScreenWithUAS);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Create and lay out the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlAdmin = new System.Windows.Forms.Panel();
            this.configurationControl = new ConfigurationControl2();
            this.dgvAddAColor = new System.Windows.Forms.DataGridView();
            this.toolstrip = new System.Windows.Forms.ToolStrip();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.pnlAdmin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAddAColor)).BeginInit();
            this.toolstrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlAdmin
            // 
            this.pnlAdmin.AutoSize = true;
            this.pnlAdmin.Controls.Add(this.configurationControl);
            this.pnlAdmin.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAdmin.Location = new System.Drawing.Point(0, 0);
            this.pnlAdmin.Name = "pnlAdmin";
            this.pnlAdmin.Size = new System.Drawing.Size(917, 6);
            this.pnlAdmin.TabIndex = 0;
            // 
            // configurationControl
            // 
            this.configurationControl.AutoSize = true;
            this.configurationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.configurationControl.BackColor = System.Drawing.Color.Transparent;
            this.configurationControl.Location = new System.Drawing.Point(0, 0);
            this.configurationControl.Name = "configurationControl";
            this.configurationControl.Size = new System.Drawing.Size(3, 3);
            this.configurationControl.TabIndex = 0;
            // 
            // dgvAddAColor
            // 
            this.dgvAddAColor.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvAddAColor.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAddAColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvAddAColor.Location = new System.Drawing.Point(0, 6);
            this.dgvAddAColor.Name = "dgvAddAColor";
            this.dgvAddAColor.Size = new System.Drawing.Size(917, 485);
            this.dgvAddAColor.TabIndex = 0;
            this.dgvAddAColor.AllowUserToAddRows = false;
            this.dgvAddAColor.AllowUserToDeleteRows = false;
            this.dgvAddAColor.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            // 
            // toolstrip
            // 
            this.toolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSave});
            this.toolstrip.Location = new System.Drawing.Point(0, 6);
            this.toolstrip.Name = "toolstrip";
            this.toolstrip.Size = new System.Drawing.Size(917, 25);
            this.toolstrip.TabIndex = 1;
            this.toolstrip.Text = "toolStrip1";
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Enabled = false;
            this.btnSave.Image = Properties.Resources.floppy_disk32;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(23, 22);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // AddAColorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(917, 491);
            this.Controls.Add(this.toolstrip);
            this.Controls.Add(this.dgvAddAColor);
            this.Controls.Add(this.pnlAdmin);
            this.Name = "AddAColorForm";
            this.Text = "AddAColorForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddAColorForm_FormClosing);
            this.pnlAdmin.ResumeLayout(false);
            this.pnlAdmin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAddAColor)).EndInit();
            this.toolstrip.ResumeLayout(false);
            this.toolstrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Used as reference to ease data binding
    /// </summary>
    public class AddAColorRow
    {
        private PluginAPI.Process.Paint.IMaterial m_material = null;

        private int m_valveNumber;
        private int m_cleanNumber;
        private int m_fillNumber;
        /// <summary>
        /// Holds one brush factor per channel; BrushFactorCh1 to BrushFactorCh4 map to indexes 0 to
        /// 3.
        /// </summary>
        private int[] m_brushFactors = new int[4];

        public AddAColorRow()
        { }

        public AddAColorRow(PluginAPI.Process.Paint.IMaterial material)
        {
            this.m_material = material;
        }

        public string MaterialName
        {
            get
            {
                // MaterialName and MaterialIndex read and write the wrapped material directly, so
                // a row built with the parameterless constructor throws on access.
                return m_material.Alias;
            }
            set
            {
                m_material.Alias = value;
            }
        }

        public int MaterialIndex
        {
            get
            {
                return m_material.Index;
            }
            set
            {
                m_material.Index = value;
            }
        }

        public int C1ValveNumber
        {
            get { return m_valveNumber; }
            set { m_valveNumber = value; }
        }

        public int C1CleanNumber
        {
            get { return m_cleanNumber; }
            set { m_cleanNumber = value; }
        }

        public int C1FillNumber
        {
            get { return m_fillNumber; }
            set { m_fillNumber = value; }
        }

        public int BrushFactorCh1
        {
            get { return m_brushFactors[0]; }
            set { m_brushFactors[0] = value; }
        }

        public int BrushFactorCh2
        {
            get { return m_brushFactors[1]; }
            set { m_brushFactors[1] = value; }
        }

        public int BrushFactorCh3
        {
            get { return m_brushFactors[2]; }
            set { m_brushFactors[2] = value; }
        }

        public int BrushFactorCh4
        {
            get { return m_brushFactors[3]; }
            set { m_brushFactors[3] = value; }
        }
    }

    /// <summary>
    /// Used by dgvAddAColor_CellClick to determine if its a 
    /// clean/fill table or a map to material table
    /// </summary>
    public class CavityAndMap
    {
        /// <summary>
        /// This instance is stored as a grid column's tag and passed to SelectFileDialog.Databind.
        /// </summary>
        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ICavity cavity;
        public CavityMaterialMapType cavityMaterialMapType;
        public CavityAndMap(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            this.cavity = cavity;
            this.cavityMaterialMapType = cavityMaterialMapType;
        }
    }

}
