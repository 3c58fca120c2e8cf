/*
 * A Windows Forms user control for managing the shared UASBase: it lists users and groups, and
 * lets an operator add, remove and edit them, turn UAS off, and set automatic logout. A mouse-down
 * in either list records the item under the cursor and enables the matching buttons; the
 * context-menu popups read that same recorded item. Most edits go through theUASBase and then call
 * SaveConfig, and UpdateGUI rebuilds both lists from the base's collections. The static members
 * keep a single login dialog that is reused across calls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	public class UASControl : System.Windows.Forms.UserControl, ICustomTranslation
	{
		// reference to the low level UAS API's
		private static UASBase mUASBase = PluginAPI.RobView.API.UAS as UASBase;

		private System.Windows.Forms.GroupBox grpGroups;
		private System.Windows.Forms.Button btnRemoveGroup;
		private System.Windows.Forms.Button btnAddGroup;
		/// <summary>
		/// The item under the last mouse-down in lvUsers, or null when that click hit empty space.
		/// The popup and remove handlers check it alongside the ListView selection.
		/// </summary>
		private System.Windows.Forms.ListViewItem mSelectedUserItem = null;
		private System.Windows.Forms.ListViewItem mSelectedGroupItem = null;
		private System.Windows.Forms.GroupBox grpUsers;
		private System.Windows.Forms.Button btnRemoveUser;
		private System.Windows.Forms.Button btnAddUser;
		private System.Windows.Forms.ListView lvGroups;
		private System.Windows.Forms.ListView lvUsers;
		private System.Windows.Forms.Button btnPropertyGroup;
		private System.Windows.Forms.Button btnPropertyUser;
		private System.Windows.Forms.ContextMenu ctxUsersMenu;
		private System.Windows.Forms.ContextMenu ctxGroupsMenu;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuAddUser;
		private System.Windows.Forms.MenuItem menuRemoveUser;
		private System.Windows.Forms.MenuItem menuUserProperties;
		private System.Windows.Forms.MenuItem menuAddGroup;
		private System.Windows.Forms.MenuItem menuRemoveGroup;
		private System.Windows.Forms.MenuItem menuGroupProperties;
		private System.Windows.Forms.CheckBox chkUASDisable;
		private System.Windows.Forms.Button btnAdminProperties;
		private System.Windows.Forms.ColumnHeader colGroupDescription;
		private System.Windows.Forms.ColumnHeader colGroupLocked;
		private System.Windows.Forms.ColumnHeader colGroupName;
		private System.Windows.Forms.ColumnHeader colUserLanguage;
		private System.Windows.Forms.ColumnHeader colUserLocked;
		private System.Windows.Forms.ColumnHeader colUserName;
		private System.Windows.Forms.ColumnHeader colUserDescription;
		private System.Windows.Forms.CheckBox chkAutoLogout;
		private System.Windows.Forms.Button btnSetAutoLogoutTime;
		private System.Windows.Forms.TextBox txtAutoLogoutTime;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Within this file, Login returns only LoggedIn, Failed or LoggedOut.
		/// </summary>
		public enum LoginResult
		{
			Nothing,
			LoggedIn,
			LoggedOut,
			Failed,
			Canceled
		};

		public UASControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Nothing is recorded as selected yet, so the per-item actions start disabled until a
			// mouse-down lands on an item.
			btnPropertyUser.Enabled = false;
			btnPropertyGroup.Enabled = false;
			btnRemoveUser.Enabled = false;
			btnRemoveGroup.Enabled = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "Administrators",
            "Full Access (built-in group)"}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Developers");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Operators");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Maintenance");
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem(new string[] {
            "Alex",
            "Alex Sample",
            "Superuser"}, -1);
            this.grpGroups = new System.Windows.Forms.GroupBox();
            this.btnPropertyGroup = new System.Windows.Forms.Button();
            this.btnRemoveGroup = new System.Windows.Forms.Button();
            this.btnAddGroup = new System.Windows.Forms.Button();
            this.lvGroups = new System.Windows.Forms.ListView();
            this.colGroupName = new System.Windows.Forms.ColumnHeader();
            this.colGroupDescription = new System.Windows.Forms.ColumnHeader();
            this.colGroupLocked = new System.Windows.Forms.ColumnHeader();
            this.ctxGroupsMenu = new System.Windows.Forms.ContextMenu();
            this.menuAddGroup = new System.Windows.Forms.MenuItem();
            this.menuRemoveGroup = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuGroupProperties = new System.Windows.Forms.MenuItem();
            this.grpUsers = new System.Windows.Forms.GroupBox();
            this.btnPropertyUser = new System.Windows.Forms.Button();
            this.btnRemoveUser = new System.Windows.Forms.Button();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.lvUsers = new System.Windows.Forms.ListView();
            this.colUserName = new System.Windows.Forms.ColumnHeader();
            this.colUserDescription = new System.Windows.Forms.ColumnHeader();
            this.colUserLanguage = new System.Windows.Forms.ColumnHeader();
            this.colUserLocked = new System.Windows.Forms.ColumnHeader();
            this.ctxUsersMenu = new System.Windows.Forms.ContextMenu();
            this.menuAddUser = new System.Windows.Forms.MenuItem();
            this.menuRemoveUser = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuUserProperties = new System.Windows.Forms.MenuItem();
            this.chkUASDisable = new System.Windows.Forms.CheckBox();
            this.btnAdminProperties = new System.Windows.Forms.Button();
            this.chkAutoLogout = new System.Windows.Forms.CheckBox();
            this.btnSetAutoLogoutTime = new System.Windows.Forms.Button();
            this.txtAutoLogoutTime = new System.Windows.Forms.TextBox();
            this.grpGroups.SuspendLayout();
            this.grpUsers.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpGroups
            // 
            this.grpGroups.Controls.Add(this.btnPropertyGroup);
            this.grpGroups.Controls.Add(this.btnRemoveGroup);
            this.grpGroups.Controls.Add(this.btnAddGroup);
            this.grpGroups.Controls.Add(this.lvGroups);
            this.grpGroups.Location = new System.Drawing.Point(8, 208);
            this.grpGroups.Name = "grpGroups";
            this.grpGroups.Size = new System.Drawing.Size(680, 183);
            this.grpGroups.TabIndex = 10;
            this.grpGroups.TabStop = false;
            this.grpGroups.Text = "Groups:";
            // 
            // btnPropertyGroup
            // 
            this.btnPropertyGroup.Location = new System.Drawing.Point(576, 66);
            this.btnPropertyGroup.Name = "btnPropertyGroup";
            this.btnPropertyGroup.Size = new System.Drawing.Size(88, 24);
            this.btnPropertyGroup.TabIndex = 6;
            this.btnPropertyGroup.Text = "Properties...";
            this.btnPropertyGroup.Click += new System.EventHandler(this.OnGroupPropertiesClick);
            // 
            // btnRemoveGroup
            // 
            this.btnRemoveGroup.Location = new System.Drawing.Point(576, 130);
            this.btnRemoveGroup.Name = "btnRemoveGroup";
            this.btnRemoveGroup.Size = new System.Drawing.Size(88, 24);
            this.btnRemoveGroup.TabIndex = 4;
            this.btnRemoveGroup.Text = "Remove";
            this.btnRemoveGroup.Click += new System.EventHandler(this.OnRemoveGroup);
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.Location = new System.Drawing.Point(576, 98);
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.Size = new System.Drawing.Size(88, 24);
            this.btnAddGroup.TabIndex = 3;
            this.btnAddGroup.Text = "Add...";
            this.btnAddGroup.Click += new System.EventHandler(this.OnAddGroup);
            // 
            // lvGroups
            // 
            this.lvGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colGroupName,
            this.colGroupDescription,
            this.colGroupLocked});
            this.lvGroups.ContextMenu = this.ctxGroupsMenu;
            this.lvGroups.FullRowSelect = true;
            this.lvGroups.GridLines = true;
            this.lvGroups.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4});
            this.lvGroups.Location = new System.Drawing.Point(16, 24);
            this.lvGroups.Name = "lvGroups";
            this.lvGroups.Size = new System.Drawing.Size(544, 129);
            this.lvGroups.TabIndex = 0;
            this.lvGroups.UseCompatibleStateImageBehavior = false;
            this.lvGroups.View = System.Windows.Forms.View.Details;
            this.lvGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvGroups_MouseDown);
            // 
            // colGroupName
            // 
            this.colGroupName.Name = "colGroupName";
            this.colGroupName.Text = "Name";
            this.colGroupName.Width = 174;
            // 
            // colGroupDescription
            // 
            this.colGroupDescription.Name = "colGroupDescription";
            this.colGroupDescription.Text = "Description";
            this.colGroupDescription.Width = 314;
            // 
            // colGroupLocked
            // 
            this.colGroupLocked.Name = "colGroupLocked";
            this.colGroupLocked.Text = "Locked";
            this.colGroupLocked.Width = 49;
            // 
            // ctxGroupsMenu
            // 
            this.ctxGroupsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddGroup,
            this.menuRemoveGroup,
            this.menuItem7,
            this.menuGroupProperties});
            this.ctxGroupsMenu.Popup += new System.EventHandler(this.ctxGroupsMenu_Popup);
            // 
            // menuAddGroup
            // 
            this.menuAddGroup.Index = 0;
            this.menuAddGroup.Text = "Add...";
            this.menuAddGroup.Click += new System.EventHandler(this.OnAddGroup);
            // 
            // menuRemoveGroup
            // 
            this.menuRemoveGroup.Index = 1;
            this.menuRemoveGroup.Text = "Remove";
            this.menuRemoveGroup.Click += new System.EventHandler(this.OnRemoveGroup);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            this.menuItem7.Text = "-";
            // 
            // menuGroupProperties
            // 
            this.menuGroupProperties.Index = 3;
            this.menuGroupProperties.Text = "Properties...";
            this.menuGroupProperties.Click += new System.EventHandler(this.OnGroupPropertiesClick);
            // 
            // grpUsers
            // 
            this.grpUsers.Controls.Add(this.btnPropertyUser);
            this.grpUsers.Controls.Add(this.btnRemoveUser);
            this.grpUsers.Controls.Add(this.btnAddUser);
            this.grpUsers.Controls.Add(this.lvUsers);
            this.grpUsers.Location = new System.Drawing.Point(8, 8);
            this.grpUsers.Name = "grpUsers";
            this.grpUsers.Size = new System.Drawing.Size(680, 189);
            this.grpUsers.TabIndex = 9;
            this.grpUsers.TabStop = false;
            this.grpUsers.Text = "Users:";
            // 
            // btnPropertyUser
            // 
            this.btnPropertyUser.Location = new System.Drawing.Point(576, 67);
            this.btnPropertyUser.Name = "btnPropertyUser";
            this.btnPropertyUser.Size = new System.Drawing.Size(88, 24);
            this.btnPropertyUser.TabIndex = 5;
            this.btnPropertyUser.Text = "Properties...";
            this.btnPropertyUser.Click += new System.EventHandler(this.OnUserPropertiesClick);
            // 
            // btnRemoveUser
            // 
            this.btnRemoveUser.Location = new System.Drawing.Point(576, 129);
            this.btnRemoveUser.Name = "btnRemoveUser";
            this.btnRemoveUser.Size = new System.Drawing.Size(88, 24);
            this.btnRemoveUser.TabIndex = 4;
            this.btnRemoveUser.Text = "Remove";
            this.btnRemoveUser.Click += new System.EventHandler(this.OnRemoveUser);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Location = new System.Drawing.Point(576, 97);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(88, 24);
            this.btnAddUser.TabIndex = 3;
            this.btnAddUser.Text = "Add...";
            this.btnAddUser.Click += new System.EventHandler(this.OnAddUser);
            // 
            // lvUsers
            // 
            this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colUserName,
            this.colUserDescription,
            this.colUserLanguage,
            this.colUserLocked});
            this.lvUsers.ContextMenu = this.ctxUsersMenu;
            this.lvUsers.FullRowSelect = true;
            this.lvUsers.GridLines = true;
            this.lvUsers.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem5});
            this.lvUsers.Location = new System.Drawing.Point(16, 24);
            this.lvUsers.Name = "lvUsers";
            this.lvUsers.Size = new System.Drawing.Size(544, 130);
            this.lvUsers.TabIndex = 0;
            this.lvUsers.UseCompatibleStateImageBehavior = false;
            this.lvUsers.View = System.Windows.Forms.View.Details;
            this.lvUsers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvUsers_MouseDown);
            // 
            // colUserName
            // 
            this.colUserName.Name = "colUserName";
            this.colUserName.Text = "Name";
            this.colUserName.Width = 174;
            // 
            // colUserDescription
            // 
            this.colUserDescription.Name = "colUserDescription";
            this.colUserDescription.Text = "Description";
            this.colUserDescription.Width = 232;
            // 
            // colUserLanguage
            // 
            this.colUserLanguage.Name = "colUserLanguage";
            this.colUserLanguage.Text = "Language";
            this.colUserLanguage.Width = 82;
            // 
            // colUserLocked
            // 
            this.colUserLocked.Name = "colUserLocked";
            this.colUserLocked.Text = "Locked";
            this.colUserLocked.Width = 50;
            // 
            // ctxUsersMenu
            // 
            this.ctxUsersMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddUser,
            this.menuRemoveUser,
            this.menuItem4,
            this.menuUserProperties});
            this.ctxUsersMenu.Popup += new System.EventHandler(this.ctxUsersMenu_Popup);
            // 
            // menuAddUser
            // 
            this.menuAddUser.Index = 0;
            this.menuAddUser.Text = "Add..";
            this.menuAddUser.Click += new System.EventHandler(this.OnAddUser);
            // 
            // menuRemoveUser
            // 
            this.menuRemoveUser.Index = 1;
            this.menuRemoveUser.Text = "Remove";
            this.menuRemoveUser.Click += new System.EventHandler(this.OnRemoveUser);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "-";
            // 
            // menuUserProperties
            // 
            this.menuUserProperties.Index = 3;
            this.menuUserProperties.Text = "Properties...";
            this.menuUserProperties.Click += new System.EventHandler(this.OnUserPropertiesClick);
            // 
            // chkUASDisable
            // 
            this.chkUASDisable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkUASDisable.AutoSize = true;
            this.chkUASDisable.Location = new System.Drawing.Point(8, 470);
            this.chkUASDisable.Name = "chkUASDisable";
            this.chkUASDisable.Size = new System.Drawing.Size(86, 17);
            this.chkUASDisable.TabIndex = 11;
            this.chkUASDisable.Text = "Disable UAS";
            this.chkUASDisable.UseVisualStyleBackColor = true;
            this.chkUASDisable.CheckedChanged += new System.EventHandler(this.chkUASDisable_CheckedChanged);
            // 
            // btnAdminProperties
            // 
            this.btnAdminProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdminProperties.Location = new System.Drawing.Point(537, 457);
            this.btnAdminProperties.Name = "btnAdminProperties";
            this.btnAdminProperties.Size = new System.Drawing.Size(213, 30);
            this.btnAdminProperties.TabIndex = 12;
            this.btnAdminProperties.Text = "Administrator Properties...";
            this.btnAdminProperties.UseVisualStyleBackColor = true;
            this.btnAdminProperties.Click += new System.EventHandler(this.btnAdminProperties_Click);
            // 
            // chkAutoLogout
            // 
            this.chkAutoLogout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAutoLogout.AutoSize = true;
            this.chkAutoLogout.Checked = true;
            this.chkAutoLogout.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoLogout.Location = new System.Drawing.Point(8, 442);
            this.chkAutoLogout.Name = "chkAutoLogout";
            this.chkAutoLogout.Size = new System.Drawing.Size(105, 17);
            this.chkAutoLogout.TabIndex = 13;
            this.chkAutoLogout.Text = "Automatic logout";
            this.chkAutoLogout.UseVisualStyleBackColor = true;
            this.chkAutoLogout.CheckedChanged += new System.EventHandler(this.chkAutoLogout_CheckedChanged);
            // 
            // btnSetAutoLogoutTime
            // 
            this.btnSetAutoLogoutTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetAutoLogoutTime.Location = new System.Drawing.Point(220, 438);
            this.btnSetAutoLogoutTime.Name = "btnSetAutoLogoutTime";
            this.btnSetAutoLogoutTime.Size = new System.Drawing.Size(144, 23);
            this.btnSetAutoLogoutTime.TabIndex = 14;
            this.btnSetAutoLogoutTime.Text = "Set Auto Logout Time";
            this.btnSetAutoLogoutTime.UseVisualStyleBackColor = true;
            this.btnSetAutoLogoutTime.Click += new System.EventHandler(this.btnSetAutoLogoutTime_Click);
            // 
            // txtAutoLogoutTime
            // 
            this.txtAutoLogoutTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtAutoLogoutTime.Location = new System.Drawing.Point(136, 440);
            this.txtAutoLogoutTime.MaxLength = 4;
            this.txtAutoLogoutTime.Name = "txtAutoLogoutTime";
            this.txtAutoLogoutTime.Size = new System.Drawing.Size(49, 20);
            this.txtAutoLogoutTime.TabIndex = 15;
            this.txtAutoLogoutTime.Text = "10";
            this.txtAutoLogoutTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Controls.Add(this.txtAutoLogoutTime);
            this.Controls.Add(this.btnSetAutoLogoutTime);
            this.Controls.Add(this.chkAutoLogout);
            this.Controls.Add(this.btnAdminProperties);
            this.Controls.Add(this.chkUASDisable);
            this.Controls.Add(this.grpGroups);
            this.Controls.Add(this.grpUsers);
            this.Name = "UASControl";
            this.Size = new System.Drawing.Size(758, 490);
            this.Load += new System.EventHandler(this.OnLoad);
            this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this.grpGroups.ResumeLayout(false);
            this.grpUsers.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

		private void OnSizeChanged(object sender, System.EventArgs e)
		{
			// sender is this control. At the designer size of 758x490 the work area is 738x450, so
			// grpUsers is 728x225 and lvUsers is 728-40-88=600 wide and 195 high. The user buttons
			// then get Y values 191, 157 and 123, stacked upward from the list's bottom edge, and
			// grpGroups starts at Y 245 with a size of 728x185. The bottom checkboxes and buttons
			// are not moved here; they rely on their anchors.
			Size size = new Size (((Control)sender).Width - 20, ((Control)sender).Height - 40);

			grpUsers.Location = new Point (10, 10);
			grpUsers.Size = new Size (size.Width - 10, size.Height/2);

			lvUsers.Size = new Size (grpUsers.Width - 40 - btnAddUser.Width, grpUsers.Height - 30);
			lvUsers.Location = new Point (10, 20);

			btnAddUser.Location = new Point (lvUsers.Width + 20, lvUsers.Height + lvUsers.Location.Y - btnAddUser.Height);
			btnRemoveUser.Location = new Point (lvUsers.Width + 20, btnAddUser.Location.Y - btnAddUser.Height - 10);
			btnPropertyUser.Location = new Point (lvUsers.Width + 20, btnRemoveUser.Location.Y - btnAddUser.Height - 10);

			grpGroups.Location = new Point (10, grpUsers.Location.Y + grpUsers.Height + 10);
			grpGroups.Size = new Size (grpUsers.Width, grpUsers.Height - 40);

			lvGroups.Size = new Size (grpGroups.Width - 40 - btnAddGroup.Width, grpGroups.Height - 30);
			lvGroups.Location = new Point (10, 20);

			btnAddGroup.Location = new Point (lvGroups.Width + 20, lvGroups.Height + lvGroups.Location.Y - btnAddGroup.Height);
			btnRemoveGroup.Location = new Point (lvGroups.Width + 20, btnAddGroup.Location.Y - btnAddGroup.Height - 10);
			btnPropertyGroup.Location = new Point (lvGroups.Width + 20, btnRemoveGroup.Location.Y - btnAddGroup.Height - 10);
		}

		private void OnUserPropertiesClick(object sender, System.EventArgs e)
		{
			ShowUserProperties();
		}

		private void OnGroupPropertiesClick(object sender, System.EventArgs e)
		{
			ShowGroupProperties();
		}

		private void lvUsers_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Pressing on empty space clears this and disables both buttons.
			mSelectedUserItem = lvUsers.GetItemAt (e.X,e.Y);
			if (mSelectedUserItem == null) {
				btnPropertyUser.Enabled = false;
				btnRemoveUser.Enabled = false;
			}
			else {
				btnPropertyUser.Enabled = true;
				btnRemoveUser.Enabled = true;
			}
		}

		/// <summary>
		/// Mirrors lvUsers_MouseDown: a click on empty space clears the recorded group and disables
		/// its buttons.
		/// </summary>
		private void lvGroups_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSelectedGroupItem = lvGroups.GetItemAt (e.X,e.Y);
			if (mSelectedGroupItem == null) {
				btnPropertyGroup.Enabled = false;
				btnRemoveGroup.Enabled = false;
			}
			else {
				btnPropertyGroup.Enabled = true;
				btnRemoveGroup.Enabled = true;
			}
		}

		private void ctxUsersMenu_Popup(object sender, System.EventArgs e)
		{
			// Uses the item recorded by the mouse-down rather than the ListView selection, so a
			// right-click on empty space disables Remove and Properties.
			if (mSelectedUserItem == null) {
				menuUserProperties.Enabled = false;
				menuRemoveUser.Enabled = false;
			}
			else {
				menuUserProperties.Enabled = true;
				menuRemoveUser.Enabled = true;
			}
		}

		private void ctxGroupsMenu_Popup(object sender, System.EventArgs e)
		{
			if (mSelectedGroupItem == null) {
				menuGroupProperties.Enabled = false;
				menuRemoveGroup.Enabled = false;
			}
			else {
				menuGroupProperties.Enabled = true;
				menuRemoveGroup.Enabled = true;
			}
		}

		private void OnRemoveUser(object sender, System.EventArgs e)
		{
			// Both a recorded item and a ListView selection are required. The name comes from the
			// first selected row's Name column, and nothing happens if no user has that name.
			if (mSelectedUserItem == null || lvUsers.SelectedItems.Count == 0) {
				return;
			}
			string userName = lvUsers.SelectedItems [0].Text;
			User user = theUASBase.Users.FindUserByName (userName);
			if (user != null) {
				string message = string.Format (Translation.GetString ("Are you sure you want to delete the user named: {0} ?", "Are you sure you want to delete the user named: {0} ?"), userName);
				string question = Translation.GetString ("Delete Users...", "Delete Users...");
				if (MessageBox.Show (message, question, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
					// Only on Yes is the user removed, the config saved and the lists rebuilt.
					theUASBase.RemoveUser (ref user);
					theUASBase.SaveConfig ();
					UpdateGUI ();
				}
			}
		}

		private void OnRemoveGroup(object sender, System.EventArgs e)
		{
			// Same guard and flow as OnRemoveUser, applied to groups.
			if (mSelectedGroupItem == null || lvGroups.SelectedItems.Count == 0) {
				return;
			}
			string groupName = lvGroups.SelectedItems [0].Text;
			Group group = theUASBase.Groups.FindGroupByName (groupName);
			if (group != null) {
				string message = string.Format (Translation.GetString ("Are you sure you want to delete the group named: {0} ?", "Are you sure you want to delete the group named: {0} ?"), groupName);
				string question = Translation.GetString ("Delete Groups...", "Delete Groups...");
				if (MessageBox.Show (message, question, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
					theUASBase.RemoveGroup (ref group);
					theUASBase.SaveConfig ();
					UpdateGUI ();
				}
			}
		}

		private void OnAddUser(object sender, System.EventArgs e)
		{
			// The dialog is translated with this assembly's resources before it is shown. The
			// lists are rebuilt after it closes whatever its result, and no SaveConfig is called
			// here.
			Form dlgNewUser = new NewUser ();
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), dlgNewUser, null);
			dlgNewUser.ShowDialog ();
			UpdateGUI ();
		}

		private void OnAddGroup(object sender, System.EventArgs e)
		{
			Form dlgNewGroup = new NewGroup ();
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), dlgNewGroup, null);
			dlgNewGroup.ShowDialog ();
			UpdateGUI ();
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			// In the designer the sample rows from InitializeComponent stay as they are and
			// theUASBase is not read.
			if (!DesignMode) {
				UpdateGUI ();
			}
		}

		private void ShowUserProperties()
		{
			// Shared by the button and the context-menu item, and keyed on the ListView selection
			// rather than the recorded item. After the dialog closes, the lists are refreshed and
			// then the config is saved.
			if (lvUsers.SelectedItems.Count == 0) {
				return;
			}
			Form dlgNewGroup = new UserProperties (lvUsers.SelectedItems [0].Text);
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), dlgNewGroup, null);
			dlgNewGroup.ShowDialog ();
			UpdateGUI ();
			theUASBase.SaveConfig ();
		}

		private void ShowGroupProperties()
		{
			if (lvGroups.SelectedItems.Count == 0) {
				return;
			}
			Form dlgNewGroup = new GroupProperties (lvGroups.SelectedItems [0].Text);
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), dlgNewGroup, null);
			dlgNewGroup.ShowDialog ();
			UpdateGUI ();
			theUASBase.SaveConfig ();
		}

		internal void UpdateGUI()
		{
			// Both lists are rebuilt from scratch. The sub-items must be added in column order:
			// Name, Description, Language, Locked.
			lvUsers.Items.Clear ();
			lvGroups.Items.Clear ();

			foreach (User user in theUASBase.Users) {
				ListViewItem item = lvUsers.Items.Add (user.Name);
				item.SubItems.Add (user.Description);
				item.SubItems.Add (user.Language);
				item.SubItems.Add (user.Locked.ToString ());
			}

			foreach (Group group in theUASBase.Groups) {
				ListViewItem item = lvGroups.Items.Add (group.Name);
				item.SubItems.Add (group.Description);
				item.SubItems.Add (group.Locked.ToString ());
			}

			// Set UAS check box
			chkUASDisable.Checked = !theUASBase.UASEnabled;

			// Auto logout
			chkAutoLogout.Checked = mUASBase.AutoLogout;
			txtAutoLogoutTime.Text = mUASBase.AutoLogoutTime.ToString();
		}

		#region Static methods
		/// <summary>
		/// Created lazily on the first Login and kept afterwards, so every static call works on
		/// this one dialog.
		/// </summary>
		private static UserLogin _dlgLogin = null;

		public static bool IsLoginScreenVisible()
		{
			return _dlgLogin != null && _dlgLogin.Visible;
		}

		public static LoginResult ShowLogin ()
		{
			return Login ();
		}

		public static void HideLogin()
		{
			if (_dlgLogin!=null && _dlgLogin.Visible) {
				_dlgLogin.Hide();
			}
		}

        private static LoginResult Login()
		{
			// Unlike the other dialogs, this one is translated with a null assembly argument.
			if (_dlgLogin == null) {
				_dlgLogin = new UserLogin ();	// this dialog need to be translated
				Translation.TranslateGUI (null, _dlgLogin, null);
			}

			// Clear resets the reused dialog so the previous attempt's input does not carry over.
			_dlgLogin.Clear ();
			_dlgLogin.Focus ();

			LoginResult ret = LoginResult.LoggedOut;

			// ShowDialog blocks until the dialog closes. OK passes the credentials to
			// theUASBase.Login, giving LoggedIn or Failed; any other close gives LoggedOut.
			if (_dlgLogin.ShowDialog () == DialogResult.OK)
				ret = theUASBase.Login (_dlgLogin.UserName, _dlgLogin.Password) ? LoginResult.LoggedIn : LoginResult.Failed;

			return ret;
		}
		#endregion

		/// <summary>
		/// Returns the same static field as mUASBase; the code uses both names for it.
		/// </summary>
		public static UASBase theUASBase {
			get { return mUASBase; }
		}

		#region UAS Base
        private void chkUASDisable_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox means "disabled", so its state is inverted. Saving and logging happen
			// only when this differs from the current setting, which keeps programmatic sets from
			// UpdateGUI silent.
			bool uasEnabled = !((CheckBox)sender).Checked;
			if (theUASBase.UASEnabled != uasEnabled) {
				theUASBase.UASEnabled = uasEnabled;
				theUASBase.SaveConfig ();

				// Write to event log
				if(uasEnabled)
					DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogInformationMessage("UAS", "UAS is enabled");
				else
					DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogInformationMessage("UAS", "UAS is disabled");
			}
		}

		private void btnAdminProperties_Click(object sender, System.EventArgs e)
		{
			// The admin dialog is shown modally, with no list refresh or save afterwards.
			Form dlgAdminProperties = new AdminProperties ();
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), dlgAdminProperties, null);
			dlgAdminProperties.ShowDialog ();
		}
		#endregion

		#region ICustomTranslation Members

		public void OnTranslation(string language)
		{
			// The language argument is not used; the whole control is retranslated from its own
			// assembly.
			Translation.TranslateGUI (Assembly.GetAssembly (this.GetType ()), this, null);
		}

		#endregion

		private void chkAutoLogout_CheckedChanged(object sender, System.EventArgs e)
		{
			// The setting is written and saved immediately. The time box and its button are
			// enabled only while auto logout is on.
			mUASBase.AutoLogout = chkAutoLogout.Checked;
			txtAutoLogoutTime.Enabled = btnSetAutoLogoutTime.Enabled = chkAutoLogout.Checked;
			theUASBase.SaveConfig();
		}

		private void btnSetAutoLogoutTime_Click(object sender, System.EventArgs e)
		{
			int autoLogoutTime;
			// Text that does not parse is ignored silently and the old value stays. MaxLength 4
			// caps the input, so "9999" is the largest value and "-999" can still parse; zero and
			// negative values are stored as given.
			if (!Int32.TryParse(txtAutoLogoutTime.Text, out autoLogoutTime))
				return;
			mUASBase.AutoLogoutTime = autoLogoutTime;
			theUASBase.SaveConfig();
		}
	}
}
