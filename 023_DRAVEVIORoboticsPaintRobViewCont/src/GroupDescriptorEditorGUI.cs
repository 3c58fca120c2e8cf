/*
 * Lets the user edit a machine server group's list of active tags and its update rate, in a modal
 * dialog. The constructor takes the group from the type descriptor context and fills three things:
 * the machine combo, that machine's data servers and the current tag list. Choosing a server
 * starts a tag browse on a thread-pool thread. Its results are marshalled back to the UI thread
 * and dropped if a newer browse has started since. OK builds a new descriptor from the list box
 * and the spin box, and the caller reads it back through the GroupDescriptor property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup
{
    /// <summary>
    /// This class defines the GUI interface as a modal dialog
    /// </summary>
    public class GroupDescriptorEditorGUI : Form
    {
        MachineServerGroup _serverGroup;
        GroupDescriptor _groupDescriptor;
        string _activeServerName;
        IDataServer _currentServer;
        /// <summary>
        /// Incremented by each browse; callbacks carrying an older value are ignored, so a slow
        /// server cannot fill the tree after the user has switched servers.
        /// </summary>
        int _browseGeneration;
        /// <summary>
        /// Holds the most recent blink timer, so a new browse can stop it before it restyles the
        /// text box or re-enables the refresh button.
        /// </summary>
        Timer _blinkTimer;
        /// <summary>
        /// Starts as the group's existing descriptor and is replaced only by OK, so a cancelled
        /// dialog returns the unchanged descriptor.
        /// </summary>
        public GroupDescriptor GroupDescriptor => _groupDescriptor;
        ITypeDescriptorContext _context;
        public GroupDescriptorEditorGUI(ITypeDescriptorContext context)
        {
            InitializeComponent();

            tvServerTags.Sorted = true;
            
            try
            {
                _context = context;
                // When the context instance is an array, the first MachineServerGroup element is
                // used and the other elements are ignored.
                if (_context.Instance is Array)
                {
                    Array pe = (Array)_context.Instance;
                    foreach (Object o in pe)
                    {
                        if (o is MachineServerGroup)
                        {
                            _serverGroup = (MachineServerGroup)o;
                            break;
                        }
                    }
                }
                else
                {
                    if (_context.Instance is MachineServerGroup)
                    {
                        _serverGroup = (MachineServerGroup)_context.Instance;
                    }
                }

                if (_serverGroup != null)
                {
                    txtGroupName.Text = _serverGroup.Name;
                    _groupDescriptor = _serverGroup.GroupDescriptor;
                    if (_groupDescriptor != null && _groupDescriptor.ActiveTags != null && _groupDescriptor.ActiveTags.Count > 0 && cbServers.SelectedIndex < 0)
                    {
                        // Takes the text after the first '@' of the first active tag, e.g.
                        // "Robot.Speed@Ctrl1" gives "Ctrl1"; with no '@', IndexOf returns -1 and
                        // the whole tag is used. DisplayMachine uses this name to preselect a
                        // machine.
                        _activeServerName = _groupDescriptor.ActiveTags[0].Substring(_groupDescriptor.ActiveTags[0].IndexOf('@') + 1);
                    }
                    // Must follow the server name lookup above, since DisplayMachine matches
                    // machines against _activeServerName.
                    DisplayMachine();
                    UpdateActiveTags();
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Set while DisplayMachine fills the machine combo, so that
        /// cbMachines_SelectedIndexChanged skips its repopulation and PopulateMachineServers runs
        /// once, after the selection is final.
        /// </summary>
        bool _selectedMachineByMe;
        void DisplayMachine()
        {            
            _selectedMachineByMe = true;

            cbMachines.Items.Clear();
            // With the global selector every machine in the plant is offered; otherwise only the
            // group's own machine, if it has one.
            if (_serverGroup.UseGlobalMachineSelector)
            {
                int i_activeServerName   = -1;
                foreach (IMachine machine in _serverGroup.API.PlantStructure.GetAllElements<IMachine>())
                {
                    int i =cbMachines.Items.Add(machine);
                    if (i_activeServerName<0
                        && machine.Controller != null
                        && machine.Controller.DataServer != null
                        && machine.Controller.DataServer.Name == _activeServerName)
                    {
                        i_activeServerName = i;
                    }
                }
                // A machine whose controller data server matches the remembered name wins;
                // otherwise the first machine is selected; with no machines nothing is selected.
                if (i_activeServerName>=0)
                {
                    cbMachines.SelectedIndex = i_activeServerName;
                }
                else if (cbMachines.Items.Count > 0)
                {
                    cbMachines.SelectedIndex = 0;
                }
            }
            else if (_serverGroup.Machine != null)
            {                
                cbMachines.Items.Add(_serverGroup.Machine);
                cbMachines.SelectedIndex = 0;
            }
            _selectedMachineByMe = false;
            // Runs even when no machine was added, so the server combo and tag tree are cleared in
            // that case.
            PopulateMachineServers();
        }

        /// <summary>
        /// Builds the tree path for a dotted tag name. Each node is keyed by its cumulative path
        /// and shows only its last segment: "A.B.C" gives nodes keyed "A", "A.B" and "A.B.C" with
        /// texts "A", "B" and "C".
        /// </summary>
        void AddNode(string path)
        {
            string[] parts = path.Split(new char[] { '.' });
            string root = "";
            TreeNodeCollection currentNodes = tvServerTags.Nodes;
            TreeNode[] trr=null;
            TreeNode node = null;
            foreach (string part in parts)
            {
                if (root == "") root = part;
                else root = root + "." + part;

                // Searches only the current level, because keys are full paths and one level's
                // names cannot collide with another's.
                trr = currentNodes.Find(root, false);
                if (trr.Length == 0)
                {
                    node = currentNodes.Add(root, part);
                    currentNodes = node.Nodes;
                }
                else
                {
                    currentNodes = trr[0].Nodes;
                }
            }
            // node is set only when some segment was new, and then it is the leaf, so the leaf's
            // Tag gets the full path. A path that already exists in full, for example one first
            // created as an intermediate node, gets no Tag and so cannot be added from the tree.
            if (node != null)
            {
                node.Tag = root;
            }
        }

        private Button btnOK;
        private Button btnCancel;
        private Button btnBrowse;
        private ComboBox cbServers;
        private Label label1;
        private Label label2;
        private Label label3;
        private ListBox lbActiveTags;
        private Button btnAddTag;
        private Button btnRemoveTag;
        private TextBox txtGroupName;
        private Label label4;
        private Label label5;
        private NumericUpDown numGroupUpdateRate;
        private TreeView tvServerTags;
        private Button btnAddManually;
        private TextBox tbTagNameManually;
        private Label label6;
        private ComboBox cbMachines;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            cbServers = new ComboBox();
            btnOK = new Button();
            btnCancel = new Button();
            btnBrowse = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            lbActiveTags = new ListBox();
            btnAddTag = new Button();
            btnRemoveTag = new Button();
            txtGroupName = new TextBox();
            label4 = new Label();
            label5 = new Label();
            numGroupUpdateRate = new NumericUpDown();
            tvServerTags = new TreeView();
            btnAddManually = new Button();
            tbTagNameManually = new TextBox();
            label6 = new Label();
            cbMachines = new ComboBox();
            ((ISupportInitialize)numGroupUpdateRate).BeginInit();
            SuspendLayout();
            // 
            // cbServers
            // 
            cbServers.DropDownStyle = ComboBoxStyle.DropDownList;
            cbServers.FormattingEnabled = true;
            cbServers.Location = new System.Drawing.Point(222, 25);
            cbServers.Name = "cbServers";
            cbServers.Size = new System.Drawing.Size(203, 21);
            cbServers.TabIndex = 0;
            cbServers.SelectedIndexChanged += cbServers_SelectedIndexChanged;
            // 
            // btnOK
            // 
            btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            btnOK.Location = new System.Drawing.Point(677, 386);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(97, 28);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(780, 386);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(97, 28);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnBrowse
            // 
            btnBrowse.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            btnBrowse.Location = new System.Drawing.Point(12, 386);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(144, 28);
            btnBrowse.TabIndex = 4;
            btnBrowse.Text = "Refresh Available Tags";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(222, 8);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(72, 13);
            label1.TabIndex = 5;
            label1.Text = "Server Name:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 62);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(80, 13);
            label2.TabIndex = 6;
            label2.Text = "Available Tags:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(464, 62);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(67, 13);
            label3.TabIndex = 8;
            label3.Text = "Active Tags:";
            // 
            // lbActiveTags
            // 
            lbActiveTags.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right));
            lbActiveTags.FormattingEnabled = true;
            lbActiveTags.Location = new System.Drawing.Point(464, 78);
            lbActiveTags.Name = "lbActiveTags";
            lbActiveTags.SelectionMode = SelectionMode.MultiExtended;
            lbActiveTags.Size = new System.Drawing.Size(413, 290);
            lbActiveTags.TabIndex = 7;
            // 
            // btnAddTag
            // 
            btnAddTag.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            btnAddTag.Location = new System.Drawing.Point(431, 174);
            btnAddTag.Name = "btnAddTag";
            btnAddTag.Size = new System.Drawing.Size(27, 31);
            btnAddTag.TabIndex = 9;
            btnAddTag.Text = ">>";
            btnAddTag.UseVisualStyleBackColor = true;
            btnAddTag.Click += btnAddTag_Click;
            // 
            // btnRemoveTag
            // 
            btnRemoveTag.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            btnRemoveTag.Location = new System.Drawing.Point(431, 211);
            btnRemoveTag.Name = "btnRemoveTag";
            btnRemoveTag.Size = new System.Drawing.Size(27, 31);
            btnRemoveTag.TabIndex = 10;
            btnRemoveTag.Text = "<<";
            btnRemoveTag.UseVisualStyleBackColor = true;
            btnRemoveTag.Click += btnRemoveTag_Click;
            // 
            // txtGroupName
            // 
            txtGroupName.Location = new System.Drawing.Point(464, 26);
            txtGroupName.Name = "txtGroupName";
            txtGroupName.ReadOnly = true;
            txtGroupName.Size = new System.Drawing.Size(310, 20);
            txtGroupName.TabIndex = 11;
            txtGroupName.Text = "Default";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(461, 9);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(70, 13);
            label4.TabIndex = 12;
            label4.Text = "Group Name:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(778, 9);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(102, 13);
            label5.TabIndex = 14;
            label5.Text = "UpdateRate (msec):";
            // 
            // numGroupUpdateRate
            // 
            numGroupUpdateRate.Increment = new decimal(new int[] { 50, 0, 0, 0 });
            numGroupUpdateRate.Location = new System.Drawing.Point(781, 26);
            numGroupUpdateRate.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numGroupUpdateRate.Minimum = new decimal(new int[] { 20, 0, 0, 0 });
            numGroupUpdateRate.Name = "numGroupUpdateRate";
            numGroupUpdateRate.Size = new System.Drawing.Size(96, 20);
            numGroupUpdateRate.TabIndex = 15;
            numGroupUpdateRate.TextAlign = HorizontalAlignment.Center;
            numGroupUpdateRate.Value = new decimal(new int[] { 250, 0, 0, 0 });
            // 
            // tvServerTags
            // 
            tvServerTags.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left)));
            tvServerTags.HotTracking = true;
            tvServerTags.Location = new System.Drawing.Point(12, 78);
            tvServerTags.Name = "tvServerTags";
            tvServerTags.PathSeparator = ".";
            tvServerTags.Size = new System.Drawing.Size(413, 264);
            tvServerTags.TabIndex = 16;
            tvServerTags.MouseDoubleClick += tvServerTags_MouseDoubleClick;
            tvServerTags.AfterSelect += tvServerTags_AfterSelect;
            // 
            // btnAddManually
            // 
            btnAddManually.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            btnAddManually.Location = new System.Drawing.Point(431, 337);
            btnAddManually.Name = "btnAddManually";
            btnAddManually.Size = new System.Drawing.Size(27, 31);
            btnAddManually.TabIndex = 17;
            btnAddManually.Text = ">>";
            btnAddManually.UseVisualStyleBackColor = true;
            btnAddManually.Visible = false;
            btnAddManually.Click += btnAddManually_Click;
            // 
            // tbTagNameManually
            // 
            tbTagNameManually.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            tbTagNameManually.Location = new System.Drawing.Point(12, 348);
            tbTagNameManually.MaxLength = 500;
            tbTagNameManually.Name = "tbTagNameManually";
            tbTagNameManually.Size = new System.Drawing.Size(414, 20);
            tbTagNameManually.TabIndex = 18;
            tbTagNameManually.WordWrap = false;
            tbTagNameManually.Enter += tbTagNameManually_Enter;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(9, 8);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(82, 13);
            label6.TabIndex = 20;
            label6.Text = "Machine Name:";
            // 
            // cbMachines
            // 
            cbMachines.DropDownStyle = ComboBoxStyle.DropDownList;
            cbMachines.FormattingEnabled = true;
            cbMachines.Location = new System.Drawing.Point(12, 25);
            cbMachines.Name = "cbMachines";
            cbMachines.Size = new System.Drawing.Size(203, 21);
            cbMachines.TabIndex = 21;
            cbMachines.SelectedIndexChanged += cbMachines_SelectedIndexChanged;
            // 
            // GroupDescriptorEditorGUI
            // 
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(892, 429);
            Controls.Add(cbMachines);
            Controls.Add(label6);
            Controls.Add(tbTagNameManually);
            Controls.Add(btnAddManually);
            Controls.Add(tvServerTags);
            Controls.Add(numGroupUpdateRate);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(txtGroupName);
            Controls.Add(btnRemoveTag);
            Controls.Add(btnAddTag);
            Controls.Add(label3);
            Controls.Add(lbActiveTags);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(btnBrowse);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(cbServers);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GroupDescriptorEditorGUI";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ((ISupportInitialize)numGroupUpdateRate).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// Re-browses the currently selected server.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            StartBrowseTags();
        }

        /// <summary>
        /// Shows the outcome of a browse in the manual-entry text box, then starts a short blink;
        /// the timer's Tag records whether the result was anything other than Success.
        /// </summary>
        void EndBrowseTags(SearchResult result)
        {
            if (InvokeRequired)
            {
                Invoke(new EndBrowseTagsDelegate(EndBrowseTags), new object[] { result });
                return;
            }
            switch (result)
            {
                case SearchResult.Success:
                    tbTagNameManually.Text = "Search complete";
                    break;

                case SearchResult.Incomplete:
                    tbTagNameManually.Text = "Search result is incomplete";
                    break;

                case SearchResult.IncompleteDueResource:
                    tbTagNameManually.Text = "Search result may be incomplete";
                    break;

                case SearchResult.Failure:
                default:
                    tbTagNameManually.Text = "Search Failed!";
                    break;
            }
                Timer blink_timer = new Timer();
                blink_timer.Tick += new EventHandler(blink_timer_Tick);
                blink_timer.Interval = 300;
                blink_timer.Tag = result != SearchResult.Success;
                _blinkTimer = blink_timer;
                blink_timer.Start();
            
        }

        /// <summary>
        /// Each tick swaps the text box colours and raises the interval by one, starting at 300.
        /// The sixth tick (interval 306) ends the blink, after an even number of swaps. The refresh
        /// button is then re-enabled.
        /// </summary>
        private void blink_timer_Tick(object sender, EventArgs e)
        {
            var c = tbTagNameManually.BackColor;
            tbTagNameManually.BackColor = tbTagNameManually.ForeColor;
            tbTagNameManually.ForeColor = c;
            Timer t = (Timer)sender;
            if ((t.Interval = t.Interval + 1) > 305)
            {
                btnBrowse.Enabled = true;
                bool b = (bool)t.Tag;
                // After a result other than Success the box is cleared and made editable again.
                // After Success it keeps its message and stays read-only, and only the foreground
                // is reset.
                if(b)
                {
                    tbTagNameManually.BackColor = Color.White;
                    tbTagNameManually.ReadOnly = false;
                    tbTagNameManually.Text = string.Empty;
                    tbTagNameManually.TextAlign = HorizontalAlignment.Left;
                }
                                    
                tbTagNameManually.ForeColor = Color.Black;                                            
                t.Tick -= new EventHandler(blink_timer_Tick);
                t.Stop();
            }
        }

        delegate void EndBrowseTagsDelegate(SearchResult result);

        /// <summary>
        /// Clears the tree, disables the refresh button and shows the searching style. A running
        /// blink timer is detached first, so it cannot re-enable the button or reset the box during
        /// the new search.
        /// </summary>
        void StartBrowseTags()
        {
            tvServerTags.Nodes.Clear();
            btnBrowse.Enabled = false;
            tbTagNameManually.BackColor = Color.DarkSeaGreen;
            tbTagNameManually.ForeColor = Color.White;
            tbTagNameManually.ReadOnly = true;
            tbTagNameManually.Text = string.Empty;
            tbTagNameManually.TextAlign = HorizontalAlignment.Center;
            tbTagNameManually.Text = "Searching ...";
            if (_blinkTimer != null)
            {
                _blinkTimer.Tick -= new EventHandler(blink_timer_Tick);
                _blinkTimer.Stop();
                _blinkTimer = null;
            }
            // The new generation makes every callback from an earlier browse stale; it is passed
            // to the worker so its callbacks can be checked.
            int generation = ++_browseGeneration;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(BrowseTags), generation);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Both server callbacks go through the generation-checked
        /// wrappers. A missing server or an exception reports Failure, so the refresh button is
        /// re-enabled.
        /// </summary>
        void BrowseTags(object obj)
        {
            int generation = (int)obj;
            try
            {
                if (_currentServer != null)
                {
                    _currentServer.BrowseTags(new TagFound((s, t) => AddNodeIfCurrent(generation, t.TagName)), new TagSearchComplete((s, tags, r) => EndBrowseTagsIfCurrent(generation, r)));
                }
                else
                {
                    EndBrowseTagsIfCurrent(generation, SearchResult.Failure);
                }
            }
            catch (Exception e)
            {
                EndBrowseTagsIfCurrent(generation, SearchResult.Failure);
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// The server can report tags from a non-UI thread, so the call is marshalled to the UI
        /// thread before touching the tree. Tags of an older browse are dropped.
        /// </summary>
        private void AddNodeIfCurrent(int generation, string tagName)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int, string>(AddNodeIfCurrent), new object[] { generation, tagName });
                return;
            }
            if (generation == _browseGeneration)
                AddNode(tagName);
        }

        /// <summary>
        /// A stale completion leaves the text box and the refresh button alone; only the current
        /// browse may end the searching state.
        /// </summary>
        private void EndBrowseTagsIfCurrent(int generation, SearchResult result)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int, SearchResult>(EndBrowseTagsIfCurrent), new object[] { generation, result });
                return;
            }
            if (generation == _browseGeneration)
                EndBrowseTags(result);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Tags are kept in their listed order, as the strings shown in the list box, including
            // their '@' suffix.
            List<string> activeTags = new List<string>();
            foreach (object o in lbActiveTags.Items)
            {
                activeTags.Add(o.ToString());
            }

            _groupDescriptor = new GroupDescriptor((int)numGroupUpdateRate.Value, activeTags);
            Close();
        }

        private void cbServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbServers.SelectedItem == null)
            {
                return;
            }
            // Selecting a server begins a new browse, which also invalidates any browse still
            // running for the previous server.
            _currentServer = (IDataServer)cbServers.SelectedItem;
            if (_currentServer != null)
                StartBrowseTags();
        }

        /// <summary>
        /// Lists the selected machine's controller data server, then its IPS data server, then each
        /// entry of Servers. No server is selected here, so no browse starts until the user picks
        /// one.
        /// </summary>
        void PopulateMachineServers()
        {
            try
            {
                IMachine machine = cbMachines.SelectedItem as IMachine;
                cbServers.Items.Clear();
                tvServerTags.Nodes.Clear();
                if (machine != null)
                {                    
                    if (machine.Controller != null && machine.Controller.DataServer != null)
                    {
                        cbServers.Items.Add(machine.Controller.DataServer);
                    }

                    if (machine.IPS != null && machine.IPS.DataServer != null)
                    {
                        cbServers.Items.Add(machine.IPS.DataServer);
                    }

                    if (machine.Servers != null)
                    {
                        
                        IDataServer ids;
                        foreach (IServer server in machine.Servers)
                        {
                            // A server that is not an IDataServer makes this cast throw; the
                            // exception is logged and the servers added so far remain.
                            ids = (IDataServer)server;                            
                            cbServers.Items.Add(ids);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        void UpdateActiveTags()
        {
            lbActiveTags.Items.Clear();
            if (_serverGroup != null && _groupDescriptor != null)
            {
                foreach (string s in _groupDescriptor.ActiveTags)
                {
                    lbActiveTags.Items.Add(s);
                }
                // The rate must lie within the spin box range of 20 to 100000; otherwise this
                // assignment throws and the constructor's handler logs it.
                numGroupUpdateRate.Value = _groupDescriptor.GroupUpdateRate;
            }
        }

        /// <summary>
        /// An explicit tag name takes precedence; otherwise the selected node's Tag is used, which
        /// is null for intermediate nodes, so nothing is added. An External server appends its own
        /// name and other server types append the type name: "Axis1.Pos" on External server "OPC1"
        /// becomes "Axis1.Pos@OPC1". A tag already listed is not added twice.
        /// </summary>
        void AddActiveTags(string tagName)
        {
            if (_currentServer == null)
                return;

            Object s = null;
            MachineServerType type = _serverGroup.GetMachineServerType(_currentServer);
            if (!string.IsNullOrEmpty(tagName))
            {
                s = tagName;
            }
            else
            { 
                TreeNode node = tvServerTags.SelectedNode;
                if (node != null && node.Tag != null)
                {
                    s = (node.Tag as string);
                }
            }

            if (string.IsNullOrEmpty((string)s))
                return;
            
            s = s + "@" + (type == MachineServerType.External ? _currentServer.Name : type.ToString());
            if (!lbActiveTags.Items.Contains(s))
            {            
                lbActiveTags.Items.Add(s);
            }
        }

        private void btnAddTag_Click(object sender, EventArgs e)
        {
            AddActiveTags(null);
        }

        private void btnRemoveTag_Click(object sender, EventArgs e)
        {
            // The selection is copied first, because removing items changes SelectedItems and
            // would break a direct enumeration.
            Object[] comps = new Object[lbActiveTags.SelectedItems.Count];
            lbActiveTags.SelectedItems.CopyTo(comps, 0);
            foreach (Object o in comps)
            {
                lbActiveTags.Items.Remove(o);
            }
        }

        private void tvServerTags_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            AddActiveTags(null);

        }

        private void tvServerTags_AfterSelect(object sender, TreeViewEventArgs e)
        {            
            // Copies the node's full path into the text box; an intermediate node has no Tag, so
            // the box is cleared.
            tbTagNameManually.Text = e.Node.Tag as string;
            // Selecting in the tree gives control to the tree add button and takes it from the
            // manual one.
            if (!btnAddTag.Enabled || btnAddManually.Enabled)
            {
                btnAddTag.Enabled = true;
                btnAddManually.Enabled = false;
            }
        }

        /// <summary>
        /// Entering the text box does the reverse, enabling the manual add button and disabling the
        /// tree one.
        /// </summary>
        private void tbTagNameManually_Enter(object sender, EventArgs e)
        {
            btnAddManually.Enabled = true;
            btnAddTag.Enabled = false;
        }

        private void btnAddManually_Click(object sender, EventArgs e)
        {
            AddActiveTags(tbTagNameManually.Text);
        }

        private void cbMachines_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made by the user repopulate the servers; changes made by DisplayMachine are
            // skipped while the flag is set.
            if (!_selectedMachineByMe)
                PopulateMachineServers();

        }
    }
}
