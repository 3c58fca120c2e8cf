using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GUI;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Model;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
	/// <summary>
	/// Handles the tags in the global server group for the RobView application
	/// </summary>
	public partial class GlobalServerGroupControl : UserControl
	{
		/// <summary>
		/// The previous server id for changing e.g. server id.
		/// </summary>
		private string _oldServerId = string.Empty;
		/// <summary>
		/// All Robview IPlantStructure elements
		/// </summary>
		private IPlantStructure _plantStructure;
		/// <summary>
		/// All tags and servers used for the global data server
		/// </summary>
		private GlobalTaglist _globalTaglist;
		/// <summary>
		/// The SignalTreeView model between global data servers and machines with their data servers with signals
		/// </summary>
		private SignalTreeViewViewModel _signalTreeView;
		/// <summary>
		/// The context menu for the mapping tags
		/// </summary>
		private ContextMenuStrip contextMenu;
		/// <summary>
		/// Used for copying of mapping tags
		/// </summary>
		private ToolStripMenuItem mnuCopy;
		/// <summary>
		/// Used for delete of mapping tags
		/// </summary>
		private ToolStripMenuItem mnuDelete;

		/// <summary>
		/// Initializes a new instance of the <see cref="GlobalServerGroupControl"/> class.
		/// </summary>
		public GlobalServerGroupControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Optional. Inialize stuff when the control is loaded. (Beware! Do not do in InitializeComponent())
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void GlobalServerGroupControl_Load(object sender, EventArgs e)
		{
			if (DesignMode == false)
			{
				_plantStructure = PluginAPI.RobView.API.PlantStructure;
				_globalTaglist = GlobalTaglist.Instance;
				_signalTreeView = new SignalTreeViewViewModel(this, _plantStructure);
				signalTreeView1.DataContext = _signalTreeView;
				// The mapping is loaded before the combo lists are filled, so the lists include
				// the loaded names and ids.
				LoadMapping();
				UpdateSelectionData();
				if (_plantStructure != null)
				{
					_plantStructure.ElementCreated += plantStructure_ElementCreated;
					_plantStructure.ElementRemoved += plantStructure_ElementRemoved;
				}
				// This assumes _plantStructure is not null. The null check above covers only the
				// subscriptions to structure events.
				foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
				{
					machine.ContentChanged += machine_ContentChanged;
				}
				_globalTaglist.OnGlobalMappingErrorCallback += globalTagList_GlobalMappingErrorCallback;
				// The loaded mapping is validated at once, so any errors show as soon as the panel
				// opens.
				_globalTaglist.ValidateGlobalMapping();
				SetContextMenuMappingTagInfo();
			}
		}

		/// <summary>
		/// Translates all texts in the control to selected language
		/// </summary>
		public void Translate()
		{
			this.BeginInvokeCheckDisposed(() =>
			{
				if (_signalTreeView != null)
				{
					foreach (TreeViewItemViewModel item in _signalTreeView.Machines)
					{
						(item as MachineViewModel).Translate();
					}
				}
			});
		}

		/// <summary>
		/// Is called when a machine is created in RobView
		/// </summary>
		/// <param name="element">Created machine element</param>
		private void plantStructure_ElementCreated(IElement element)
		{
			(element as IMachine).ContentChanged += machine_ContentChanged;
		}

		/// <summary>
		/// Is called when a machine is removed in RobView
		/// </summary>
		/// <param name="element">Removed machine element</param>
		private void plantStructure_ElementRemoved(IElement element)
		{
			(element as IMachine).ContentChanged -= machine_ContentChanged;
		}

		/// <summary>
		/// Is called when something changing in a machine (like name changed)
		/// </summary>
		/// <param name="machine">The machine</param>
		private void machine_ContentChanged(IMachine machine)
		{
			if (machine != null)
			{
				UpdateServerNameSelectionData();
				UpdateDescription(machine);
			}
		}

		/// <summary>
		/// Event GlobalServerGroupEdited
		/// </summary>
		public event EventHandler GlobalServerGroupEdited;

		/// <summary>
		/// For calling the GlobalServerGroupEdited event
		/// </summary>
		private void OnGlobalServerGroupEdited()
		{
			if (GlobalServerGroupEdited != null)
			{
				GlobalServerGroupEdited(this, null);
			}
		}

		/// <summary>
		/// Update combobox for selecting computer/server data regarding robots in the cell
		/// </summary>
		private void UpdateSelectionData()
		{
			UpdateServerNameSelectionData();
			UpdateServerId2SelectionData();
			// This runs once, at Load. A second call would add duplicate "Slow" and "Fast" items.
			colUpdateGroup.Items.Add("Slow");
			colUpdateGroup.Items.Add("Fast");
		}

		/// <summary>
		/// Update combobox for selecting computer/server name regarding robots in the cell
		/// </summary>
		private void UpdateServerNameSelectionData()
		{
			List<string> serverNames = new List<string>();
			foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
			{
				serverNames.AddRange(FindServersOnMachine(machine));
			}
			// Values already in the grid are added to the list. Otherwise a loaded name that no
			// machine has would be missing from the combo and raise DataError.
			foreach (DataGridViewRow row in dgvServerInfo.Rows)
			{
				if (row.Cells["colServerName"].Value != null)
				{
					serverNames.Add(row.Cells["colServerName"].Value.ToString());
				}
			}
			// Names are merged without regard to case, so one server spelled two ways shows only
			// once. Existing grid values are kept in the list so loaded cells stay valid combo
			// items.
			serverNames = serverNames.Select(s => s).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
			lock (colServerName)
			{
				colServerName.Items.Clear();
				foreach (string serverName in serverNames)
				{
					colServerName.Items.Add(serverName);
				}
			}
		}

		/// <summary>
		/// Find machine names to be used in server name combobox
		/// </summary>
		/// <param name="machine">The machine</param>
		/// <returns>The machine names</returns>
		private static List<string> FindServersOnMachine(IMachine machine)
		{
			List<string> serverNames = new List<string>();
			if (machine.Controller != null && machine.Controller.DataServer != null)
			{
				serverNames.Add(machine.Controller.DataServer.Name);
			}
			if (machine.IPS != null && machine.IPS.DataServer != null)
			{
				serverNames.Add(machine.IPS.DataServer.Name);
			}
			if (machine.Servers != null)
			{
				foreach (PluginAPI.Servers.IServer server in machine.Servers)
				{
					serverNames.Add(server.Name);
				}
			}
			return serverNames;
		}

		/// <summary>
		/// Update combobox for selecting server id 
		/// </summary>
		private void UpdateServerId2SelectionData()
		{
			List<string> serverIds = new List<string>();
			foreach (DataGridViewRow row in dgvServerInfo.Rows)
			{
				if (row.Cells["colServerId"].Value != null)
				{
					serverIds.Add(row.Cells["colServerId"].Value.ToString());
				}
			}
			// Ids used only by mapping rows are kept as items, so those cells stay valid combo
			// values.
			foreach (DataGridViewRow row in dgvMappingTagInfo.Rows)
			{
				if (row.Cells["colServerId2"].Value != null)
				{
					serverIds.Add(row.Cells["colServerId2"].Value.ToString());
				}
			}
			serverIds = serverIds.Select(s => s).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
			colServerId2.Items.Clear();
			foreach (string serverId in serverIds)
			{
				colServerId2.Items.Add(serverId);
			}
		}

		/// <summary>
		/// Update machine description in dataGridView
		/// </summary>
		/// <param name="machine">The machine</param>
		private void UpdateDescription(IMachine machine)
		{
			List<string> serverNames = FindServersOnMachine(machine);
			string description = MakeDescriptionText(machine);
			foreach (string serverName in serverNames)
			{
				foreach (DataGridViewRow row in dgvServerInfo.Rows)
				{
					ChangeDescription(description, serverName, row);
				}
			}
		}

		/// <summary>
		/// Change the grid table description
		/// </summary>
		/// <param name="description">The description</param>
		/// <param name="serverName">The server name</param>
		/// <param name="row">The grid table row</param>
		private static void ChangeDescription(string description, string serverName, DataGridViewRow row)
		{
			if (row.Cells["colServerName"].Value != null && row.Cells["colServerName"].Value.ToString().Equals(serverName))
			{
				row.Cells["colDescription"].Value = description;
			}
		}

		/// <summary>
		/// Make machine description text
		/// </summary>
		/// <param name="machine">The machine</param>
		/// <returns>The description text</returns>
		private string MakeDescriptionText(IMachine machine)
		{
			return Translation.GetString("MachineName", "Machine name: ") + machine.Name;
		}

		/// <summary>
		/// Make machine description text
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The description text</returns>
		private string MakeDescriptionText(string serverName)
		{
			IMachine machine = FindMachine(serverName);
			if (machine != null)
			{
				return MakeDescriptionText(machine);
			}
			return string.Empty;
		}

		/// <summary>
		/// Add server id combobox item
		/// </summary>
		/// <param name="serverId">The server id</param>
		private void AddServerId2SelectionItem(string serverId)
		{
			colServerId2.Items.Add(serverId);
			UpdateServerId2SelectionData();
		}

		/// <summary>
		/// Remove server id combobox item
		/// </summary>
		/// <param name="serverId">The server id</param>
		private void RemoveServerId2SelectionItem(string serverId)
		{
			colServerId2.Items.Remove(serverId);
			UpdateServerId2SelectionData();
		}

		/// <summary>
		/// Saves the mapping
		/// </summary>
		public void SaveMapping()
		{
			// Old highlights are cleared first, so only messages from the next validation stay
			// visible.
			ClearError();
			// Row numbers are rewritten before saving so that later validation messages, which
			// refer to saved row order, match the Row column.
			UpdateRowNumbers();
			ClearSelected();
			GlobalMapping globalMapping = new GlobalMapping();
			foreach (DataGridViewRow dgvRow in dgvServerInfo.Rows)
			{
				// The new-row placeholder is not saved. Null cells are saved as empty strings.
				if (!dgvRow.IsNewRow)
				{
					ServerInfo serverInfoRow = new ServerInfo(dgvRow.Cells["colServerId"].Value != null ? dgvRow.Cells["colServerId"].Value.ToString() : string.Empty,
					dgvRow.Cells["colServerName"].Value != null ? dgvRow.Cells["colServerName"].Value.ToString() : string.Empty);
					globalMapping.ServerInfos.Add(serverInfoRow);
				}
			}
			foreach (DataGridViewRow dgvRow in dgvMappingTagInfo.Rows)
			{
				if (!dgvRow.IsNewRow)
				{
					MappingTagInfo mappingTagInfoRow = new MappingTagInfo(dgvRow.Cells["colTagName"].Value != null ? dgvRow.Cells["colTagName"].Value.ToString() : string.Empty,
					dgvRow.Cells["colSignal"].Value != null ? dgvRow.Cells["colSignal"].Value.ToString() : string.Empty,
					dgvRow.Cells["colServerId2"].Value != null ? dgvRow.Cells["colServerId2"].Value.ToString() : string.Empty,
					dgvRow.Cells["colUpdateGroup"].Value != null ? dgvRow.Cells["colUpdateGroup"].Value.ToString() : string.Empty);
					globalMapping.MappingTagInfos.Add(mappingTagInfoRow);
				}
			}
			_globalTaglist.Save(globalMapping);
			// The dirty state is reset after saving so the control no longer looks edited.
			ClearEdited();
		}

		/// <summary>
		/// Loads the mapping from file(s)
		/// </summary>
		public void LoadMapping()
		{
			try
			{
				if (_globalTaglist != null)
				{
					GlobalMapping globalMapping = _globalTaglist.Load();
					if (globalMapping != null)
					{
						// Row numbers start at 1, matching the one-based numbers used for error
						// rows.
						int rowCounter = 0;
						foreach (ServerInfo serverInfo in globalMapping.ServerInfos)
						{
							rowCounter++;
							dgvServerInfo.Rows.Add(new object[]{
							rowCounter,
							serverInfo.Id,
							serverInfo.Name,
							MakeDescriptionText(serverInfo.Name)
							});
						}
						rowCounter = 0;
						foreach (MappingTagInfo mappingTagInfo in globalMapping.MappingTagInfos)
						{
							rowCounter++;
							dgvMappingTagInfo.Rows.Add(new object[]{
							rowCounter,
							mappingTagInfo.Name,
							mappingTagInfo.Signal,
							mappingTagInfo.ServerId,
							mappingTagInfo.UpdateGroup
							});
						}
						ClearEdited();
						ClearSelected();
					}
					else
					{
						// A missing file is reported as Info with index -1, which highlights no
						// row.
						globalTagList_GlobalMappingErrorCallback(Severity.Info,
						GlobalTaglist.GlobalMappingTable.None, -1, "Could not find GlobalMapping.xml");
					}
				}
			}
			catch (Exception exception)
			{
				// Load failures are logged rather than thrown, so the panel still opens, possibly
				// with only part of the mapping.
				Logger.Internal.LogException(exception);
			}
		}

		/// <summary>
		/// Validates the mapping tags
		/// </summary>
		public void ValidateMapping()
		{
			ClearError();
			if (_globalTaglist != null)
			{
				_globalTaglist.ValidateGlobalMapping();
			}
		}

		/// <summary>
		/// Clears the mapping tags
		/// </summary>
		public void ClearMapping()
		{
			// Clear does not call ClearSelected or refresh the combo lists, so stale names and ids
			// stay selectable.
			dgvServerInfo.Rows.Clear();
			dgvMappingTagInfo.Rows.Clear();
			ClearError();
			ClearEdited();
		}

		/// <summary>
		/// Find server name on a specific machine
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The machine</returns>
		private IMachine FindMachine(string serverName)
		{
			foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
			{
				if (machine.Controller != null && machine.Controller.DataServer != null && serverName == machine.Controller.DataServer.Name)
				{
					return machine;
				}
				if (machine.IPS != null && machine.IPS.DataServer != null && serverName == machine.IPS.DataServer.Name)
				{
					return machine;
				}
				if (machine.Servers != null)
				{
					foreach (PluginAPI.Servers.IServer server in machine.Servers)
					{
						if (serverName == server.Name)
						{
							return machine;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Find server type (MC, IPS or the server's name)
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The server type</returns>
		private string FindServerType(string serverName)
		{
			foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
			{
				if (machine.Controller != null && machine.Controller.DataServer != null && serverName == machine.Controller.DataServer.Name)
				{
					return "MC";
				}
				if (machine.IPS != null && machine.IPS.DataServer != null && serverName == machine.IPS.DataServer.Name)
				{
					return "IPS";
				}
				if (machine.Servers != null)
				{
					foreach (PluginAPI.Servers.IServer server in machine.Servers)
					{
						if (serverName == server.Name)
						{
							return server.Name;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Used externally for add server name or servers from machine(s) to grid table
		/// </summary>
		/// <param name="serverName">The server name</param>
		internal void AddServer(string serverName)
		{
			FindOrCreateServerId(serverName);
		}

		/// <summary>
		/// Finds or create server id from server name to grid table
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The server id</returns>
		private string FindOrCreateServerId(string serverName)
		{
			// A blank name returns null, and no server row is added.
			if (!string.IsNullOrWhiteSpace(serverName))
			{
				// An existing row is reused only if it has both this exact server name
				// (case-sensitive) and a non-blank id. Otherwise a new row is created.
				string serverId = FindServerId(serverName);
				if (serverId == null)
				{
					ClearSelected();
					serverId = CreateServerId(serverName);
					// The row number uses Rows.Count before the add, which counts the placeholder.
					// With 2 data rows the count is 3, so the new row is numbered 3, one past the
					// last data row.
					dgvServerInfo.Rows.Add(
					new object[]{
					dgvServerInfo.Rows.Count,
					serverId,
					serverName,
					MakeDescriptionText(serverName)
					});
					dgvServerInfo.NotifyCurrentCellDirty(true);
					AddServerId2SelectionItem(serverId);
					// Rows.Count includes the trailing new-row placeholder, so the row just added
					// sits at Count - 2. For example, with 3 data rows plus the placeholder, Count
					// is 4 and the new row is at index 2.
					int rowIndex = dgvServerInfo.Rows.Count - 2;
					SetSelectedAndScroll(dgvServerInfo, rowIndex);
				}
				return serverId;
			}
			return null;
		}

		/// <summary>
		/// Used externally for add signal
		/// </summary>
		/// <param name="signalTag">The signal tag</param>
		internal void AddSignal(string signalTag)
		{
			if (!string.IsNullOrWhiteSpace(signalTag))
			{
				ClearSelected();
				string signal = GetSignalFromTag(signalTag);
				string serverName = GetServerNameFromTag(signalTag);
				string serverId = FindOrCreateServerId(serverName);
				// If serverName is blank, serverId is null, and the tag name becomes "_" followed
				// by the signal.
				string tagName = CreateTagName(serverId, signal);
				dgvMappingTagInfo.Rows.Add(
				new object[]{
				dgvMappingTagInfo.Rows.Count,
				tagName,
				signal,
				serverId,
				"Fast"
				});
				dgvMappingTagInfo.NotifyCurrentCellDirty(true);
				// Same offset as for the server grid: the new-row placeholder is last, so the
				// appended tag row is at Count - 2.
				int rowIndex = dgvMappingTagInfo.Rows.Count - 2;
				SetSelectedAndScroll(dgvMappingTagInfo, rowIndex);
			}
		}

		/// <summary>
		/// Gets server name from string
		/// </summary>
		/// <param name="tag">The tag string</param>
		/// <returns>The server name</returns>
		private string GetServerNameFromTag(string tag)
		{
			// This splits tags of the form "signal@server". Without an '@', IndexOf gives -1, so
			// this returns the whole tag, while GetSignalFromTag throws because Substring(0, -1)
			// is invalid.
			return tag.Substring(tag.IndexOf('@') + 1);
		}

		/// <summary>
		/// Gets signal from string
		/// </summary>
		/// <param name="tag">The tag string</param>
		/// <returns>The signal</returns>
		private string GetSignalFromTag(string tag)
		{
			return tag.Substring(0, tag.IndexOf('@'));
		}

		/// <summary>
		/// Find server id using its server name (the row index in mapping tag system)
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The server id</returns>
		private string FindServerId(string serverName)
		{
			foreach (DataGridViewRow row in dgvServerInfo.Rows)
			{
				if (row.Cells["colServerName"].Value != null && row.Cells["colServerName"].Value.ToString() == serverName
				&& row.Cells["colServerId"].Value != null && !string.IsNullOrWhiteSpace(row.Cells["colServerId"].Value.ToString()))
				{
					return row.Cells["colServerId"].Value.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Create server id using its server name (the row index in mapping tag system)
		/// </summary>
		/// <param name="serverName">The server name</param>
		/// <returns>The server id</returns>
		private string CreateServerId(string serverName)
		{
			// Server ids are built as the machine name followed by "MC", "IPS" or the server's own
			// name. For example, a controller server on machine "R1" gets the id "R1MC". If no
			// machine owns the server name, FindMachine returns null and this throws.
			return FindMachine(serverName).Name + FindServerType(serverName);
		}

		/// <summary>
		/// Create tag name (the row index in mapping tag system)
		/// </summary>
		/// <param name="serverId">The server id</param>
		/// <param name="signal">The signal</param>
		/// <returns>The name</returns>
		private string CreateTagName(string serverId, string signal)
		{
			// For example, server id "R1MC" with signal "Speed" gives "R1MC_Speed".
			return serverId + "_" + signal;
		}

		/// <summary>
		/// Is called when dataGridViewServerInfo data error
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewDataErrorEventArgs</param>
		private void dgvServerInfo_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Cancelling stops the default error dialog. This happens, for example, when a loaded
			// combo value is not in the column's Items.
			e.Cancel = true;
		}

		/// <summary>
		/// Is called when dataGridViewMappingTagInfo data error
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewDataErrorEventArgs</param>
		private void dgvMappingTagInfo_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Is called when dataGridViewServerInfo begin cell editing
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewCellCancelEventArgs</param>
		private void dgvServerInfo_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// The id as it was before editing is remembered, so CellEndEdit can rename references
			// to it in the mapping table.
			if (e.ColumnIndex == dgvServerInfo.Columns.IndexOf(colServerId))
			{
				if (dgvServerInfo.CurrentCell.Value != null)
				{
					_oldServerId = dgvServerInfo.CurrentCell.Value.ToString();
				}
				else
				{
					_oldServerId = string.Empty;
				}
			}
		}

		/// <summary>
		/// Is called when dataGridViewServerInfo end cell editing
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewCellEventArgs</param>
		private void dgvServerInfo_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == dgvServerInfo.Columns.IndexOf(colServerId) && dgvServerInfo.CurrentCell != null)
			{
				string newCurrentValue = string.Empty;
				if (dgvServerInfo.CurrentCell.Value != null)
				{
					newCurrentValue = dgvServerInfo.CurrentCell.Value.ToString();
				}
				foreach (DataGridViewRow row in dgvMappingTagInfo.Rows)
				{
					// Every mapping row that pointed at the old id is moved to the new id. The
					// combo list is rebuilt around each change, so the new value is a valid item
					// when it is assigned. If the old id was empty, rows with an empty id are
					// renamed as well.
					if (row.Cells["colServerId2"].Value != null && row.Cells["colServerId2"].Value.ToString().Equals(_oldServerId))
					{
						RemoveServerId2SelectionItem(_oldServerId);
						row.Cells["colServerId2"].Value = newCurrentValue;
						AddServerId2SelectionItem(newCurrentValue);
					}
				}
			}
		}

		/// <summary>
		/// Is called when dataGridViewServerInfo current cell dirty state changed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void dgvServerInfo_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Committing straight away makes combo box picks take effect at once instead of when
			// focus leaves the cell. This raises CellValueChanged and the edited event.
			if (dgvServerInfo.IsCurrentCellDirty)
			{
				// This fires the cell value changed handler below
				dgvServerInfo.CommitEdit(DataGridViewDataErrorContexts.Commit);
				OnGlobalServerGroupEdited();
			}
		}

		/// <summary>
		/// Is called when dgvMappingTagInfo current cell dirty state changed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void dgvMappingTagInfo_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (dgvMappingTagInfo.IsCurrentCellDirty)
			{
				dgvMappingTagInfo.CommitEdit(DataGridViewDataErrorContexts.Commit);
				OnGlobalServerGroupEdited();
			}
		}

		/// <summary>
		/// Clear edit mode
		/// </summary>
		public void ClearEdited()
		{
			// Passing false resets the dirty flag, so loading or saving does not count as an edit.
			dgvServerInfo.NotifyCurrentCellDirty(false);
			dgvMappingTagInfo.NotifyCurrentCellDirty(false);
		}

		/// <summary>
		/// Is called when dataGridViewServerInfo rows are removed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewRowsRemovedEventArgs</param>
		private void dgvServerInfo_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// Removing rows counts as an edit, so the grid is marked dirty and the edited event
			// can fire.
			dgvServerInfo.NotifyCurrentCellDirty(true);
		}

		/// <summary>
		/// Is called when dataGridViewMappingTagInfo rows are removed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewRowsRemovedEventArgs</param>
		private void dgvMappingTagInfo_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			dgvMappingTagInfo.NotifyCurrentCellDirty(true);
		}

		/// <summary>
		/// Is called in dgvServerInfo cell value changed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DataGridViewCellEventArgs</param>
		private void dgvServerInfo_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex > -1)
			{
				if (e.ColumnIndex == dgvServerInfo.Columns.IndexOf(colServerName))
				{
					// This assumes a server name is present. Clearing the cell to null would throw
					// here.
					string serverName = dgvServerInfo.Rows[e.RowIndex].Cells["colServerName"].Value.ToString();
					string description = MakeDescriptionText(serverName);
					DataGridViewRow row = dgvServerInfo.Rows[e.RowIndex];
					ChangeDescription(description, serverName, row);
				}
			}
		}

		/// <summary>
		/// Set dataGridViewMappingTagInfo right click context menu
		/// </summary>
		private void SetContextMenuMappingTagInfo()
		{
			contextMenu = new ContextMenuStrip();
			mnuCopy = new ToolStripMenuItem();
			mnuDelete = new ToolStripMenuItem();
			contextMenu.Items.AddRange(new ToolStripItem[]{
			mnuCopy,
			mnuDelete});
			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuMappingTagInfoRightClick_Opening);
			mnuCopy.Text = Translation.GetString("mnuCopy.Text", "Copy tags", null);
			mnuCopy.Click += new EventHandler(mnuCopy_Click);
			mnuDelete.Text = Translation.GetString("mnuDelete.Text", "Delete tags", null);
			mnuDelete.Click += new EventHandler(mnuDelete_Click);
			dgvMappingTagInfo.ContextMenuStrip = contextMenu;
		}

		/// <summary>
		/// Is called when msettings context menu is opening
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void contextMenuMappingTagInfoRightClick_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A selection made up only of the new-row placeholder counts as empty, so both Copy
			// and Delete are disabled.
			if ((dgvMappingTagInfo.SelectedRows.Count == 0) || (dgvMappingTagInfo.SelectedRows.Count == 1 && dgvMappingTagInfo.SelectedRows[0].IsNewRow))
			{
				mnuCopy.Enabled = false;
				mnuDelete.Enabled = false;
			}
			else
			{
				mnuCopy.Enabled = AllSelectedServerIdsAreSame();
				mnuDelete.Enabled = true;
			}
		}

		/// <summary>
		/// Check if all selected server ids are same
		/// </summary>
		/// <returns>all is same or not</returns>
		private bool AllSelectedServerIdsAreSame()
		{
			List<string> serverIds = new List<string>();
			foreach (DataGridViewRow serverRow in dgvMappingTagInfo.SelectedRows)
			{
				if (serverRow.Cells["colServerId2"].Value != null)
				{
					serverIds.Add(serverRow.Cells["colServerId2"].Value.ToString());
				}
				else
				{
					// A null server id makes the selection count as mixed, which disables Copy.
					return false;
				}
			}
			// This returns true when nothing is collected. The opening handler disables Copy
			// before this check in the empty case, so that case does not reach here.
			return serverIds.All(x => x == serverIds.First());
		}

		/// <summary>
		/// Is called when mnuCopy is clicked
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void mnuCopy_Click(object sender, EventArgs e)
		{
			CopyTagsDialogue copyTagsDialogue = new CopyTagsDialogue(FindAllowedServerIds());
			copyTagsDialogue.Translate(_plantStructure.GetType().Assembly);
			if (copyTagsDialogue.ShowDialog(this) == DialogResult.OK)
			{
				CopySignals(copyTagsDialogue.SelectedServerId);
			}
			copyTagsDialogue.Dispose();
		}

		/// <summary>
		/// Find allowed server ids to be shown in dialog
		/// </summary>
		/// <returns>List of allowed server ids</returns>
		private List<string> FindAllowedServerIds()
		{
			List<string> ids = new List<string>();
			
			foreach (object id in colServerId2.Items)
			{
				ids.Add(id.ToString());
			}
			// This removes the first selected row's server id from the choices, so tags cannot be
			// copied onto their own server. Copy is enabled only when every selected row has the
			// same server id, so the first row stands for all of them.
			ids.Remove(dgvMappingTagInfo.SelectedRows[0].Cells["colServerId2"].Value.ToString());
			return ids;
		}

		/// <summary>
		/// Copy the selected signals to another server id
		/// </summary>
		/// <param name="toServerId">Server id to copy to</param>
		private void CopySignals(string toServerId)
		{
			if (!string.IsNullOrWhiteSpace(toServerId))
			{
				List<Tuple<string, string, string, string>> signals = new List<Tuple<string, string, string, string>>();
				int prevRowIndex = 0;

				foreach (DataGridViewRow row in dgvMappingTagInfo.SelectedRows)
				{
					string signal = row.Cells["colSignal"].Value != null ? row.Cells["colSignal"].Value.ToString() : string.Empty;
					// Rows with an empty or whitespace signal are skipped, so they are not copied.
					// The selection can therefore produce fewer copies than rows selected.
					if (!string.IsNullOrWhiteSpace(signal))
					{
						string tagName = CreateTagName(toServerId, signal);
						// When a source row has no update group, the copy gets "Fast", the same
						// default that AddSignal uses.
						string updateGroup = row.Cells["colUpdateGroup"].Value != null ? row.Cells["colUpdateGroup"].Value.ToString() : "Fast";
						// SelectedRows does not always come in grid order. A row whose index is
						// lower than the previous one is put at the front, so copies are added
						// roughly in grid order. This compares only with the previously visited
						// row, not with every row collected so far.
						bool insert = row.Index < prevRowIndex ? true : false; 
						prevRowIndex = row.Index;
						if (insert)
						{
							signals.Insert(0, new Tuple<string, string, string, string>(tagName, signal, toServerId, updateGroup));
						}
						else
						{
							signals.Add(new Tuple<string, string, string, string>(tagName, signal, toServerId, updateGroup));
						}
					}
				}

				foreach (Tuple<string, string, string, string> signal in signals)
				{
					dgvMappingTagInfo.Rows.Add(
						new object[]{
					dgvMappingTagInfo.Rows.Count,
					signal.Item1,
					signal.Item2,
					signal.Item3,
					signal.Item4
					});
					dgvMappingTagInfo.NotifyCurrentCellDirty(true);
				}
			}
		}

		/// <summary>
		/// Is called when mnuDelete is clicked
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void mnuDelete_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in dgvMappingTagInfo.SelectedRows)
			{
				// The new-row placeholder cannot be removed, so it is skipped. Each real removal
				// raises RowsRemoved, which marks the grid dirty.
				if (!row.IsNewRow)
				{
					dgvMappingTagInfo.Rows.Remove(row);
				}
			}
		}

		/// <summary>
		/// Is called when error occurs
		/// </summary>
		/// <param name="severity"> severity</param>
		/// <param name="table">table</param>
		/// <param name="index">index</param>
		/// <param name="message">message</param>
		private void globalTagList_GlobalMappingErrorCallback(Severity severity,
		GlobalTaglist.GlobalMappingTable table, int index, string message)
		{
			// The callback can arrive from outside the UI thread, so it is marshalled to the
			// control and checked against disposal first.
			this.BeginInvokeCheckDisposed(() =>
			{
				ListViewItem item = lvErrorMessages.Items.Add(severity.ToString());
				item.SubItems.Add(table.ToString());
				// Validation reports rows zero-based, but the Row columns show one-based numbers.
				// The index is shifted by one so it matches the number shown. An index of -1
				// becomes 0, which no row carries, so no row is highlighted.
				int dgvIndex = index + 1;
				item.SubItems.Add(dgvIndex.ToString());
				item.SubItems.Add(message);
				if (table == GlobalTaglist.GlobalMappingTable.ServerInfo)
				{
					// The match is on the Row column text, not the grid position. The grids can be
					// edited after row numbers were last written, so the highlighted row is the
					// one whose number matches.
					int i = FindDataGridViewIndex(dgvServerInfo.Rows, "colRowServer", dgvIndex.ToString());
					if (i >= 0 && i < dgvServerInfo.RowCount)
					{
						dgvServerInfo.Rows[i].Cells["colRowServer"].Style.BackColor = LevelColor(severity);
						dgvServerInfo.Rows[i].Cells["colRowServer"].ToolTipText = message;
					}
				}
				else if (table == GlobalTaglist.GlobalMappingTable.MappingTagInfo)
				{
					int i = FindDataGridViewIndex(dgvMappingTagInfo.Rows, "colRowTag", dgvIndex.ToString());
					if (i >= 0 && i < dgvMappingTagInfo.RowCount)
					{
						dgvMappingTagInfo.Rows[i].Cells["colRowTag"].Style.BackColor = LevelColor(severity);
						dgvMappingTagInfo.Rows[i].Cells["colRowTag"].ToolTipText = message;
					}
				}
			});
		}

		/// <summary>
		/// Get a color depending on level
		/// </summary>
		/// <param name="severity">severity</param>
		/// <returns>Color</returns>
		private static Color LevelColor(Severity severity)
		{
			Color color;
			switch (severity)
			{
				case PluginAPI.Severity.Info:
					color = Color.LightGray;
					break;
				case PluginAPI.Severity.Warning:
					color = Color.Yellow;
					break;
				case PluginAPI.Severity.Error:
					color = Color.Red;
					break;
				default:
					color = Color.Empty;
					break;
			}

			return color;
		}

		/// <summary>
		/// Is called when ListViewErrorMessages selected index changed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void lvErrorMessages_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lvErrorMessages.SelectedItems.Count > 0)
			{
				ClearSelected();
				ListViewItem.ListViewSubItemCollection subItems = lvErrorMessages.SelectedItems[0].SubItems;
				if (subItems[1].Text == GlobalTaglist.GlobalMappingTable.ServerInfo.ToString())
				{
					int rowIndex = FindDataGridViewIndex(dgvServerInfo.Rows, "colRowServer", subItems[2].Text);
					if (rowIndex != -1)
					{
						dgvServerInfo.Rows[rowIndex].Selected = true;
						dgvServerInfo.FirstDisplayedScrollingRowIndex = rowIndex;
					}
				}
				else if (subItems[1].Text == GlobalTaglist.GlobalMappingTable.MappingTagInfo.ToString())
				{
					int rowIndex = FindDataGridViewIndex(dgvMappingTagInfo.Rows, "colRowTag", subItems[2].Text);
					if (rowIndex != -1)
					{
						dgvMappingTagInfo.Rows[rowIndex].Selected = true;
						dgvMappingTagInfo.FirstDisplayedScrollingRowIndex = rowIndex;
					}
				}
			}
		}

		/// <summary>
		/// Find row index in dataGridView
		/// </summary>
		/// <param name="dgvRows">The datagridview</param>
		/// <param name="column">The column name</param>
		/// <param name="text">The text</param>
		private static int FindDataGridViewIndex(DataGridViewRowCollection dgvRows, string column, string text)
		{
			foreach (DataGridViewRow row in dgvRows)
			{
				if (row.Cells[column].Value != null && row.Cells[column].Value.ToString() == text)
				{
					// This returns the grid position of the first row whose column text matches,
					// or -1 if none does.
					return Convert.ToInt32(row.Index);
				}
			}
			return -1;
		}

		/// <summary>
		/// Set data grid view row selected and scroll
		/// </summary>
		/// <param name="dataGridView">The data grid view</param>
		/// <param name="rowIndex">The row index</param>
		private void SetSelectedAndScroll(DataGridView dataGridView, int rowIndex)
		{
			dataGridView.ClearSelection();
			dataGridView.Rows[rowIndex].Selected = true;
			dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
		}

		/// <summary>
		/// Clear server and tag selection
		/// </summary>
		private void ClearSelected()
		{
			dgvServerInfo.ClearSelection();
			dgvServerInfo.CurrentCell = null;
			dgvMappingTagInfo.ClearSelection();
			dgvMappingTagInfo.CurrentCell = null;
		}

		/// <summary>
		/// Clear error list and its cell's backcolors in server info and mapping tag info
		/// </summary>
		private void ClearError()
		{
			lvErrorMessages.Items.Clear();
			int rowCounter = 0;
			foreach (DataGridViewRow row in dgvServerInfo.Rows)
			{
				rowCounter++;
				if (!row.IsNewRow)
				{
					row.Cells["colRowServer"].Style.BackColor = Color.Empty;
				}
			}
			rowCounter = 0;
			foreach (DataGridViewRow row in dgvMappingTagInfo.Rows)
			{
				rowCounter++;
				if (!row.IsNewRow)
				{
					row.Cells["colRowTag"].Style.BackColor = Color.Empty;
				}
			}
		}

		/// <summary>
		/// Update row number text in server info and mapping tag info
		/// </summary>
		private void UpdateRowNumbers()
		{
			int rowCounter = 0;
			foreach (DataGridViewRow row in dgvServerInfo.Rows)
			{
				rowCounter++;
				if (!row.IsNewRow)
				{
					row.Cells["colRowServer"].Value = rowCounter;
				}
			}
			rowCounter = 0;
			foreach (DataGridViewRow row in dgvMappingTagInfo.Rows)
			{
				rowCounter++;
				if (!row.IsNewRow)
				{
					row.Cells["colRowTag"].Value = rowCounter;
				}
			}
		}

		/// <summary>
		/// Adjust gridColumns with font scale factors
		/// </summary>
		/// <param name="factor">SizeF of factor to multiply the dims to adjust to font scale factors</param>
		public void ScaleListViewColumns(SizeF factor)
		{
			// Only the fixed-width columns are scaled. The fill columns resize themselves.
			this.colRowServer.Width = (int)Math.Round(this.colRowServer.Width * factor.Width);
			this.colRowTag.Width = (int)Math.Round(this.colRowTag.Width * factor.Width);
			this.colUpdateGroup.Width = (int)Math.Round(this.colUpdateGroup.Width * factor.Width);
			this.colTable.Width = (int)Math.Round(this.colTable.Width * factor.Width);
			this.colErrorRow.Width = (int)Math.Round(this.colErrorRow.Width * factor.Width);
		}

		/// <summary>
		/// Used to assure proper code execution on destruction.
		/// </summary>
		/// <param name="disposing">A boolean value signaling if managed resources should be released.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Machine subscriptions are removed only from machines that exist now. Handlers on
			// machines that left without an ElementRemoved event stay attached.
			if (_plantStructure != null)
			{
				_plantStructure.ElementCreated -= plantStructure_ElementCreated;
				_plantStructure.ElementRemoved -= plantStructure_ElementRemoved;
				foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
				{
					machine.ContentChanged -= machine_ContentChanged;
				}
			}
			if (_signalTreeView != null)
			{
				_signalTreeView.Dispose();
			}
			if (_globalTaglist != null)
			{
				_globalTaglist.OnGlobalMappingErrorCallback -= globalTagList_GlobalMappingErrorCallback;
			}
			base.Dispose(disposing);
		}
	}
}
