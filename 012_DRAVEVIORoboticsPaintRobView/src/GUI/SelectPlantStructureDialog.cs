/*
 * Lets the user pick one plant structure folder. On construction it lists the subfolders directly
 * under the configured plant structures root in a combo box, preselecting the only one or the
 * configured current one. The caller can read Count to see how many were found, and
 * PlantStructureFolder for the chosen name after Select closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;

namespace DRAVEVIO.Robotics.Paint.RobView.GUI
{
  public class SelectPlantStructureDialog : Form
  {
    /// <summary>
    /// Number of folders listed. It stays 0 if listing the root threw.
    /// </summary>
    private int _count;
    /// <summary>
    /// Stays "Default" unless exactly one folder exists or the user confirms a selection with
    /// Select.
    /// </summary>
    private string _plantStructureFolder = "Default";

    private IContainer components;
    private Button btnSelect;
    private ComboBox cbPlantStructures;
    private Label label1;
    private PictureBox pictureBox1;

    public SelectPlantStructureDialog()
    {
      InitializeComponent();

      PopulatePlantStructureFolders();
    }

    #region Public props

    public string PlantStructureFolder
    {
      get { return _plantStructureFolder; }
    }

    public int Count
    {
      get { return _count; }
    }

    #endregion
    #region Private supporting methods

    private void PopulatePlantStructureFolders()
    {
      try
      {
        string plantStructuresRoot = MainForm.theRobView.Config.PlantStructuresRoot;
        // get all directory names from disk
        string[] folderNames = Directory.GetDirectories(plantStructuresRoot, "*.*", SearchOption.TopDirectoryOnly);
        cbPlantStructures.Items.Clear();
        string name;
        foreach (string fullname in folderNames)
        {
          // Keeps only the text after the last backslash, so C:\Plants\LineA becomes LineA. The
          // combo box holds folder names, not full paths.
          name = fullname.Substring(fullname.LastIndexOf('\\') + 1);
          cbPlantStructures.Items.Add(name);
        }
        // With a single folder it is also stored as the result, so the caller gets a value without
        // the user pressing Select.
        if (cbPlantStructures.Items.Count == 1)
        {
          cbPlantStructures.SelectedIndex = 0;
          _plantStructureFolder = cbPlantStructures.SelectedItem.ToString();
        }
        else
        {
          // Set the current selected item to the one specified in the config file
          cbPlantStructures.SelectedItem = MainForm.theRobView.Config.CurrentPlantStructure;
        }
        _count = cbPlantStructures.Items.Count;
      }
      catch (Exception exp)
      {
        // On failure the list may be empty or partial, and _count is never assigned, so Count
        // reads 0.
        PluginAPI.Logger.Internal.LogException(exp);
      }
    }
    #endregion
    #region eventhandlers

    private void btnSelect_Click(object sender, EventArgs e)
    {
      // With nothing selected, the earlier value is kept: "Default" or the single folder.
      if (cbPlantStructures.SelectedItem != null)
      {
        _plantStructureFolder = cbPlantStructures.SelectedItem.ToString();
      }

      Close();
    }
    #endregion
    #region Designer

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      btnSelect = new Button();
      cbPlantStructures = new ComboBox();
      label1 = new Label();
      pictureBox1 = new PictureBox();
      ((ISupportInitialize)pictureBox1).BeginInit();
      SuspendLayout();
      // btnSelect
      btnSelect.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
      btnSelect.Location = new Point(557, 99);
      btnSelect.Name = "btnSelect";
      btnSelect.Size = new Size(140, 34);
      btnSelect.TabIndex = 0;
      btnSelect.Text = "Select";
      btnSelect.UseVisualStyleBackColor = true;
      btnSelect.Click += btnSelect_Click;
      // cbPlantStructures
      cbPlantStructures.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
      cbPlantStructures.FormattingEnabled = true;
      cbPlantStructures.Location = new Point(185, 103);
      cbPlantStructures.Name = "cbPlantStructures";
      cbPlantStructures.Size = new Size(352, 30);
      cbPlantStructures.TabIndex = 1;
      // label1
      label1.AutoSize = true;
      label1.Font = new Font("Arial Narrow", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
      label1.Location = new Point(181, 24);
      label1.Name = "label1";
      label1.Size = new Size(212, 40);
      label1.TabIndex = 2;
      label1.Text = "There are multiple PlantStructures.\nPlease select the one to use.";
      // pictureBox1
      pictureBox1.Image = Properties.Resources.components1;
      pictureBox1.Location = new Point(12, 24);
      pictureBox1.Name = "pictureBox1";
      pictureBox1.Size = new Size(135, 109);
      pictureBox1.TabIndex = 3;
      pictureBox1.TabStop = false;
      // SelectPlantStructureDialog
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(709, 191);
      ControlBox = false;
      Controls.Add(pictureBox1);
      Controls.Add(label1);
      Controls.Add(cbPlantStructures);
      Controls.Add(btnSelect);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SelectPlantStructureDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Select Current PlantStructure";
      TopMost = true;
      ((ISupportInitialize)pictureBox1).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
    #endregion
  }
}
