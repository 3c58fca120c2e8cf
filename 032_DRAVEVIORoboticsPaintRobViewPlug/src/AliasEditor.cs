/*
 * Edits the alias mappings of the machine picked in the plant machine selector, using a combo box
 * of mapping files and a grid of index/alias rows. OnPluginInit defers Init, which hooks
 * user-login and selector events. A machine change runs LoadMappingFiles. Choosing a mapping runs
 * FillMappings, which for "Program" mappings also pulls per-program segments from the paint
 * process. Edits colour cells and enable Save, and CheckCellValidation writes ErrorText that
 * HaveErrors uses to block saving. Save rewrites the mapping (and segments) in one version-control
 * transaction, and the m_ChangedByMe flags keep the resulting change events from being offered
 * back as outside changes.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin {
    [PluginInfo("Alias Editor", "Editors", 
		"masks24.png", "drawing_utensils32.png", DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes.Vendors.None)]
	[PluginIcon("Alias Editor", "Alias Editor", "masks32.png")]

    [UASFunction("Update", "Allow users to update alias files")]
	public partial class AliasEditor : PluginBase {
		#region Private Members

		//Selector
		private IMachineSelector m_MachineSelector;
		/// <summary>
		/// Machine whose mappings are shown; while it is null the grid and the delete button stay
		/// disabled, and its ProcessCreated event is subscribed only while it is active.
		/// </summary>
		private IMachine m_ActiveMachine = null;
		/// <summary>
		/// Mapping currently shown in the grid; only this mapping has the MappingChanged handler
		/// attached, and Save writes only to it.
		/// </summary>
		private IMapping m_ActiveMappingFile = null;

		//Others
		private bool m_ChangedByMe = false;
		/// <summary>
		/// Set by Save only when the segments file is written; cleared by the next segments change
		/// event or by ReloadChangedMappingFile.
		/// </summary>
		private bool m_ChangedByMeSegments = false;
		/// <summary>
		/// Mapping that raised the last outside change; a reload is offered only when its Type
		/// equals the active mapping's Type, and it is reset after every check.
		/// </summary>
		private IMapping m_LastChangedMappingFile = null;
		/// <summary>
		/// Filled by FillMappings only for "Program" mappings and null otherwise, so the segments
		/// code paths are skipped for other mapping types.
		/// </summary>
		private IProgramSegmentsMapping m_ProgramSegmentsMapping = null;

		/// <summary>
		/// True only when the user has FullAccess to the "Update" function; any lower access level
		/// leaves it false.
		/// </summary>
		bool m_haveUpdateRights = false;
		/// <summary>
		/// Set when a Segments cell is edited or while Save walks the rows of a "Program" mapping;
		/// reset after each save.
		/// </summary>
		private bool saveProgramSegmentsMapping = false;

		#endregion

		#region Constructor

		public AliasEditor() {
			// EnableButtons returns early until the window handle exists, so the real enabling
			// comes later when Init calls UpdateUASAccess.
			InitializeComponent();
			this.EnableButtons();
			this.FormClosing += new FormClosingEventHandler(AliasEditor_FormClosing);
			this.dgvAlias.CellValidating += (new DataGridViewCellValidatingEventHandler(this.dgvAlias_CellValidating));
		}
		#endregion

		/// <summary>
		/// The enabled Save button serves as the unsaved-changes marker; answering No cancels the
		/// close.
		/// </summary>
		void AliasEditor_FormClosing(object sender, FormClosingEventArgs e) {
			if (this.tsbSave.Enabled && (MessageBox.Show("Are you sure you want to close?", "Unsaved data", MessageBoxButtons.YesNo) == DialogResult.No)) {
				e.Cancel = true;
			}
		}

		#region Plugin Framework Events

		/// <summary>
		/// If Keydown event is 'CTRL + S', execute save
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey(Keys keyData) {
			// Ctrl+S saves only while Save is enabled, and the key is still passed on to the base
			// handling.
			switch (keyData) {
				case (Keys.S | Keys.Control):
					if (tsbSave.Enabled) {
						tsbSave_Click(this, EventArgs.Empty);
					}
					break;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnPluginInit() {
			// Init is posted with BeginInvoke so that it runs on the UI thread after plug-in
			// initialisation has returned.
			this.Plugin.Menu = toolStrip1;
			BeginInvoke((MethodInvoker)this.Init);
		}

		// User has changed
		private void UAS_OnUserLoginChanged() {
			UpdateUASAccess();
		}

		/// <summary>
		/// Check UAS permissions to update files
		/// </summary>
		private void UpdateUASAccess() {
			// Check for update UAS
			if (base.API.UAS.GetAccessLevel(this.Plugin, "Update") == AccessLevel.FullAccess) {
				// Only FullAccess grants update rights.
				m_haveUpdateRights = true;
			} else {
				m_haveUpdateRights = false;
			}
			this.EnableButtons();
		}

		/// <summary>
		/// Enable/disable UI controls depending on UAS
		/// </summary>
		private void EnableButtons() {
			
			// BeginInvoke needs a created handle, so a disposed or not yet shown form is left as
			// it is.
			if (this.IsDisposed || !this.IsHandleCreated) {
				return;
			}

            // The value is taken when the call is made and captured by the delegate, so later
            // field changes do not alter this update.
            bool enableControls = m_haveUpdateRights && m_ActiveMachine != null;
			this.BeginInvoke((MethodInvoker)delegate() { 
				// Save is reset to disabled whatever the rights are, so each rights or machine
				// change also clears the unsaved marker.
				tsbSave.Enabled = false;
                tsbDeleteAliasEntry.Enabled = enableControls;
				dgvAlias.Enabled = enableControls;
			});
		}

		private void Init() {
			// This subscription is removed again in Dispose.
			base.API.UAS.OnUserLoginChanged += new UserLoginChanged(UAS_OnUserLoginChanged);

			// Set UAS rights
			UpdateUASAccess();

			// Create and initialize the machine selector
			m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
			// The handler is called once by hand with the current selection, so the editor starts
			// on the machine already chosen in the selector.
			m_MachineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);

			// This will ensure that the unit selected in the machine selector gets selected in this tool.
			m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected));
		}

		/// <summary>
		/// Update texts to the new language
		/// </summary>
		/// <param name="language"></param>
		public override void OnTranslation(string language) {
			base.OnTranslation(language);

			this.BeginInvokeCheckDisposed(delegate { 
				tsbSave.Text = Translation.GetString("Save", "Save");
				this.tsbDeleteAliasEntry.Text = Translation.GetString("Delete", "Delete");
				this.toolStripLabel1.Text = Translation.GetString("Mapping Files:", "Mapping Files");
			});
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// This is where we do most of the work. When the machine changes, we have to look for
		/// new mapping files and update the contents of the UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e) {

			// See if we have to unregister the events from previous machine
			if (m_ActiveMachine != null) {
				// A new delegate instance still removes the earlier handler, because delegate
				// equality compares target and method.
				m_ActiveMachine.ProcessCreated -= new ContentChange<IMachine, IProcess>(m_ActiveMachine_ProcessCreated);
			}

			// Set the new machine
			m_ActiveMachine = e.Machine;

			// The mappings are loaded before the buttons are updated, and the new ProcessCreated
			// subscription is added only afterwards.
			LoadMappingFiles();
			EnableButtons();

			// Register for new process events
			if (m_ActiveMachine != null) {
				m_ActiveMachine.ProcessCreated += new ContentChange<IMachine, IProcess>(m_ActiveMachine_ProcessCreated);
			}

		}

		/// <summary>
		/// If the paint-process is created later on, allow to load mapping files when a new process
		/// is created
		/// </summary>
		/// <param name="element"></param>
		/// <param name="content"></param>
		void m_ActiveMachine_ProcessCreated(IMachine element, IProcess content) {
			// The list is rebuilt only when it is empty, for example when the paint process did
			// not exist at the last load; a filled list is left alone.
			if (this.cbMappings.Items.Count == 0) {
				LoadMappingFiles();
			}
		}

		private void LoadMappingFiles() {
			// When called off the UI thread, the method posts itself to the UI thread and returns.
			if (this.InvokeRequired) {
				BeginInvoke((MethodInvoker)this.LoadMappingFiles);
				return;
			}

			try {
				cbMappings.Enabled = true;	

				// Clear data
				cbMappings.Items.Clear();
				// With no machine, the combo box and the grid end up empty.
				if (m_ActiveMachine == null) {
					dgvAlias.Rows.Clear();
					return;
				}


				// Collect differnt alias files
				IPaint paint = m_ActiveMachine.GetProcess<IPaint>();
				if (paint != null) {
					// If several mappings share a Type, only the first one is listed; later ones
					// of the same type are ignored.
					foreach (IMapping mapping in paint.AliasMapping) {
						// One entry per mapping type: the first mapping of a type is kept.
						if (!cbMappings.Items.Cast<IMapping>().Any(m => m.Type == mapping.Type)) {
							cbMappings.Items.Add(mapping);
						}
					}
				}

				// If we have active alias files, jump to first
				if (cbMappings.Items.Count > 0) {
					cbMappings.SelectedIndex = 0;
				} else {
					// With no mapping files, FillMappings with a null mapping clears the grid and
					// drops the segments subscription.
					m_ActiveMappingFile = null;
					FillMappings();
				}
				// Freshly loaded data counts as unmodified.
				tsbSave.Enabled = false;
			} catch (Exception exp) {
				Internal.LogException(exp);
			}
		}

		#region Form elements events

		/// <summary>
		/// VALIDATE DGV ROW 
		/// </summary>
		private void CheckCellValidation() {
			// For each column, each row's value is compared with the values of all other rows.
			// Cells in edit mode use their typed text, which is parsed to int when the stored
			// value is not a string. Only the cell in edit mode can get a duplicate error, and the
			// error texts of all other cells are cleared.
			try {
				foreach (string columnName in new string[] { "Index", "Alias" }) {
					foreach (DataGridViewRow row in this.dgvAlias.Rows) {
						// Clearing first means an error remains only while its conflict still
						// exists.
						row.Cells[columnName].ErrorText = ""; // reset in all cases
						ArrayList list = new ArrayList();
						foreach (DataGridViewRow temp in dgvAlias.Rows) {
							if (temp.Index != row.Index) {
								if (temp.Cells[columnName].Value != null) {
									object val = temp.Cells[columnName].Value;
									if (temp.Cells[columnName].IsInEditMode) {
										try {
											if (temp.Cells[columnName].Value.GetType() == typeof(string)) {
												val = temp.Cells[columnName].EditedFormattedValue;
											} else {
												// If parsing fails, the exception is logged and the
												// stored value is used for the comparison.
												val = int.Parse(temp.Cells[columnName].EditedFormattedValue.ToString());
											}
										} catch (Exception exp) {
											Internal.LogException(exp);
										}
									}
									// Empty strings are not collected, so blank cells never count
									// as duplicates.
									if (!(val.GetType() == typeof(string) && val.ToString().Length == 0)) {
										list.Add(val);
									}
								}
							}
						}

						object rowVal = row.Cells[columnName].Value;
						if (rowVal != null && row.Cells[columnName].IsInEditMode) {
							try {
								if (row.Cells[columnName].Value.GetType() == typeof(string)) {
									rowVal = row.Cells[columnName].EditedFormattedValue;
								} else {
									rowVal = int.Parse(row.Cells[columnName].EditedFormattedValue.ToString());
								}
							} catch (Exception exp) {
								Internal.LogException(exp);
							}

							// ArrayList.Contains uses Equals, so a typed "5" parsed to int 5
							// matches a stored int 5. Example: rows with Index 1 and 2; if row 2
							// is edited to "1", its value is 1, the list holds {1}, and the cell
							// gets the error "Index allready exist".
							if (list.Contains(rowVal)) {
								row.Cells[columnName].ErrorText = columnName + Translation.GetString(" allready exist");
							}
						}

						// A row with an alias, or with alias text being typed, but no index is
						// flagged on its Index cell.
						if (row.Cells["Index"].Value == null) {
							if (row.Cells["Alias"].Value != null || row.Cells["Alias"].EditedFormattedValue.ToString() != "") {
								row.Cells["Index"].ErrorText = Translation.GetString("All rows must have a index");
							}
						}
					}
				}
			} catch (Exception exp) {
				Internal.LogException(exp);
			}
		}

		/// <summary>
		/// Per cell validation
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dgvAlias_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
			// The whole grid is rechecked on every cell validation; e.Cancel is never set, so the
			// user can leave an invalid cell, and the error only stops the save.
			CheckCellValidation();
		}

		/// <summary>
		/// CHECK IF ANY ERROR IN DATAGRIDVIEW
		/// </summary>
		/// <returns></returns>
		private bool HaveErrors() {
			// Any ErrorText left in either column blocks saving.
			foreach (DataGridViewRow row in dgvAlias.Rows) {
				if (row.Cells["Index"].ErrorText != "") { return true; }
				if (row.Cells["Alias"].ErrorText != "") { return true; }
			}
			return false;
		}

		/// <summary>
		/// Save all alias mappings to mapping files on controller
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tsbSave_Click(object sender, EventArgs e) {
			// The save is refused with a warning while any cell still has an error.
			if (HaveErrors()) {
				Operator.LogWarningMessage(true, Translation.GetString("Alias Edior"), 
											     Translation.GetString("Error in table, save is not possible. All cells with error need to be fixed before a save is allowed"));
			} else {
				Save();
			}
		}

		private void Save() {
			if (m_ActiveMappingFile != null) {
				// Clear current values
				if (m_ProgramSegmentsMapping != null) {
					// Both files are cleared and rebuilt from the grid, so rows deleted from the
					// grid disappear from the files.
					m_ProgramSegmentsMapping.Clear();
				}
				m_ActiveMappingFile.Clear();

				// Load new values
				foreach (DataGridViewRow row in dgvAlias.Rows) {
					// The last row is skipped because it is taken to be the grid's empty new-entry
					// row.
					if (row.Index < dgvAlias.RowCount - 1) {
						DataGridViewCell cellValue = row.Cells["Alias"];
						DataGridViewCell cellIndex = row.Cells["Index"];
						DataGridViewCell cellSegment = row.Cells["Segments"];

						// Rows without both an alias and an index are not written to the mapping.
						if ((cellValue != null) && (cellValue.Value != null)  && (cellIndex != null) && (cellIndex.Value != null)) {
							// The first row with an index wins; later rows with the same index are
							// reported and left out.
							if (m_ActiveMappingFile.ContainsKey(Convert.ToInt32(cellIndex.Value))) {
								Operator.LogWarningMessage(true, "Alias Editor", "Index:{0} have been duplicated in the table", Convert.ToInt32(cellIndex.Value));
							} else {
								m_ActiveMappingFile.Add(Convert.ToInt32(cellIndex.Value), cellValue.Value.ToString());
							}
						}

						// Save the segments
						if ((m_ActiveMappingFile.Type.CompareTo("Program") == 0) && (m_ProgramSegmentsMapping != null)) {
							string segments = cellSegment.Value != null ? cellSegment.Value.ToString() : null;
							// Empty segments are not stored, and since the segments map was
							// cleared, such programs end up with no segments entry.
							if ((segments != null) && (segments != "")) {
								IProgramSegments segmentItem = m_ProgramSegmentsMapping[Convert.ToInt32(cellIndex.Value)];
								if (segmentItem == null) {
									segmentItem = m_ProgramSegmentsMapping.New(Convert.ToInt32(cellIndex.Value));
								}
								// Line breaks and tabs are stripped, so multi-line text is stored
								// as one line: "1,2\r\n" becomes "1,2".
								segmentItem.Segments = segments.Replace("\r", "").Replace("\t", "").Replace("\n", "");
							}
							// Set for every row of a "Program" mapping, so its segments file is
							// written whenever that mapping is saved.
							saveProgramSegmentsMapping = true;
						}
					}
				}

				// The flags are set before the Save calls so that the MappingChanged events
				// raised by this plug-in's own write are swallowed, not offered back to the user
				// as an outside change. The segments flag is set only when that file is written.
				m_ChangedByMe = true;
				// The segments flag is copied only now, after the row loop has decided whether the
				// segments file is written.
				m_ChangedByMeSegments = saveProgramSegmentsMapping;

				// The segments file and the mapping are saved inside one version-control
				// transaction, which is committed after both Save calls.
				var tran = m_ActiveMachine.Controller.Replica.VersionControlCreateTransaction();
				if(saveProgramSegmentsMapping) {
					m_ProgramSegmentsMapping.Save();
				}
				m_ActiveMappingFile.Save();
				tran.CommitTransaction();
				// Every cell is reset to the default colour after saving.
				MarkAllModified(false);
				tsbSave.Enabled = false;
				saveProgramSegmentsMapping = false;
			}
		}

		private void cbMappings_SelectedIndexChanged(object sender, EventArgs e) {
			IMapping mapping = cbMappings.SelectedItem as IMapping;

			if (m_ActiveMappingFile != null) {
				// The handler is detached from the old mapping first, so only the mapping that is
				// shown reports changes.
				m_ActiveMappingFile.MappingChanged -= new MappingChangedDelegate(m_ActiveMappingFile_MappingChanged);
			}
			m_ActiveMappingFile = mapping;

			if (m_ActiveMappingFile != null) {
				DataGridViewColumn columnSegments = dgvAlias.Columns["Segments"];
				if (columnSegments != null) {
					// The Segments and Browse columns are shown only for mappings whose Type is
					// "Program", ignoring case.
					columnSegments.Visible = string.Compare(m_ActiveMappingFile.Type, "Program", true) == 0;
				}

				DataGridViewColumn columnBrowse = dgvAlias.Columns["Browse"];
				if (columnBrowse != null) {
					columnBrowse.Visible = string.Compare(m_ActiveMappingFile.Type, "Program", true) == 0;
				}

				m_ActiveMappingFile.MappingChanged += new MappingChangedDelegate(m_ActiveMappingFile_MappingChanged);
			}
			FillMappings();
            tsbSave.Enabled = false;
        }

		private void FillMappings() {
			// When called off the UI thread, the method posts itself to the UI thread and returns;
			// all grid work runs on the UI thread.
			if (this.InvokeRequired) {
				BeginInvoke((MethodInvoker)this.FillMappings);
				return;
			}

			dgvAlias.Rows.Clear();

			if (m_ProgramSegmentsMapping != null) {
				m_ProgramSegmentsMapping.MappingChanged -= new EventHandler(m_ProgramSegmentsMapping_MappingChanged);
			}
			// The segments subscription is dropped on every refill and taken up again below only
			// for "Program" mappings.
			m_ProgramSegmentsMapping = null;

			if (m_ActiveMappingFile == null) {
				return;
			}

			if (m_ActiveMappingFile.Type.CompareTo("Program") == 0) {
				// In case of mapping program we have to try to attempt to recover the segmentation
				IPaint paint = m_ActiveMachine.GetProcess<IPaint>();
				if (paint != null) {
					// Try to get hold of the program segments mapping, register for change events
					m_ProgramSegmentsMapping = paint.ProgramSegmentsMapping;
					if (m_ProgramSegmentsMapping != null) {
						m_ProgramSegmentsMapping.MappingChanged += new EventHandler(m_ProgramSegmentsMapping_MappingChanged);
					}
				}
				// For "Program" mappings there is one row per program of the paint process, with
				// the alias looked up by the program index.
				foreach (IProgram item in paint.Programs) {
					string segments = GetSegments(item.Index);
					// GetSegments gives "" for a program without an entry and null when there is
					// no segments mapping.
					dgvAlias.Rows.Add(item.Index, m_ActiveMappingFile[item.Index], segments);
				}
			} else {
				foreach (KeyValuePair<int, string> oneMapping in m_ActiveMappingFile) {
					dgvAlias.Rows.Add(oneMapping.Key, oneMapping.Value);
				}
			}
			// Validation runs after the refill so that loaded duplicates are flagged right away.
			CheckCellValidation();
		}

		void m_ProgramSegmentsMapping_MappingChanged(object sender, EventArgs e) {
			// Segment changes matter only while a "Program" mapping is shown.
			if (m_ActiveMappingFile.Type.Equals("Program", StringComparison.InvariantCultureIgnoreCase)) {
				// The segments event after this plug-in's own save clears m_ChangedByMeSegments.
				if (m_ChangedByMeSegments == true) {
					// The first segments event after this plug-in's own save is swallowed once,
					// and the flag is cleared.
					m_ChangedByMeSegments = false;
					return;
				} else {
					m_LastChangedMappingFile = m_ActiveMappingFile;
					ReloadChangedMappingFile();
				}
			}
		}

		/// <summary>
		/// Returns "" when the segments mapping has no entry for the program, and null when there
		/// is no segments mapping at all.
		/// </summary>
		private string GetSegments(int programIndex) {
			if (m_ProgramSegmentsMapping != null) {
				if (m_ProgramSegmentsMapping[programIndex] == null) {
					return "";
				}
				return (m_ProgramSegmentsMapping[programIndex]).Segments;
			}
			return null;
		}

		private void MarkModified(DataGridViewCell cell, bool modified) {
			// Edited cells are drawn blue; the default grid colour marks unchanged ones.
			cell.Style.ForeColor = modified ? Color.Blue : dgvAlias.DefaultCellStyle.ForeColor;
		}

		private void MarkAllModified(bool modified) {
			// Every cell is reset to the default colour.
			foreach (DataGridViewRow row in this.dgvAlias.Rows) {
				foreach (DataGridViewCell cell in row.Cells) {
					MarkModified(cell, false);
				}
			}
		}

		void m_ActiveMappingFile_MappingChanged(IMapping sender) {
			// The first mapping change after an own save is swallowed, and the flag is cleared;
			// later changes trigger the reload prompt.
			if (m_ChangedByMe == true) {
				m_ChangedByMe = false;
				return;
			} else {
				m_LastChangedMappingFile = sender;
				ReloadChangedMappingFile();
			}
		}

		private void dgvAlias_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			// Return on column or row headers.
			if ((e.RowIndex < 0) || (e.ColumnIndex < 0)) {
				return;
			}

			// Enable save
			tsbSave.Enabled = true;
			// Editing a Segments cell marks the segments file for writing on the next save.
			if (dgvAlias.Columns[e.ColumnIndex].Name == "Segments") {
				saveProgramSegmentsMapping = true;
			}

			// highlight the updated values
			DataGridViewRow row = dgvAlias.Rows[e.RowIndex];
			if (row != null) {
				DataGridViewCell cell = row.Cells[e.ColumnIndex];
				if (cell != null) {
					MarkModified(cell, true);
				}
			}

		}

		/// <summary>
		/// Mapping file might have changed. Event handler when RobView takes focus
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AliasEditor_VisibleChanged(object sender, EventArgs e) {
			// Becoming visible is the point where a pending outside change gets offered for
			// reload.
			ReloadChangedMappingFile();
		}

		private void ReloadChangedMappingFile() {
			try {
				if (this.InvokeRequired) {
					BeginInvoke((MethodInvoker)this.ReloadChangedMappingFile);
					return;
				}

				// The prompt waits while the form is hidden or an own-save flag is still set, and
				// m_LastChangedMappingFile is kept so a later call can still show it.
				if (base.Visible && !m_ChangedByMe && !m_ChangedByMeSegments) {
					// Mappings are matched by Type, not by reference, because the changed mapping
					// object may be a different instance.
					if (m_ActiveMappingFile != null && m_LastChangedMappingFile != null && m_ActiveMappingFile.Type.CompareTo(m_LastChangedMappingFile.Type) == 0) {
						string messageText = string.Format(Translation.GetString("Mapping File ({0}) has changed.\nDo you want to reload ?", "Mapping File ({0}) has changed.\nDo you want to reload ?"), m_ActiveMappingFile.Type);
						string messageTitle = Translation.GetString("Mapping File has changed", "Mapping File has changed");
						if (MessageBox.Show(messageText, messageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
							FillMappings();
						}
					}
					// The state is cleared whatever the user answered, so each change is offered
					// only once.
					m_LastChangedMappingFile = null;
					m_ChangedByMe = false;
					m_ChangedByMeSegments = false;
				}
			} catch (Exception exp) {
				Internal.LogException(exp);
			}
		}

		private void dgvAlias_CellClick(object sender, DataGridViewCellEventArgs e) {
			// A click in column index 3 of a data row opens the segments dialog only for program
			// indices below 200. For example, index 150 opens it, while index 200 or an empty
			// index logs the information message instead.
			if ((e.ColumnIndex == 3) && (e.RowIndex > -1)) {
				if (dgvAlias["Index", e.RowIndex].Value != null && Convert.ToInt32(dgvAlias["Index", e.RowIndex].Value) < 200) {
					if ((e.ColumnIndex == 3) && (e.RowIndex >= 0)) {
						ShowEditSegmentsForm(e.RowIndex);
					}
				} else {
					Operator.LogInformationMessage(true, Translation.GetString("Alias Editor"), 
														 Translation.GetString("Segments is not allowed on program index larger than 200"));
				}
			}
		}

		private void ShowEditSegmentsForm(int rowIndex) {

			// The new-entry row has no program yet, so no dialog is shown for it.
			if (dgvAlias.Rows[rowIndex].IsNewRow) {
				return;
			}

			// Get the current list of copyable programs from the datagridview table
			string programList = dgvAlias.Rows[rowIndex].Cells["Segments"].Value != null
				? dgvAlias.Rows[rowIndex].Cells["Segments"].Value.ToString()
				: null;

			// The dialog starts from the row's current segments text (or null), and on OK its
			// result replaces the Segments cell value.
			EditSegmentsForm form = new EditSegmentsForm(programList, m_ActiveMachine);

			if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				DataGridViewCell programNumberCell = dgvAlias.Rows[rowIndex].Cells["Index"];
				DataGridViewCell copyableProgCell = dgvAlias.Rows[rowIndex].Cells["Segments"];
				copyableProgCell.Value = form.Segments;
			}
		}

		private void tsbDeleteAliasEntry_Click(object sender, EventArgs e) {
			// The new-entry row cannot be removed; any other deletion only reaches the file on the
			// next Save, so Save is enabled.
			if (!dgvAlias.CurrentRow.IsNewRow) {
				dgvAlias.Rows.Remove(dgvAlias.CurrentRow);
				tsbSave.Enabled = true;
			}
		}

		#endregion

		#endregion

		#region IDisposable Members

		/// <summary>
		/// The handlers added to the machine, the selector and UAS are removed so these objects
		/// stop calling into the disposed editor.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Unregister for process created events
			if (m_ActiveMachine != null) {
				m_ActiveMachine.ProcessCreated -= new ContentChange<IMachine, IProcess>(m_ActiveMachine_ProcessCreated);
			}

			if (m_MachineSelector != null) {
				m_MachineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);
			}

			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
			// The UAS handler is removed after base disposal.
			base.API.UAS.OnUserLoginChanged -= new UserLoginChanged(UAS_OnUserLoginChanged);
		}

		#endregion


	}
}
