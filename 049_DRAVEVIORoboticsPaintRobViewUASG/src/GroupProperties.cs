/*
 * Edits one group of the shared user-access base held in UASControl.theUASBase: its members, its
 * locked flag and its access level per product function. OnLoad fills the group combo, the user
 * list and the product/function tree, and preselects the group whose name was passed in. Picking a
 * group runs UpdateGUI, which rebuilds the member and access lists from that Group object. Every
 * edit from a menu item, button or the check box changes the selected Group directly and then
 * calls UpdateGUI, so OK only closes the form. The lists hold plain names, and each action turns
 * them back into objects by looking the names up in the base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	public class GroupProperties : Form
	{
    /// <summary>
    /// Group name compared with Group.Name in OnLoad; if nothing matches, no group is selected and
    /// the member and access lists stay empty until one is picked.
    /// </summary>
    private string m_strGroupSelectionName;

		private GroupBox grpGroup;
		private GroupBox grpMembers;
		private ColumnHeader colUser;
		private ColumnHeader colDescription;
		private GroupBox grpAccess;
		private ListView lvAccess;
		private ColumnHeader colProduct;
		private ColumnHeader colFunction;
		private ColumnHeader colAccess;
		private ContextMenu ctxAccessMenu;
		private MenuItem menuItem4;
		private MenuItem menuItem5;
		private MenuItem menuItem6;
		private MenuItem menuChangeAccess;
		private GroupBox grpUsers;
		private ColumnHeader colAvailableUsers;
		private Button btnOK;
		private GroupBox grpFunctions;
		private TreeView trvFunctions;
		private ContextMenu ctxAvailableFunctionsMenu;
		private MenuItem menuAddFunction;
		private ListView lvAvailableUsers;
		private ContextMenu ctxAvailableUsersMenu;
		private MenuItem menuAddUser;
		private TextBox txtGroupDescription;
		private ComboBox cmbGroups;
		private ListView lvMembers;
		private ContextMenu ctxMembersMenu;
		private MenuItem menuRemoveUser;
    private CheckBox checkLocked;
    private Button btnRemoveMember;
    private Button btnAddMember;
    private Button btnRemoveAccess;
    private Button btnAddAccess;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The name is only read in OnLoad, which runs when the form is shown, so storing it after
		/// InitializeComponent is early enough.
		/// </summary>
		public GroupProperties(string strGroupSelectionName)
			{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
      m_strGroupSelectionName = strGroupSelectionName;
			}

		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if (components != null) 
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		#region Windows Form Designer generated code
		/// <summary>
		/// The tree nodes built here only fill the designer view, since OnLoad clears trvFunctions
		/// before adding the real products.
		/// </summary>
		private void InitializeComponent()
			{
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node2");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node3");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Func1");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("RobView", new System.Windows.Forms.TreeNode[] {
            treeNode3});
            this.grpGroup = new System.Windows.Forms.GroupBox();
            this.checkLocked = new System.Windows.Forms.CheckBox();
            this.grpFunctions = new System.Windows.Forms.GroupBox();
            this.trvFunctions = new System.Windows.Forms.TreeView();
            this.ctxAvailableFunctionsMenu = new System.Windows.Forms.ContextMenu();
            this.menuAddFunction = new System.Windows.Forms.MenuItem();
            this.btnOK = new System.Windows.Forms.Button();
            this.grpUsers = new System.Windows.Forms.GroupBox();
            this.lvAvailableUsers = new System.Windows.Forms.ListView();
            this.colAvailableUsers = new System.Windows.Forms.ColumnHeader();
            this.ctxAvailableUsersMenu = new System.Windows.Forms.ContextMenu();
            this.menuAddUser = new System.Windows.Forms.MenuItem();
            this.txtGroupDescription = new System.Windows.Forms.TextBox();
            this.cmbGroups = new System.Windows.Forms.ComboBox();
            this.grpMembers = new System.Windows.Forms.GroupBox();
            this.lvMembers = new System.Windows.Forms.ListView();
            this.colUser = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.ctxMembersMenu = new System.Windows.Forms.ContextMenu();
            this.menuRemoveUser = new System.Windows.Forms.MenuItem();
            this.grpAccess = new System.Windows.Forms.GroupBox();
            this.lvAccess = new System.Windows.Forms.ListView();
            this.colProduct = new System.Windows.Forms.ColumnHeader();
            this.colFunction = new System.Windows.Forms.ColumnHeader();
            this.colAccess = new System.Windows.Forms.ColumnHeader();
            this.ctxAccessMenu = new System.Windows.Forms.ContextMenu();
            this.menuChangeAccess = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.btnRemoveMember = new System.Windows.Forms.Button();
            this.btnAddMember = new System.Windows.Forms.Button();
            this.btnRemoveAccess = new System.Windows.Forms.Button();
            this.btnAddAccess = new System.Windows.Forms.Button();
            this.grpGroup.SuspendLayout();
            this.grpFunctions.SuspendLayout();
            this.grpUsers.SuspendLayout();
            this.grpMembers.SuspendLayout();
            this.grpAccess.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpGroup
            // 
            this.grpGroup.Controls.Add(this.btnRemoveMember);
            this.grpGroup.Controls.Add(this.btnAddMember);
            this.grpGroup.Controls.Add(this.btnRemoveAccess);
            this.grpGroup.Controls.Add(this.btnAddAccess);
            this.grpGroup.Controls.Add(this.checkLocked);
            this.grpGroup.Controls.Add(this.grpFunctions);
            this.grpGroup.Controls.Add(this.btnOK);
            this.grpGroup.Controls.Add(this.grpUsers);
            this.grpGroup.Controls.Add(this.txtGroupDescription);
            this.grpGroup.Controls.Add(this.cmbGroups);
            this.grpGroup.Controls.Add(this.grpMembers);
            this.grpGroup.Controls.Add(this.grpAccess);
            this.grpGroup.Location = new System.Drawing.Point(16, 8);
            this.grpGroup.Name = "grpGroup";
            this.grpGroup.Size = new System.Drawing.Size(752, 600);
            this.grpGroup.TabIndex = 2;
            this.grpGroup.TabStop = false;
            this.grpGroup.Text = "Group:";
            // 
            // checkLocked
            // 
            this.checkLocked.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkLocked.Location = new System.Drawing.Point(664, 24);
            this.checkLocked.Name = "checkLocked";
            this.checkLocked.Size = new System.Drawing.Size(80, 16);
            this.checkLocked.TabIndex = 9;
            this.checkLocked.Text = "Locked";
            this.checkLocked.CheckedChanged += new System.EventHandler(this.OnLockedChanged);
            // 
            // grpFunctions
            // 
            this.grpFunctions.Controls.Add(this.trvFunctions);
            this.grpFunctions.Location = new System.Drawing.Point(8, 264);
            this.grpFunctions.Name = "grpFunctions";
            this.grpFunctions.Size = new System.Drawing.Size(232, 288);
            this.grpFunctions.TabIndex = 8;
            this.grpFunctions.TabStop = false;
            this.grpFunctions.Text = "Available Functions:";
            // 
            // trvFunctions
            // 
            this.trvFunctions.ContextMenu = this.ctxAvailableFunctionsMenu;
            this.trvFunctions.HideSelection = false;
            this.trvFunctions.HotTracking = true;
            this.trvFunctions.Location = new System.Drawing.Point(8, 20);
            this.trvFunctions.Name = "trvFunctions";
            treeNode1.Name = "";
            treeNode1.Text = "Node2";
            treeNode2.Name = "";
            treeNode2.Text = "Node3";
            treeNode3.Name = "";
            treeNode3.Text = "Func1";
            treeNode4.Name = "";
            treeNode4.Text = "RobView";
            this.trvFunctions.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode4});
            this.trvFunctions.ShowNodeToolTips = true;
            this.trvFunctions.Size = new System.Drawing.Size(216, 260);
            this.trvFunctions.TabIndex = 3;
            this.trvFunctions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvFunctions_MouseDown);
            // 
            // ctxAvailableFunctionsMenu
            // 
            this.ctxAvailableFunctionsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddFunction});
            this.ctxAvailableFunctionsMenu.Popup += new System.EventHandler(this.ctxAvailableFunctionsMenu_Popup);
            // 
            // menuAddFunction
            // 
            this.menuAddFunction.Index = 0;
            this.menuAddFunction.Text = "Add";
            this.menuAddFunction.Click += new System.EventHandler(this.OnAddFunction);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(664, 560);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 32);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // grpUsers
            // 
            this.grpUsers.Controls.Add(this.lvAvailableUsers);
            this.grpUsers.Location = new System.Drawing.Point(8, 56);
            this.grpUsers.Name = "grpUsers";
            this.grpUsers.Size = new System.Drawing.Size(232, 200);
            this.grpUsers.TabIndex = 6;
            this.grpUsers.TabStop = false;
            this.grpUsers.Text = "Available Users:";
            // 
            // lvAvailableUsers
            // 
            this.lvAvailableUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colAvailableUsers});
            this.lvAvailableUsers.ContextMenu = this.ctxAvailableUsersMenu;
            this.lvAvailableUsers.FullRowSelect = true;
            this.lvAvailableUsers.GridLines = true;
            this.lvAvailableUsers.Location = new System.Drawing.Point(8, 24);
            this.lvAvailableUsers.Name = "lvAvailableUsers";
            this.lvAvailableUsers.Size = new System.Drawing.Size(216, 168);
            this.lvAvailableUsers.TabIndex = 0;
            this.lvAvailableUsers.UseCompatibleStateImageBehavior = false;
            this.lvAvailableUsers.View = System.Windows.Forms.View.Details;
            // 
            // colAvailableUsers
            // 
            this.colAvailableUsers.Name = "colAvailableUsers";
            this.colAvailableUsers.Text = "User";
            this.colAvailableUsers.Width = 211;
            // 
            // ctxAvailableUsersMenu
            // 
            this.ctxAvailableUsersMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAddUser});
            this.ctxAvailableUsersMenu.Popup += new System.EventHandler(this.ctxAvailableUsersMenu_Popup);
            // 
            // menuAddUser
            // 
            this.menuAddUser.Index = 0;
            this.menuAddUser.Text = "Add";
            this.menuAddUser.Click += new System.EventHandler(this.OnAddGroup);
            // 
            // txtGroupDescription
            // 
            this.txtGroupDescription.Location = new System.Drawing.Point(248, 24);
            this.txtGroupDescription.Name = "txtGroupDescription";
            this.txtGroupDescription.ReadOnly = true;
            this.txtGroupDescription.Size = new System.Drawing.Size(376, 20);
            this.txtGroupDescription.TabIndex = 5;
            // 
            // cmbGroups
            // 
            this.cmbGroups.Location = new System.Drawing.Point(16, 24);
            this.cmbGroups.Name = "cmbGroups";
            this.cmbGroups.Size = new System.Drawing.Size(224, 21);
            this.cmbGroups.TabIndex = 4;
            this.cmbGroups.SelectedIndexChanged += new System.EventHandler(this.OnGroupSelectionIndexChanged);
            // 
            // grpMembers
            // 
            this.grpMembers.Controls.Add(this.lvMembers);
            this.grpMembers.Location = new System.Drawing.Point(294, 56);
            this.grpMembers.Name = "grpMembers";
            this.grpMembers.Size = new System.Drawing.Size(448, 200);
            this.grpMembers.TabIndex = 3;
            this.grpMembers.TabStop = false;
            this.grpMembers.Text = "Members:";
            // 
            // lvMembers
            // 
            this.lvMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colUser,
            this.colDescription});
            this.lvMembers.ContextMenu = this.ctxMembersMenu;
            this.lvMembers.FullRowSelect = true;
            this.lvMembers.GridLines = true;
            this.lvMembers.Location = new System.Drawing.Point(8, 24);
            this.lvMembers.Name = "lvMembers";
            this.lvMembers.Size = new System.Drawing.Size(480, 168);
            this.lvMembers.TabIndex = 0;
            this.lvMembers.UseCompatibleStateImageBehavior = false;
            this.lvMembers.View = System.Windows.Forms.View.Details;
            // 
            // colUser
            // 
            this.colUser.Name = "colUser";
            this.colUser.Text = "User";
            this.colUser.Width = 163;
            // 
            // colDescription
            // 
            this.colDescription.Name = "colDescription";
            this.colDescription.Text = "Description";
            this.colDescription.Width = 312;
            // 
            // ctxMembersMenu
            // 
            this.ctxMembersMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuRemoveUser});
            this.ctxMembersMenu.Popup += new System.EventHandler(this.ctxMembersMenu_Popup);
            // 
            // menuRemoveUser
            // 
            this.menuRemoveUser.Index = 0;
            this.menuRemoveUser.Text = "Remove User";
            this.menuRemoveUser.Click += new System.EventHandler(this.OnRemoveGroup);
            // 
            // grpAccess
            // 
            this.grpAccess.Controls.Add(this.lvAccess);
            this.grpAccess.Location = new System.Drawing.Point(294, 264);
            this.grpAccess.Name = "grpAccess";
            this.grpAccess.Size = new System.Drawing.Size(446, 288);
            this.grpAccess.TabIndex = 2;
            this.grpAccess.TabStop = false;
            this.grpAccess.Text = "Access";
            // 
            // lvAccess
            // 
            this.lvAccess.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colProduct,
            this.colFunction,
            this.colAccess});
            this.lvAccess.ContextMenu = this.ctxAccessMenu;
            this.lvAccess.FullRowSelect = true;
            this.lvAccess.GridLines = true;
            this.lvAccess.Location = new System.Drawing.Point(8, 24);
            this.lvAccess.Name = "lvAccess";
            this.lvAccess.Size = new System.Drawing.Size(480, 256);
            this.lvAccess.TabIndex = 3;
            this.lvAccess.UseCompatibleStateImageBehavior = false;
            this.lvAccess.View = System.Windows.Forms.View.Details;
            // 
            // colProduct
            // 
            this.colProduct.Name = "colProduct";
            this.colProduct.Text = "Product";
            this.colProduct.Width = 163;
            // 
            // colFunction
            // 
            this.colFunction.Name = "colFunction";
            this.colFunction.Text = "Function";
            this.colFunction.Width = 222;
            // 
            // colAccess
            // 
            this.colAccess.Name = "colAccess";
            this.colAccess.Text = "Access";
            this.colAccess.Width = 91;
            // 
            // ctxAccessMenu
            // 
            this.ctxAccessMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuChangeAccess});
            this.ctxAccessMenu.Popup += new System.EventHandler(this.ctxAccessMenu_Popup);
            // 
            // menuChangeAccess
            // 
            this.menuChangeAccess.Index = 0;
            this.menuChangeAccess.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem4,
            this.menuItem5,
            this.menuItem6});
            this.menuChangeAccess.Text = "Change Access";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 0;
            this.menuItem4.Text = "NONE";
            this.menuItem4.Click += new System.EventHandler(this.OnSetAccessNONE);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "READONLY";
            this.menuItem5.Click += new System.EventHandler(this.OnSetAccessREADONLY);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 2;
            this.menuItem6.Text = "READWRITE";
            this.menuItem6.Click += new System.EventHandler(this.OnSetAccessREADWRITE);
            // 
            // btnRemoveMember
            // 
            this.btnRemoveMember.Location = new System.Drawing.Point(248, 182);
            this.btnRemoveMember.Name = "btnRemoveMember";
            this.btnRemoveMember.Size = new System.Drawing.Size(40, 23);
            this.btnRemoveMember.TabIndex = 27;
            this.btnRemoveMember.Text = "<<";
            this.btnRemoveMember.UseVisualStyleBackColor = true;
            this.btnRemoveMember.Click += new System.EventHandler(this.btnRemoveMember_Click);
            // 
            // btnAddMember
            // 
            this.btnAddMember.Location = new System.Drawing.Point(248, 141);
            this.btnAddMember.Name = "btnAddMember";
            this.btnAddMember.Size = new System.Drawing.Size(40, 23);
            this.btnAddMember.TabIndex = 26;
            this.btnAddMember.Text = ">>";
            this.btnAddMember.UseVisualStyleBackColor = true;
            this.btnAddMember.Click += new System.EventHandler(this.btnAddMember_Click);
            // 
            // btnRemoveAccess
            // 
            this.btnRemoveAccess.Location = new System.Drawing.Point(248, 393);
            this.btnRemoveAccess.Name = "btnRemoveAccess";
            this.btnRemoveAccess.Size = new System.Drawing.Size(40, 23);
            this.btnRemoveAccess.TabIndex = 25;
            this.btnRemoveAccess.Text = "<<";
            this.btnRemoveAccess.UseVisualStyleBackColor = true;
            this.btnRemoveAccess.Click += new System.EventHandler(this.btnRemoveAccess_Click);
            // 
            // btnAddAccess
            // 
            this.btnAddAccess.Location = new System.Drawing.Point(248, 352);
            this.btnAddAccess.Name = "btnAddAccess";
            this.btnAddAccess.Size = new System.Drawing.Size(40, 23);
            this.btnAddAccess.TabIndex = 24;
            this.btnAddAccess.Text = ">>";
            this.btnAddAccess.UseVisualStyleBackColor = true;
            this.btnAddAccess.Click += new System.EventHandler(this.btnAddAccess_Click);
            // 
            // GroupProperties
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(776, 614);
            this.ControlBox = false;
            this.Controls.Add(this.grpGroup);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GroupProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GroupProperties";
            this.Load += new System.EventHandler(this.OnLoad);
            this.grpGroup.ResumeLayout(false);
            this.grpGroup.PerformLayout();
            this.grpFunctions.ResumeLayout(false);
            this.grpUsers.ResumeLayout(false);
            this.grpMembers.ResumeLayout(false);
            this.grpAccess.ResumeLayout(false);
            this.ResumeLayout(false);

			}
		#endregion

    /// <summary>
    /// Clears all lists first, so loading again does not duplicate entries.
    /// </summary>
    private void OnLoad(object sender, EventArgs e)
      {
      int ret;
      TreeNode tn;

      lvMembers.Items.Clear();
      lvAccess.Items.Clear();
      lvAvailableUsers.Items.Clear();
      cmbGroups.Items.Clear();
      trvFunctions.Nodes.Clear();

// populate group selection combo
      foreach ( Group gr in UASControl.theUASBase.Groups )
        {
        // The combo holds the Group objects themselves, which lets the other handlers cast
        // SelectedItem back to Group.
        ret = cmbGroups.Items.Add( gr );
        if ( m_strGroupSelectionName == gr.Name )
          {
          // Setting SelectedIndex raises SelectedIndexChanged, so UpdateGUI already fills the
          // member and access lists for the preselected group here.
          cmbGroups.SelectedIndex = ret;
          txtGroupDescription.Text = gr.Description;
          }
        }
// populate users
      foreach ( User us in UASControl.theUASBase.Users )
        {
        lvAvailableUsers.Items.Add( us.Name );
        }
// populate functions
      foreach ( Product pr in UASControl.theUASBase.Products )
        {
        // Top-level nodes are products and their children are functions; AddFunction tells the two
        // apart by whether the node has a Parent.
        tn = trvFunctions.Nodes.Add( pr.Name );
        if ( tn != null )
          {
          tn.ToolTipText = pr.Description;
          foreach ( Function fn in pr.Functions )
            {
            tn.Nodes.Add( fn.Name).ToolTipText = fn.Description;
            }
          }
        }
      }

	  /// <summary>
	  /// Rebuilds both lists from scratch; does nothing when no group is selected.
	  /// </summary>
	  private void UpdateGUI()
	    {
      ListViewItem lvi;
      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
        return;
      txtGroupDescription.Text = gr.Description;
      // Setting Checked raises CheckedChanged, so OnLockedChanged writes the same value back to
      // the group.
      checkLocked.Checked = gr.Locked;

      lvMembers.Items.Clear();
      lvAccess.Items.Clear();
      foreach ( User user in gr.Users )
        {
        lvi = lvMembers.Items.Add( user.Name );
        lvi.SubItems.Add( user.Description );
        }
      foreach ( Access access in gr.Access )
        {
        // Column order Product, Function, Access matters: the access handlers read the product
        // from Text and the function from SubItems[1].
        lvi = lvAccess.Items.Add( access.Function.Product.Name );
        lvi.SubItems.Add( access.Function.Name );
        // GRANT functions show "GRANT" instead of a level, and ctxAccessMenu_Popup disables Change
        // Access for those rows.
        lvi.SubItems.Add( access.Function.FunctionType == FunctionType.GRANT ? "GRANT" : access.AccessLevel.ToString() );
        }
      }

#region Standard stuff
		private void OnGroupSelectionIndexChanged( object sender, EventArgs e )
			{
      UpdateGUI();
			}

		private void ctxMembersMenu_Popup( object sender, EventArgs e )
			{
			if ( 0 == lvMembers.SelectedItems.Count )
				menuRemoveUser.Enabled = false;
			else
				menuRemoveUser.Enabled = true;
			}

		private void ctxAccessMenu_Popup( object sender, EventArgs e )
			{
			if ( 0 == lvAccess.SelectedItems.Count )
				menuChangeAccess.Enabled = false;
			else
				{
				// Resolves the first selected row back to its Function through the product name
				// and the function name.
				Product pr = UASControl.theUASBase.Products.FindProductByName( lvAccess.SelectedItems[0].Text );
        if ( null != pr )
          {
          Function fn = pr.Functions.FindFunctionByName(lvAccess.SelectedItems[0].SubItems[1].Text);
          if (null != fn && fn.FunctionType == FunctionType.GRANT)
            menuChangeAccess.Enabled = false;
          else
            menuChangeAccess.Enabled = true;
          }
				}
			}

		private void ctxAvailableUsersMenu_Popup( object sender, EventArgs e )
			{
			if ( 0 == lvAvailableUsers.SelectedItems.Count )
				{
				menuAddUser.Enabled = false;
        return;
				}
      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
				{
				menuAddUser.Enabled = false;
				return;
				}
      // Add is enabled only when the user exists in the base and is not already a member of the
      // selected group.
      User user = UASControl.theUASBase.Users.FindUserByName( lvAvailableUsers.SelectedItems[0].Text );
      if ( null != user )
        {
        if ( gr.IsMember( user ) )
          menuAddUser.Enabled = false;
        else
          menuAddUser.Enabled = true;
        }
      else
        menuAddUser.Enabled = false;
			}

		private void ctxAvailableFunctionsMenu_Popup( object sender, EventArgs e )
			{
      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
        {
				menuAddFunction.Enabled = false;
				return;
				}
			// A product node or a function node is accepted; AddFunction decides which case
			// applies.
			if ( null == trvFunctions.SelectedNode )
        {
				menuAddFunction.Enabled = false;
				return;
				}
			menuAddFunction.Enabled = true;
			}

		private void OnAddGroup( object sender, EventArgs e )
			{
      AddGroup();
			}

    /// <summary>
    /// Shared by the Add menu item and the &gt;&gt; button; with several users selected, only
    /// SelectedItems[0] is added.
    /// </summary>
    private void AddGroup()
      {
      if ( 0 == lvAvailableUsers.SelectedItems.Count )
        return;

      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
        return;

      User ur = UASControl.theUASBase.Users.FindUserByName( lvAvailableUsers.SelectedItems[0].Text );
      if ( null != ur )
        gr.AddGroupUser( ur );
      UpdateGUI();
      }

		private void OnRemoveGroup( object sender, EventArgs e )
			{
      RemoveGroup();
      }
    /// <summary>
    /// Looks up the member by the name shown in the list and removes it from the selected group;
    /// used by the menu and the &lt;&lt; button.
    /// </summary>
    private void RemoveGroup()
      {
			if ( 0 == lvMembers.SelectedItems.Count )
        return;

			Group gr = (Group) cmbGroups.SelectedItem;
			if ( null == gr )
        return;

      User us = UASControl.theUASBase.Users.FindUserByName( lvMembers.SelectedItems[0].Text );
      if ( null != us )
        gr.RemoveGroupUser( us );
			UpdateGUI();
      }

		private void OnAddFunction( object sender, EventArgs e )
			{
      AddFunction();
			}

    /// <summary>
    /// Removes the access entry of the first selected access row; the list is redrawn only when
    /// both product and function are found.
    /// </summary>
    private void RemoveFunction()
      {
      if ( 0 == lvAccess.SelectedItems.Count )
        return;

      Group gr = (Group) cmbGroups.SelectedItem;
			if ( null == gr )
        return;
      
      Product pr = UASControl.theUASBase.Products.FindProductByName( lvAccess.SelectedItems[0].Text );
      if ( null != pr )
        {
        Function fn = pr.Functions.FindFunctionByName( lvAccess.SelectedItems[0].SubItems[1].Text );
        if ( null != fn )
          {
          gr.RemoveAccess( fn );
          UpdateGUI();
          }
        }
      }
    private void AddFunction()
      {
      Group gr = (Group) cmbGroups.SelectedItem;
			if ( null == gr )
        return;
      TreeNode tn = trvFunctions.SelectedNode;
      if ( null == tn )
        return;

      // A product node grants FullAccess to every function of that product, for example three
      // functions give three rows at once; a function node grants only itself.
      if ( null == tn.Parent )
        { // add all functions in product
        Product pr;
        pr = UASControl.theUASBase.Products.FindProductByName( tn.Text );
        if ( null != pr )
          {
          foreach ( Function fn in pr.Functions )
            gr.SetAccess( fn, AccessLevel.FullAccess );
          UpdateGUI();
          return;
          }
        }
      else
        {
        Product pr;
        pr = UASControl.theUASBase.Products.FindProductByName( tn.Parent.Text );
        if ( null != pr )
          {
          Function fn = pr.Functions.FindFunctionByName( tn.Text );
          gr.SetAccess( fn, AccessLevel.FullAccess );
          UpdateGUI();
          }
        }
      }

    /// <summary>
    /// Reads SelectedItems[0] without checking the count, so it depends on ctxAccessMenu_Popup
    /// disabling Change Access when no row is selected.
    /// </summary>
    private void SetSelectedAccess( AccessLevel access )
      {
      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
        return;

      Product pr = UASControl.theUASBase.Products.FindProductByName( lvAccess.SelectedItems[0].Text );
      if ( null != pr )
        {
        Function fn = pr.Functions.FindFunctionByName( lvAccess.SelectedItems[0].SubItems[1].Text );
        if ( null != fn )
          {
          gr.SetAccess( fn, access );
          UpdateGUI();
          }
        }
      }

		private void OnSetAccessNONE( object sender, EventArgs e )
			{
			SetSelectedAccess( AccessLevel.NoAccess );
			}

		private void OnSetAccessREADONLY( object sender, EventArgs e )
			{
      SetSelectedAccess( AccessLevel.READONLY );
      }

		private void OnSetAccessREADWRITE( object sender, EventArgs e )
			{
      SetSelectedAccess( AccessLevel.FullAccess );
      }

		private void OnSetAccessDISABLED( object sender, EventArgs e )
			{
      SetSelectedAccess( AccessLevel.FullAccess );
      }

		private void trvFunctions_MouseDown( object sender, MouseEventArgs e )
			{
			// Right-click selects the node under the cursor, so the menu popup and AddFunction act
			// on the clicked node and not on the one selected earlier.
			if ( MouseButtons.Right == e.Button )
				{
				TreeNode nde = trvFunctions.GetNodeAt( e.X, e.Y );
				if ( null != nde )
					trvFunctions.SelectedNode = nde;
				}
			}

		/// <summary>
		/// Edits were already applied to the Group objects, so closing is all that is left.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
			{
			Close();
			}

    /// <summary>
    /// Writes straight to the selected group; with no group selected the check box change is not
    /// stored.
    /// </summary>
    private void OnLockedChanged( object sender, EventArgs e )
      {
      Group gr = (Group) cmbGroups.SelectedItem;
      if ( null == gr )
        return;
      gr.Locked = checkLocked.Checked;
      }
#endregion

    private void btnAddAccess_Click(object sender, EventArgs e)
    {
      AddFunction();
    }

    private void btnRemoveAccess_Click(object sender, EventArgs e)
    {
      RemoveFunction();
    }

    private void btnAddMember_Click(object sender, EventArgs e)
    {
      AddGroup();
    }

    private void btnRemoveMember_Click(object sender, EventArgs e)
    {
      RemoveGroup();
    }
	}
}
