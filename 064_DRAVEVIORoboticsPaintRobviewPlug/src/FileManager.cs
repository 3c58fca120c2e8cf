/*
 * Hosts a WPF file manager view inside a Windows Forms plugin panel and runs its toolbar for two
 * trees: a local file system tree and a remote tree bound to the machine chosen in the plant
 * structure selector. OnPluginInit wires the user-access and machine-selection events, applies
 * their current state once, then restores the last file system root from per-plugin settings. The
 * view reports root changes back through SaveRootPathToSettings, so the root persists across
 * sessions. Login changes, machine changes and tree enable events all recompute the toolbar state,
 * and the set-root buttons depend on full access to SetRootCommand.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.Settings;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using System.ComponentModel.Design;
using DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.Properties;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree;

namespace DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager
{
  [UASFunction("SetRootCommand", "Allow users to set root folder")]
  [PluginInfo("File Manager", "Technology Preview", "resources.cabinet_open24.png")]
  public class FileManager : PluginBase
  {
    /// <summary>
    /// Cached result of the access check for SetRootCommand, refreshed on each login change and
    /// read by SetRootAccess.
    /// </summary>
    private AccessLevel _setRootAccess;
    private readonly string FileSystemRootPath = "FileSystemRootPath";
    /// <summary>
    /// Starts empty, so with no stored setting the startup call in OnPluginInit passes the empty
    /// string, the same value the 'set root to top' button sends.
    /// </summary>
    private string _rootPath = String.Empty;
    /// <summary>
    /// Per-plugin settings looked up by this type; when null, the root is neither loaded nor saved.
    /// </summary>
    private PluginSettings settings;
    private IMachineSelector _machineSelector;
    /// <summary>
    /// Currently selected machine; null keeps the remote tree's refresh button disabled.
    /// </summary>
    private IMachine _machine;

    public FileManager()
    {
      InitializeComponent();

      // Back-reference so the view can save root changes and query set-root access.
      fileManagerView.ParentPlugin = this;
      settings = GlobalSettings.Current[this.GetType()];

      fileManagerView.fileSystemTree.EnabledChanged += new EventHandler<EnabledChangeEventArgs>(fileSystemTree_EnabledChanged);
      fileManagerView.machineTree.EnabledChanged += new EventHandler<EnabledChangeEventArgs>(machineTree_EnabledChanged);
    }

    protected override void OnPluginInit()
    {
      Plugin.Menu = this.toolStrip1;

      base.API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
      // Called once directly so the buttons reflect the current user's access without waiting for
      // the next login change.
      UAS_OnUserLoginChanged();

      _machineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
      _machineSelector.SelectedChangedEvent += _machineSelector_SelectedMachineChangedEvent;
      // Applies a machine that is already selected, so the remote tree is filled without waiting
      // for a selection change.
      if (_machineSelector.Selected != null)
      {
        _machineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(_machineSelector.Selected));
      }

      // Must run before SetFileSystemRoot, which uses the loaded _rootPath.
      LoadRootPathFromSettings();
      SetFileSystemRoot(_rootPath);
    }

    private void UAS_OnUserLoginChanged()
    {
      _setRootAccess = this.API.UAS.GetAccessLevel(this.Plugin, "SetRootCommand");
      EnableFileSystemToolStripButtons();
      EnableMachineToolStripButtons();
    }

    private void _machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
    {
      _machine = e.Machine;

      fileManagerView.SetMachine(_machine);

      EnableFileSystemToolStripButtons();
      EnableMachineToolStripButtons();
    }

    /// <summary>
    /// True only for FullAccess; any lower level disables the set-root buttons and the view's
    /// set-root menu item.
    /// </summary>
    internal bool SetRootAccess()
    {
      return _setRootAccess == AccessLevel.FullAccess;
    }

    /// <summary>
    /// Mirrors the tree's enabled state onto its refresh button; re-enabling goes through the
    /// normal rule, so the button stays off while no machine is selected.
    /// </summary>
    private void machineTree_EnabledChanged(object sender, EnabledChangeEventArgs e)
    {
      if (e.Enabled)
      {
        EnableMachineToolStripButtons();
      }
      else
      {
        DisableMachineToolStripButtons();
      }
    }

    /// <summary>
    /// Re-enabling reapplies the access check, so the set-root buttons return only for users with
    /// full access.
    /// </summary>
    private void fileSystemTree_EnabledChanged(object sender, EnabledChangeEventArgs e)
    {
      if (e.Enabled)
      {
        EnableFileSystemToolStripButtons();
      }
      else
      {
        DisableFileSystemToolStripButtons();
      }
    }

    /// <summary>
    /// Called from login, machine and tree events that may arrive off the UI thread; then it
    /// re-posts itself with BeginInvoke and returns, so the update happens later on the UI thread.
    /// </summary>
    private void EnableFileSystemToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(EnableFileSystemToolStripButtons));
        return;
      }

      tsbRefreshFileSystemTree.Enabled = true;

      tsbSetRootFileSystemTree.Enabled = SetRootAccess();
      tsbSetRootToTop.Enabled = SetRootAccess();
    }

    private void DisableFileSystemToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(DisableFileSystemToolStripButtons));
        return;
      }

      tsbRefreshFileSystemTree.Enabled = false;

      tsbSetRootFileSystemTree.Enabled = false;
      tsbSetRootToTop.Enabled = false;
    }

    private void EnableMachineToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(EnableMachineToolStripButtons));
        return;
      }

      tsbRefreshMachineTree.Enabled = (_machine != null);
    }

    private void DisableMachineToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(DisableMachineToolStripButtons));
        return;
      }

      tsbRefreshMachineTree.Enabled = false;
    }

    private void tsbRefreshFileSystemTree_Click(object sender, EventArgs e)
    {
      fileManagerView.RefreshFileSystemTree();
    }

    private void tsbRefreshMachineTree_Click(object sender, EventArgs e)
    {
      fileManagerView.RefreshMachineTree();
    }

    /// <summary>
    /// Passes null rather than a path; the tree's SetRootCommand decides what a null root means, as
    /// distinct from the empty string sent by the 'to top' button.
    /// </summary>
    private void tsbSetRootFileSystemTree_Click(object sender, EventArgs e)
    {
      SetFileSystemRoot(null);
    }

    /// <summary>
    /// Shows the WPF wait cursor while the root is reset; the finally block clears the override
    /// even if setting the root throws.
    /// </summary>
    private void tsbSetRootToTop_Click(object sender, EventArgs e)
    {
      try
      {
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        SetFileSystemRoot(string.Empty);
      }
      finally
      {
        System.Windows.Input.Mouse.OverrideCursor = null;
      }
    }

    private void SetFileSystemRoot(string path)
    {
      fileManagerView.SetRootPath(path);
    }

    /// <summary>
    /// Leaves _rootPath unchanged when settings are missing or the key holds null.
    /// </summary>
    private void LoadRootPathFromSettings()
    {
      if (settings != null)
      {
        if (settings[FileSystemRootPath] != null)
        {
          _rootPath = settings[FileSystemRootPath];
        }
      }
    }

    /// <summary>
    /// Writes and saves at once; called by the view whenever the file system tree's root changes.
    /// </summary>
    internal void SaveRootPathToSettings(string rootPath)
    {
      if (settings != null)
      {
        settings[FileSystemRootPath] = rootPath;
        settings.Save();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      // Detaches from the selector and the access service so they stop calling into this disposed
      // plugin.
      if (_machineSelector != null)
      {
        _machineSelector.SelectedChangedEvent -= _machineSelector_SelectedMachineChangedEvent;
      }

      this.API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;
      
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbRefreshFileSystemTree = new System.Windows.Forms.ToolStripButton();
            this.tsbRefreshMachineTree = new System.Windows.Forms.ToolStripButton();
            this.tsbSetRootFileSystemTree = new System.Windows.Forms.ToolStripButton();
            this.tsbSetRootToTop = new System.Windows.Forms.ToolStripButton();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.fileManagerView = new DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.FileManagerView();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.tsbRefreshFileSystemTree,
            this.tsbSetRootFileSystemTree,
            this.tsbSetRootToTop,
            this.toolStripSeparator1,
            this.tsbRefreshMachineTree,
            this.toolStripLabel2,
            this.toolStripSeparator2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(334, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.tsbRefreshFileSystemTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRefreshFileSystemTree.Image = global::DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.Properties.Resources.branchFlipped32_2;
            this.tsbRefreshFileSystemTree.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefreshFileSystemTree.Name = "tsbRefreshFileSystemTree";
            this.tsbRefreshFileSystemTree.Size = new System.Drawing.Size(23, 22);
            this.tsbRefreshFileSystemTree.Text = "Refresh tree";
            this.tsbRefreshFileSystemTree.Click += new System.EventHandler(this.tsbRefreshFileSystemTree_Click);
            this.tsbRefreshMachineTree.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRefreshMachineTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRefreshMachineTree.Image = global::DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.Properties.Resources.branchFlipped32_2;
            this.tsbRefreshMachineTree.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefreshMachineTree.Name = "tsbRefreshMachineTree";
            this.tsbRefreshMachineTree.Size = new System.Drawing.Size(23, 22);
            this.tsbRefreshMachineTree.Text = "Refresh tree";
            this.tsbRefreshMachineTree.Click += new System.EventHandler(this.tsbRefreshMachineTree_Click);
            this.tsbSetRootFileSystemTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSetRootFileSystemTree.Enabled = false;
            this.tsbSetRootFileSystemTree.Image = global::DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.Properties.Resources.branch_elementRoot32;
            this.tsbSetRootFileSystemTree.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSetRootFileSystemTree.Name = "tsbSetRootFileSystemTree";
            this.tsbSetRootFileSystemTree.Size = new System.Drawing.Size(23, 22);
            this.tsbSetRootFileSystemTree.Text = "Set Root";
            this.tsbSetRootFileSystemTree.Click += new System.EventHandler(this.tsbSetRootFileSystemTree_Click);
            this.tsbSetRootToTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSetRootToTop.Enabled = false;
            this.tsbSetRootToTop.Image = global::DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.Properties.Resources.branch_elementToTop32;
            this.tsbSetRootToTop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSetRootToTop.Name = "tsbSetRootToTop";
            this.tsbSetRootToTop.Size = new System.Drawing.Size(23, 22);
            this.tsbSetRootToTop.Text = "Set Root to Top";
            this.tsbSetRootToTop.Click += new System.EventHandler(this.tsbSetRootToTop_Click);
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(334, 312);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.fileManagerView;
            this.toolStripLabel1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(54, 22);
            this.toolStripLabel1.Text = "Local:";
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            this.toolStripLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel2.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(73, 22);
            this.toolStripLabel2.Text = "Remote:";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 312);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.elementHost1);
            this.Name = "FileManager";
            this.Text = "Form1";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.Integration.ElementHost elementHost1;
    private FileManagerView fileManagerView;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton tsbRefreshFileSystemTree;
    /// <summary>
    /// Both set-root buttons start disabled and are enabled only by
    /// EnableFileSystemToolStripButtons after the access check.
    /// </summary>
    private System.Windows.Forms.ToolStripButton tsbSetRootFileSystemTree;
    private System.Windows.Forms.ToolStripButton tsbRefreshMachineTree;
    private System.Windows.Forms.ToolStripButton tsbSetRootToTop;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripLabel toolStripLabel2;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

    private IContainer components;
  }
}
