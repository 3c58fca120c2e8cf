/*
 * Windows form that edits the users kept in UASControl.theUASBase. On load it fills the user,
 * language, bitmap, group and product/function lists, then preselects the user named at
 * construction. The User object selected in cmbUsers is the shared state. Each handler changes
 * that object directly, through JoinGroup, LeaveGroup, SetAccess, RemoveAccess or property
 * setters, and then calls UpdateGUI to rebuild the member-of and access lists from it. Edits reach
 * the User objects as they happen, and the OK button only closes the form. List rows are matched
 * back to store objects by their displayed names, so group, product and function names act as
 * lookup keys.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	/// <summary>
	/// Handle user properties
	/// </summary>
	public class UserProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpUser;
		/// <summary>
		/// Items are User objects, and every handler casts SelectedItem to User. With no selection,
		/// each handler returns without changing any user.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbUsers;
		private System.Windows.Forms.TextBox txtUserDescription;
		private System.Windows.Forms.GroupBox grpMemberOf;
		private System.Windows.Forms.ListView lvMemberOf;
		private System.Windows.Forms.ColumnHeader colGroup;
		private System.Windows.Forms.ColumnHeader colDescription;
		private System.Windows.Forms.GroupBox grpAccess;
		private System.Windows.Forms.ListView lvAccess;
		private System.Windows.Forms.ContextMenu ctxMemberOfMenu;
		private System.Windows.Forms.ContextMenu ctxAccessMenu;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuRemoveGroup;
		private System.Windows.Forms.MenuItem menuChangeAccess;
		private System.Windows.Forms.GroupBox grpGroups;
		private System.Windows.Forms.ColumnHeader colAvailableGroups;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox grpFunctions;
		private System.Windows.Forms.TreeView trvFunctions;
		private System.Windows.Forms.ListView lvAvailableGroups;
		private System.Windows.Forms.ContextMenu ctxAvailableGroupsMenu;
		private System.Windows.Forms.ContextMenu ctxAvailableFunctionsMenu;
		private System.Windows.Forms.MenuItem menuAddGroup;
		private System.Windows.Forms.MenuItem menuAddFunction;
		private System.Windows.Forms.ColumnHeader colProduct;
		private System.Windows.Forms.ColumnHeader colFunction;
		private System.Windows.Forms.ColumnHeader colAccess;
		private System.Windows.Forms.GroupBox grpPassword;
		private System.Windows.Forms.Button btnSet;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.GroupBox grpUserBitmap;
		private System.Windows.Forms.PictureBox picUser;
		private System.Windows.Forms.ComboBox cbBitmap;
		private System.Windows.Forms.GroupBox grpLanguage;
		private System.Windows.Forms.ComboBox cmbLanguage;
		private System.Windows.Forms.CheckBox checkLocked;
		/// <summary>
		/// Name compared against User.Name in OnLoad to pick the initially selected user; no other
		/// method reads it.
		/// </summary>
		private string m_strUserSelectionName;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Button btnRemoveMemberOfGroup;
		private System.Windows.Forms.Button btnAddMemberOfGroup;
		private System.Windows.Forms.Button btnRemoveAccess;
		private System.Windows.Forms.Button btnAddAccess;

		/// <summary>
		/// Required designer variable
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strUserSelectionName">Currently selected user</param>
		public UserProperties(string strUserSelectionName)
		{
			InitializeComponent();
			// Stored only after InitializeComponent; it is not used until the Load event.
			m_strUserSelectionName = strUserSelectionName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node2");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node3");
			System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Func1");
			System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("RobView", new System.Windows.Forms.TreeNode[] {
																																												treeNode3});
			this.grpUser = new System.Windows.Forms.GroupBox();
			this.btnRemoveMemberOfGroup = new System.Windows.Forms.Button();
			this.btnAddMemberOfGroup = new System.Windows.Forms.Button();
			this.btnRemoveAccess = new System.Windows.Forms.Button();
			this.btnAddAccess = new System.Windows.Forms.Button();
			this.checkLocked = new System.Windows.Forms.CheckBox();
			this.grpLanguage = new System.Windows.Forms.GroupBox();
			this.cmbLanguage = new System.Windows.Forms.ComboBox();
			this.grpUserBitmap = new System.Windows.Forms.GroupBox();
			this.cbBitmap = new System.Windows.Forms.ComboBox();
			this.picUser = new System.Windows.Forms.PictureBox();
			this.grpPassword = new System.Windows.Forms.GroupBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.btnSet = new System.Windows.Forms.Button();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.grpFunctions = new System.Windows.Forms.GroupBox();
			this.trvFunctions = new System.Windows.Forms.TreeView();
			this.ctxAvailableFunctionsMenu = new System.Windows.Forms.ContextMenu();
			this.menuAddFunction = new System.Windows.Forms.MenuItem();
			this.btnOK = new System.Windows.Forms.Button();
			this.grpGroups = new System.Windows.Forms.GroupBox();
			this.lvAvailableGroups = new System.Windows.Forms.ListView();
			this.colAvailableGroups = new System.Windows.Forms.ColumnHeader();
			this.ctxAvailableGroupsMenu = new System.Windows.Forms.ContextMenu();
			this.menuAddGroup = new System.Windows.Forms.MenuItem();
			this.txtUserDescription = new System.Windows.Forms.TextBox();
			this.cmbUsers = new System.Windows.Forms.ComboBox();
			this.grpMemberOf = new System.Windows.Forms.GroupBox();
			this.lvMemberOf = new System.Windows.Forms.ListView();
			this.colGroup = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.ctxMemberOfMenu = new System.Windows.Forms.ContextMenu();
			this.menuRemoveGroup = new System.Windows.Forms.MenuItem();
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
			this.grpUser.SuspendLayout();
			this.grpLanguage.SuspendLayout();
			this.grpUserBitmap.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picUser)).BeginInit();
			this.grpPassword.SuspendLayout();
			this.grpFunctions.SuspendLayout();
			this.grpGroups.SuspendLayout();
			this.grpMemberOf.SuspendLayout();
			this.grpAccess.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpUser
			// 
			this.grpUser.Controls.Add(this.btnRemoveMemberOfGroup);
			this.grpUser.Controls.Add(this.btnAddMemberOfGroup);
			this.grpUser.Controls.Add(this.btnRemoveAccess);
			this.grpUser.Controls.Add(this.btnAddAccess);
			this.grpUser.Controls.Add(this.checkLocked);
			this.grpUser.Controls.Add(this.grpLanguage);
			this.grpUser.Controls.Add(this.grpUserBitmap);
			this.grpUser.Controls.Add(this.grpPassword);
			this.grpUser.Controls.Add(this.grpFunctions);
			this.grpUser.Controls.Add(this.btnOK);
			this.grpUser.Controls.Add(this.grpGroups);
			this.grpUser.Controls.Add(this.txtUserDescription);
			this.grpUser.Controls.Add(this.cmbUsers);
			this.grpUser.Controls.Add(this.grpMemberOf);
			this.grpUser.Controls.Add(this.grpAccess);
			this.grpUser.Location = new System.Drawing.Point(16, 8);
			this.grpUser.Name = "grpUser";
			this.grpUser.Size = new System.Drawing.Size(752, 736);
			this.grpUser.TabIndex = 2;
			this.grpUser.TabStop = false;
			this.grpUser.Text = "User:";
			// 
			// btnRemoveMemberOfGroup
			// 
			this.btnRemoveMemberOfGroup.Location = new System.Drawing.Point(248, 196);
			this.btnRemoveMemberOfGroup.Name = "btnRemoveMemberOfGroup";
			this.btnRemoveMemberOfGroup.Size = new System.Drawing.Size(40, 23);
			this.btnRemoveMemberOfGroup.TabIndex = 23;
			this.btnRemoveMemberOfGroup.Text = "<<";
			this.btnRemoveMemberOfGroup.UseVisualStyleBackColor = true;
			this.btnRemoveMemberOfGroup.Click += new System.EventHandler(this.btnRemoveMemberOfGroup_Click);
			// 
			// btnAddMemberOfGroup
			// 
			this.btnAddMemberOfGroup.Location = new System.Drawing.Point(248, 155);
			this.btnAddMemberOfGroup.Name = "btnAddMemberOfGroup";
			this.btnAddMemberOfGroup.Size = new System.Drawing.Size(40, 23);
			this.btnAddMemberOfGroup.TabIndex = 22;
			this.btnAddMemberOfGroup.Text = ">>";
			this.btnAddMemberOfGroup.UseVisualStyleBackColor = true;
			this.btnAddMemberOfGroup.Click += new System.EventHandler(this.btnAddMemberOfGroup_Click);
			// 
			// btnRemoveAccess
			// 
			this.btnRemoveAccess.Location = new System.Drawing.Point(248, 407);
			this.btnRemoveAccess.Name = "btnRemoveAccess";
			this.btnRemoveAccess.Size = new System.Drawing.Size(40, 23);
			this.btnRemoveAccess.TabIndex = 21;
			this.btnRemoveAccess.Text = "<<";
			this.btnRemoveAccess.UseVisualStyleBackColor = true;
			this.btnRemoveAccess.Click += new System.EventHandler(this.btnRemoveAccess_Click);
			// 
			// btnAddAccess
			// 
			this.btnAddAccess.Location = new System.Drawing.Point(248, 366);
			this.btnAddAccess.Name = "btnAddAccess";
			this.btnAddAccess.Size = new System.Drawing.Size(40, 23);
			this.btnAddAccess.TabIndex = 20;
			this.btnAddAccess.Text = ">>";
			this.btnAddAccess.UseVisualStyleBackColor = true;
			this.btnAddAccess.Click += new System.EventHandler(this.btnAddAccess_Click);
			// 
			// checkLocked
			// 
			this.checkLocked.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkLocked.Location = new System.Drawing.Point(664, 24);
			this.checkLocked.Name = "checkLocked";
			this.checkLocked.Size = new System.Drawing.Size(80, 16);
			this.checkLocked.TabIndex = 19;
			this.checkLocked.Text = "Locked";
			this.checkLocked.CheckedChanged += new System.EventHandler(this.OnLockedChanged);
			// 
			// grpLanguage
			// 
			this.grpLanguage.Controls.Add(this.cmbLanguage);
			this.grpLanguage.Location = new System.Drawing.Point(8, 584);
			this.grpLanguage.Name = "grpLanguage";
			this.grpLanguage.Size = new System.Drawing.Size(232, 56);
			this.grpLanguage.TabIndex = 18;
			this.grpLanguage.TabStop = false;
			this.grpLanguage.Text = "Language:";
			// 
			// cmbLanguage
			// 
			this.cmbLanguage.Location = new System.Drawing.Point(8, 24);
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.Size = new System.Drawing.Size(216, 21);
			this.cmbLanguage.TabIndex = 0;
			this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
			// 
			// grpUserBitmap
			// 
			this.grpUserBitmap.Controls.Add(this.cbBitmap);
			this.grpUserBitmap.Controls.Add(this.picUser);
			this.grpUserBitmap.Location = new System.Drawing.Point(248, 648);
			this.grpUserBitmap.Name = "grpUserBitmap";
			this.grpUserBitmap.Size = new System.Drawing.Size(408, 80);
			this.grpUserBitmap.TabIndex = 15;
			this.grpUserBitmap.TabStop = false;
			this.grpUserBitmap.Text = "User Bitmap:";
			this.grpUserBitmap.Visible = false;
			// 
			// cbBitmap
			// 
			this.cbBitmap.DisplayMember = "Name";
			this.cbBitmap.Location = new System.Drawing.Point(64, 24);
			this.cbBitmap.Name = "cbBitmap";
			this.cbBitmap.Size = new System.Drawing.Size(336, 21);
			this.cbBitmap.TabIndex = 1;
			this.cbBitmap.SelectedIndexChanged += new System.EventHandler(this.cbBitmap_SelectedIndexChanged);
			// 
			// picUser
			// 
			this.picUser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picUser.Location = new System.Drawing.Point(8, 24);
			this.picUser.Name = "picUser";
			this.picUser.Size = new System.Drawing.Size(48, 48);
			this.picUser.TabIndex = 0;
			this.picUser.TabStop = false;
			// 
			// grpPassword
			// 
			this.grpPassword.Controls.Add(this.checkBox1);
			this.grpPassword.Controls.Add(this.btnSet);
			this.grpPassword.Controls.Add(this.txtPassword);
			this.grpPassword.Location = new System.Drawing.Point(8, 648);
			this.grpPassword.Name = "grpPassword";
			this.grpPassword.Size = new System.Drawing.Size(232, 80);
			this.grpPassword.TabIndex = 14;
			this.grpPassword.TabStop = false;
			this.grpPassword.Text = "Password:";
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox1.Location = new System.Drawing.Point(8, 50);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(102, 17);
			this.checkBox1.TabIndex = 37;
			this.checkBox1.Text = "Show Password";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// btnSet
			// 
			this.btnSet.Enabled = false;
			this.btnSet.Location = new System.Drawing.Point(160, 24);
			this.btnSet.Name = "btnSet";
			this.btnSet.Size = new System.Drawing.Size(64, 24);
			this.btnSet.TabIndex = 15;
			this.btnSet.Text = "Set";
			this.btnSet.Click += new System.EventHandler(this.OnSetPassword);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(8, 24);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(144, 20);
			this.txtPassword.TabIndex = 14;
			this.txtPassword.Text = "default";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// grpFunctions
			// 
			this.grpFunctions.Controls.Add(this.trvFunctions);
			this.grpFunctions.Location = new System.Drawing.Point(8, 280);
			this.grpFunctions.Name = "grpFunctions";
			this.grpFunctions.Size = new System.Drawing.Size(232, 296);
			this.grpFunctions.TabIndex = 8;
			this.grpFunctions.TabStop = false;
			this.grpFunctions.Text = "Available Functions:";
			// 
			// trvFunctions
			// 
			this.trvFunctions.ContextMenu = this.ctxAvailableFunctionsMenu;
			this.trvFunctions.HideSelection = false;
			this.trvFunctions.HotTracking = true;
			this.trvFunctions.Location = new System.Drawing.Point(8, 24);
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
			this.btnOK.Location = new System.Drawing.Point(664, 696);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 32);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// grpGroups
			// 
			this.grpGroups.Controls.Add(this.lvAvailableGroups);
			this.grpGroups.Location = new System.Drawing.Point(8, 80);
			this.grpGroups.Name = "grpGroups";
			this.grpGroups.Size = new System.Drawing.Size(232, 200);
			this.grpGroups.TabIndex = 6;
			this.grpGroups.TabStop = false;
			this.grpGroups.Text = "Available Groups:";
			// 
			// lvAvailableGroups
			// 
			this.lvAvailableGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																	this.colAvailableGroups});
			this.lvAvailableGroups.ContextMenu = this.ctxAvailableGroupsMenu;
			this.lvAvailableGroups.FullRowSelect = true;
			this.lvAvailableGroups.GridLines = true;
			this.lvAvailableGroups.Location = new System.Drawing.Point(8, 24);
			this.lvAvailableGroups.Name = "lvAvailableGroups";
			this.lvAvailableGroups.Size = new System.Drawing.Size(216, 168);
			this.lvAvailableGroups.TabIndex = 0;
			this.lvAvailableGroups.UseCompatibleStateImageBehavior = false;
			this.lvAvailableGroups.View = System.Windows.Forms.View.Details;
			// 
			// colAvailableGroups
			// 
			this.colAvailableGroups.Name = "colAvailableGroups";
			this.colAvailableGroups.Text = "Group";
			this.colAvailableGroups.Width = 211;
			// 
			// ctxAvailableGroupsMenu
			// 
			this.ctxAvailableGroupsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																														 this.menuAddGroup});
			this.ctxAvailableGroupsMenu.Popup += new System.EventHandler(this.ctxAvailableGroupsMenu_Popup);
			// 
			// menuAddGroup
			// 
			this.menuAddGroup.Index = 0;
			this.menuAddGroup.Text = "Add";
			this.menuAddGroup.Click += new System.EventHandler(this.OnAddGroup);
			// 
			// txtUserDescription
			// 
			this.txtUserDescription.Location = new System.Drawing.Point(248, 24);
			this.txtUserDescription.Name = "txtUserDescription";
			this.txtUserDescription.ReadOnly = true;
			this.txtUserDescription.Size = new System.Drawing.Size(384, 20);
			this.txtUserDescription.TabIndex = 5;
			// 
			// cmbUsers
			// 
			this.cmbUsers.Location = new System.Drawing.Point(16, 24);
			this.cmbUsers.Name = "cmbUsers";
			this.cmbUsers.Size = new System.Drawing.Size(224, 21);
			this.cmbUsers.TabIndex = 4;
			this.cmbUsers.SelectedIndexChanged += new System.EventHandler(this.OnUserSelectionIndexChanged);
			// 
			// grpMemberOf
			// 
			this.grpMemberOf.Controls.Add(this.lvMemberOf);
			this.grpMemberOf.Location = new System.Drawing.Point(294, 80);
			this.grpMemberOf.Name = "grpMemberOf";
			this.grpMemberOf.Size = new System.Drawing.Size(450, 200);
			this.grpMemberOf.TabIndex = 3;
			this.grpMemberOf.TabStop = false;
			this.grpMemberOf.Text = "Member Of:";
			// 
			// lvMemberOf
			// 
			this.lvMemberOf.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																	this.colGroup,
																																	this.colDescription});
			this.lvMemberOf.ContextMenu = this.ctxMemberOfMenu;
			this.lvMemberOf.FullRowSelect = true;
			this.lvMemberOf.GridLines = true;
			this.lvMemberOf.Location = new System.Drawing.Point(8, 24);
			this.lvMemberOf.Name = "lvMemberOf";
			this.lvMemberOf.Size = new System.Drawing.Size(480, 168);
			this.lvMemberOf.TabIndex = 0;
			this.lvMemberOf.UseCompatibleStateImageBehavior = false;
			this.lvMemberOf.View = System.Windows.Forms.View.Details;
			// 
			// colGroup
			// 
			this.colGroup.Name = "colGroup";
			this.colGroup.Text = "Group";
			this.colGroup.Width = 163;
			// 
			// colDescription
			// 
			this.colDescription.Name = "colDescription";
			this.colDescription.Text = "Description";
			this.colDescription.Width = 312;
			// 
			// ctxMemberOfMenu
			// 
			this.ctxMemberOfMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																										 this.menuRemoveGroup});
			this.ctxMemberOfMenu.Popup += new System.EventHandler(this.ctxMemberOfMenu_Popup);
			// 
			// menuRemoveGroup
			// 
			this.menuRemoveGroup.Index = 0;
			this.menuRemoveGroup.Text = "Remove Group";
			this.menuRemoveGroup.Click += new System.EventHandler(this.OnRemoveGroup);
			// 
			// grpAccess
			// 
			this.grpAccess.Controls.Add(this.lvAccess);
			this.grpAccess.Location = new System.Drawing.Point(294, 280);
			this.grpAccess.Name = "grpAccess";
			this.grpAccess.Size = new System.Drawing.Size(450, 360);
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
			this.lvAccess.Location = new System.Drawing.Point(6, 24);
			this.lvAccess.Name = "lvAccess";
			this.lvAccess.Size = new System.Drawing.Size(484, 328);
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
			// UserProperties
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(776, 750);
			this.ControlBox = false;
			this.Controls.Add(this.grpUser);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UserProperties";
			this.Load += new System.EventHandler(this.OnLoad);
			this.grpUser.ResumeLayout(false);
			this.grpUser.PerformLayout();
			this.grpLanguage.ResumeLayout(false);
			this.grpUserBitmap.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picUser)).EndInit();
			this.grpPassword.ResumeLayout(false);
			this.grpPassword.PerformLayout();
			this.grpFunctions.ResumeLayout(false);
			this.grpGroups.ResumeLayout(false);
			this.grpMemberOf.ResumeLayout(false);
			this.grpAccess.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region GUI housekeeping
		/// <summary>
		/// Order matters here. Bitmaps and languages are listed before users because selecting a
		/// user below fires UpdateGUI at once, and UpdateGUI searches cbBitmap and cmbLanguage for
		/// the user's values. Clearing trvFunctions also drops the placeholder nodes built in
		/// InitializeComponent.
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			lvMemberOf.Items.Clear();
			lvAccess.Items.Clear();
			lvAvailableGroups.Items.Clear();
			cmbUsers.Items.Clear();
			cmbLanguage.Items.Clear();
			trvFunctions.Nodes.Clear();

			EnumerateUserBitmaps();

			cmbLanguage.Items.Clear();
			foreach(ILanguage lang in Translation.GetLanguages())
			{
				cmbLanguage.Items.Add(lang);
			}

			// Fill the selection box of users
			foreach(User user in UASControl.theUASBase.Users)
			{
				int newIndex = cmbUsers.Items.Add(user);
				if(m_strUserSelectionName == user.Name)
				{
					// Setting SelectedIndex raises SelectedIndexChanged, so
					// OnUserSelectionIndexChanged and UpdateGUI run here, while the user list is
					// still being filled.
					cmbUsers.SelectedIndex = newIndex;
					// Fill the current user's description
					txtUserDescription.Text = user.Description;
				}
			}

			// Create the list with available user groups
			foreach(Group group in UASControl.theUASBase.Groups)
			{
				lvAvailableGroups.Items.Add(group.Name);
			}

			// Create the function/product tree
			foreach(Product prod in UASControl.theUASBase.Products)
			{
				// Root node text is the product name and child text the function name; AddFunction
				// relies on this two-level shape to find the Product and Function again.
				TreeNode tn = trvFunctions.Nodes.Add(prod.Name);
				if(tn!=null)
				{
					tn.ToolTipText = prod.Description;
					foreach(Function func in prod.Functions)
					{
						TreeNode node=tn.Nodes.Add(func.Name);
						node.ToolTipText = func.Description;
					}
				}
			}
		}


		/// <summary>
		/// Rebuilds the user-specific controls from the selected User. It is called after every
		/// change so the lists always mirror the stored state rather than local edits.
		/// </summary>
		private void UpdateGUI()
		{
			User user = (User) cmbUsers.SelectedItem;

			// If no user is selected, bail out
			if(user==null)
			{
				return;
			}

			// The member of list and the access list may contain
			// items added by this user, so empty the list and
			// fill it up from the storage
			txtUserDescription.Text = user.Description;
			// Assigning these controls raises their change events. OnLockedChanged writes the same
			// value back, and txtPassword_TextChanged enables Set whenever the shown password
			// differs from the previous one.
			checkLocked.Checked = user.Locked;
			txtPassword.Text = user.Password;

			// Select the bitmap of the user in the combo box
			bool found = false;
			// Bitmaps are matched by full file path. If nothing matches, the selection becomes
			// null and the handler blanks the picture without touching user.BitmapPath.
			foreach(FileInfo fi in cbBitmap.Items)
			{
				if(fi.FullName == user.BitmapPath)
				{
					found = true;
					// Raises cbBitmap_SelectedIndexChanged, which loads the image and stores the
					// same path on the user again.
					cbBitmap.SelectedItem = fi;
					break;
				}
			}
			// If bitmap not found, clear selection
			if(!found)
				cbBitmap.SelectedItem = null;

			// Empty the listviews and fill them with info from the
			// selected user
			lvMemberOf.Items.Clear();
			lvAccess.Items.Clear();

			foreach(Group group in user.Groups)
			{
				ListViewItem lvItem = lvMemberOf.Items.Add(group.Name);
				lvItem.SubItems.Add(group.Description);
			}

			foreach(Access access in user.Access)
			{
				// Column layout is product name, function name, then access text. RemoveFunction,
				// SetSelectedAccess and ctxAccessMenu_Popup read columns 0 and 1 back to look the
				// function up.
				ListViewItem lvItem = lvAccess.Items.Add(access.Function.Product.Name);
				lvItem.SubItems.Add(access.Function.Name);
				// GRANT functions show "GRANT" instead of their access level, matching the popup
				// rule that keeps their level from being changed.
				lvItem.SubItems.Add((access.Function.FunctionType==FunctionType.GRANT) ? "GRANT" : access.AccessLevel.ToString() );
			}

			// Select the language of the user in the combo box
			foreach(ILanguage lang in cmbLanguage.Items)
			{
				// If no language ID matches, the loop ends without selecting anything, so the
				// combo keeps whatever language was shown before.
				if(lang.ID == user.Language)
				{
					cmbLanguage.SelectedItem = lang;
					break;
				}
			}
		}

		#endregion

		#region Menu handling
		private void OnUserSelectionIndexChanged(object sender, System.EventArgs e)
		{
			UpdateGUI();
		}

		private void ctxMemberOfMenu_Popup(object sender, System.EventArgs e)
		{
			// If no group in list is selected, disable the menu item
			if(lvMemberOf.SelectedItems.Count==0)
			{
				menuRemoveGroup.Enabled = false;
				return;
			}

			// Otherwise, enable it
			menuRemoveGroup.Enabled = true;
		}

		private void ctxAccessMenu_Popup(object sender, System.EventArgs e)
		{
			// If no access in list is selected, disable the menu item
			if(lvAccess.SelectedItems.Count==0)
			{
				menuChangeAccess.Enabled = false;
				return;
			}

			// If the selected function is of type GRANT, it can't be changed
			Product prod = UASControl.theUASBase.Products.FindProductByName(lvAccess.SelectedItems[0].Text);
			if(prod!=null)
			{
				Function func = prod.Functions.FindFunctionByName(lvAccess.SelectedItems[0].SubItems[1].Text);
				if(func!=null && func.FunctionType==FunctionType.GRANT)
				{
					menuChangeAccess.Enabled = false;
					return;
				}
				menuChangeAccess.Enabled = true;
			}
		}

		private void ctxAvailableGroupsMenu_Popup(object sender, System.EventArgs e)
		{
			// If nothing is selected, disable
			if(lvAvailableGroups.SelectedItems.Count == 0)
			{
				menuAddGroup.Enabled = false;
				return;
			}

			// Get the selected group
			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				menuAddGroup.Enabled = false;
				return;
			}

			// The Add item is enabled only when the group exists and the user is not already a
			// member.
			Group group = UASControl.theUASBase.Groups.FindGroupByName( lvAvailableGroups.SelectedItems[0].Text );
			if(group!=null)
			{
				if(user.IsMemberOfGroup(group))
				{
					menuAddGroup.Enabled = false;
					return;
				}

				menuAddGroup.Enabled = true;
				return;
			}
			else
			{
				menuAddGroup.Enabled = false;
			}
		}

		private void ctxAvailableFunctionsMenu_Popup(object sender, System.EventArgs e)
		{
			// If no user is selected, disable
			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				menuAddFunction.Enabled = false;
				return;
			}

			// If no node is selected, disable
			if(trvFunctions.SelectedNode==null)
			{
				menuAddFunction.Enabled = false;
				return;
			}
			else
			{
				menuAddFunction.Enabled = true;
			}
		}
		#endregion

		#region User group handling
		/// <summary>
		/// Add the selected group in the list of available groups to the
		/// list of groups that the user is member of
		/// </summary>
		private void OnAddGroup(object sender, System.EventArgs e)
		{
			AddGroup();
		}

		/// <summary>
		/// Shared by the context menu and the &gt;&gt; button. The button path skips the popup
		/// checks, so the guards here are what stop it on an empty selection.
		/// </summary>
		private void AddGroup()
		{
			if(lvAvailableGroups.SelectedItems.Count==0)
			{
				return;
			}

			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			Group group = UASControl.theUASBase.Groups.FindGroupByName( lvAvailableGroups.SelectedItems[0].Text );
			if(group!=null)
			{
				user.JoinGroup(group);
			}

			UpdateGUI();
		}

		/// <summary>
		/// Remove the selected group in the list that the user is a member
		/// of from that list
		/// </summary>
		private void OnRemoveGroup(object sender, System.EventArgs e)
		{
			RemoveGroup();
		}

		private void RemoveGroup()
		{
			if(lvMemberOf.SelectedItems.Count==0)
			{
				return;
			}

			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			// The group is found by the name in the first column of the selected member-of row.
			Group group = UASControl.theUASBase.Groups.FindGroupByName( lvMemberOf.SelectedItems[0].Text );
			if(group!=null)
			{
				user.LeaveGroup(group);
			}

			UpdateGUI();
		}
		#endregion

		#region Function manipulation
		/// <summary>
		/// Add a function to the list of access
		/// </summary>
		private void OnAddFunction(object sender, System.EventArgs e)
		{
			AddFunction();
		}

		private void AddFunction()
		{
			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			TreeNode treeNode = trvFunctions.SelectedNode;
			if(treeNode==null)
			{
				return;
			}

			// If the selected node is a product name, add all functions that the
			// product has to the access list
			if(treeNode.Parent==null)
			{
				// A root node is a product, so each of its functions is passed to SetAccess with
				// FullAccess. For example, a product with three functions gives three SetAccess
				// calls and then one refresh.
				Product prod = UASControl.theUASBase.Products.FindProductByName(treeNode.Text);
				if(prod!=null)
				{
					foreach(Function func in prod.Functions)
						user.SetAccess(func, AccessLevel.FullAccess);
					UpdateGUI();
					return;
				}
			}
			else
			{
				// A child node's parent text names the product, and its own text names the
				// function.
				Product prod2 = UASControl.theUASBase.Products.FindProductByName(treeNode.Parent.Text);
				if(prod2!=null)
				{
					Function func = prod2.Functions.FindFunctionByName(treeNode.Text);
					user.SetAccess(func, AccessLevel.FullAccess);
					UpdateGUI();
				}
			}
		}

		/// <summary>
		/// Remove an item of type access from the list
		/// </summary>
		private void RemoveFunction()
		{
			// Nothing selected to delete?
			if(lvAccess.SelectedItems.Count==0)
			{
				return;
			}

			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			// Removes access for the function named in the first selected access row, then
			// refreshes the lists.
			Product prod = UASControl.theUASBase.Products.FindProductByName(lvAccess.SelectedItems[0].Text);
			if(prod!=null)
			{
				Function func = prod.Functions.FindFunctionByName(lvAccess.SelectedItems[0].SubItems[1].Text);
				if(func!=null)
				{
					user.RemoveAccess(func);
					UpdateGUI();
				}
			}
		}

		/// <summary>
		/// Set the access level of the selected function
		/// </summary>
		private void SetSelectedAccess(AccessLevel access)
		{
			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			// Reads SelectedItems[0] without checking the count. The access context menu's Popup
			// handler disables Change Access when no row is selected, which keeps this call
			// reachable only with a selection.
			Product prod = UASControl.theUASBase.Products.FindProductByName(lvAccess.SelectedItems[0].Text);
			if(prod!=null)
			{
				Function func = prod.Functions.FindFunctionByName(lvAccess.SelectedItems[0].SubItems[1].Text);
				if(func!=null)
				{
					user.SetAccess(func, access);
					UpdateGUI();
				}
			}
		}

		private void OnSetAccessNONE(object sender, System.EventArgs e)
		{
			SetSelectedAccess(AccessLevel.NoAccess);
		}

		private void OnSetAccessREADONLY(object sender, System.EventArgs e)
		{
			SetSelectedAccess(AccessLevel.READONLY);
		}

		private void OnSetAccessREADWRITE(object sender, System.EventArgs e)
		{
			SetSelectedAccess(AccessLevel.FullAccess);
		}

		private void OnSetAccessDISABLED(object sender, System.EventArgs e)
		{
			SetSelectedAccess(AccessLevel.FullAccess);
		}
		#endregion

		private void trvFunctions_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right-click selects the node under the cursor, so the functions context menu and
			// AddFunction act on the clicked node rather than a previously selected one.
			if(e.Button != System.Windows.Forms.MouseButtons.Right)
				return;

			TreeNode tn = trvFunctions.GetNodeAt( e.X, e.Y );
			if(tn!=null)
				trvFunctions.SelectedNode = tn;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Closes only. Every edit was already written to the User objects when it was made.
			Close();
		}

		private void OnLockedChanged(object sender, System.EventArgs e)
		{
			User user = (User)cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}
			user.Locked = checkLocked.Checked;
		}

		private void OnSetPassword(object sender, System.EventArgs e)
		{
			User user = (User)cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}
			user.Password = txtPassword.Text;
			// Set stays disabled until txtPassword_TextChanged fires again.
			btnSet.Enabled = false;
		}

		/// <summary>
		/// Enumerate available user bitmaps
		/// </summary>
		private void EnumerateUserBitmaps()
		{
			// Bitmaps are looked up in Resources\Bitmap\Users beside the module's file.
			// DirectoryInfo.GetFiles throws if that folder does not exist.
			string bmPath = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
			bmPath = Path.GetDirectoryName(bmPath) + @"\Resources\Bitmap\Users\";

			DirectoryInfo di = new DirectoryInfo(bmPath);
			FileInfo[] fi = di.GetFiles("*.gif");

			// Found no bitmaps?
			if(fi.Length < 1)
			{
				// With no .gif files, the method returns before clearing, so any items already in
				// cbBitmap remain.
				return;
			}

			cbBitmap.Items.Clear();
			foreach(FileInfo f in fi)
			{
				cbBitmap.Items.Add(f);
			}
		}

		private void cbBitmap_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FileInfo fi = (FileInfo) cbBitmap.SelectedItem;
			if(fi == null)
			{
				picUser.Image = null;
				return;
			}
			// The picture is updated even when no user is selected; only the BitmapPath assignment
			// depends on a user.
			picUser.Image = new Bitmap(fi.FullName);

			// Also, set the bitmap path of the user
			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}
			user.BitmapPath = fi.FullName;
		}

		private void cmbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ILanguage lang = (ILanguage) cmbLanguage.SelectedItem;
			if(lang == null)
			{
				return;
			}

			User user = (User) cmbUsers.SelectedItem;
			if(user==null)
			{
				return;
			}

			// The user's Language is written only when the ID actually differs from the current
			// one.
			if(user.Language != lang.ID)
			{
				user.Language = lang.ID;
			}
		}

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			// When the box is checked, the password shows as plain text; when unchecked, it is
			// masked with the system password character.
			txtPassword.UseSystemPasswordChar = !checkBox1.Checked;
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			btnSet.Enabled = true;
		}

		/// <summary>
		/// The arrow buttons call the same methods as the context menu items.
		/// </summary>
		private void btnAddAccess_Click(object sender, System.EventArgs e)
		{
			AddFunction();
		}

		private void btnRemoveAccess_Click(object sender, System.EventArgs e)
		{
			RemoveFunction();
		}

		private void btnAddMemberOfGroup_Click(object sender, System.EventArgs e)
		{
			AddGroup();
		}

		private void btnRemoveMemberOfGroup_Click(object sender, System.EventArgs e)
		{
			RemoveGroup();
		}
	}
}
