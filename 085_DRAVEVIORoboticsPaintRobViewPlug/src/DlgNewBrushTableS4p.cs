/*
 * A modal WinForms dialog that collects the name, optional alias, brush count (1–64), channel
 * count (3–5) and per-channel maximum values for a new brush table. The constructor puts the five
 * channel label and text box pairs into arrays, so ActivateChannels can enable the first N of
 * them. A channel count other than -1 fixes the count and locks its control. On OK, the name and
 * maxima are checked. Only on success are TableName and BrushTableS4pCfg set and the dialog closed
 * with DialogResult.OK, so callers should read them only after that result. KeyPress filters limit
 * what can be typed into the name and max-value boxes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
  public class DlgNewBrushTableS4p : System.Windows.Forms.Form
  {
    /// <summary>
    /// The characters that count as letters, ASCII plus Latin-1 accented letters. They are used
    /// both by the name key filter and by the checks in btnOK_Click.
    /// </summary>
    const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿ";

    System.Windows.Forms.Label[] _channelMaxLabelArray;
    System.Windows.Forms.TextBox[] _channelMaxTextBoxArray;

    BrushTableS4pCfg _brushTableS4pCfg;
    string _tableName;

    public DlgNewBrushTableS4p(int numberOfChannels)
    {
      InitializeComponent();
      _channelMaxLabelArray = new[] { 
        lblChannel1, 
        lblChannel2,               
        lblChannel3, 
        lblChannel4,  
        lblChannel5};
      _channelMaxTextBoxArray = new[] { 
        tbChannel1, 
        tbChannel2,               
        tbChannel3, 
        tbChannel4,  
        tbChannel5};
      // -1 leaves the count free. Any other value is assigned to the NumericUpDown, which throws
      // if it lies outside its 3–5 range.
      if (numberOfChannels != -1)
      {
        nudNumberOfChannels.Value = numberOfChannels;
        nudNumberOfChannels.Enabled = false;
      }
      ActivateChannels();
    }

    private void ActivateChannels()
    {
      int numberOfChannels = (int)nudNumberOfChannels.Value;
      // Visits all five pairs; for example, a count of 4 enables channels 1–4 and disables channel
      // 5.
      for (int i = 0; i < 5; i++)
      {
        if (i < numberOfChannels)
        {
          _channelMaxLabelArray[i].Enabled = _channelMaxTextBoxArray[i].Enabled = true;
        }
        else
        {
          _channelMaxLabelArray[i].Enabled = _channelMaxTextBoxArray[i].Enabled = false;
        }
      }
    }

    internal string TableName
    {
      get { return _tableName; }
    }

    /// <summary>
    /// Remains null until an OK click passes validation.
    /// </summary>
    internal BrushTableS4pCfg BrushTableS4pCfg
    {
      get { return _brushTableS4pCfg; }
    }
    /// <summary>
    /// Reused across OK clicks and cleared on each one, so a retry after a validation error does
    /// not append duplicates.
    /// </summary>
    List<double> _channelsMax = new List<double>();
    List<string> _comments = new List<string>();

    private void btnOK_Click(object sender, System.EventArgs e)
    {
      _tableName = tbBrushTableName.Text;
      // Reading _tableName[0] relies on OK being enabled only while the name is non-empty (see
      // tbBrushTableName_TextChanged).
      if (Letters.IndexOf(_tableName[0]) == -1)
      {
        MessageBox.Show(Translation.GetString("textId12", "Brush table name must start with a letter and the rest of the name may contain letters, digits and underscores"), Translation.GetString("textId11", "Not a valid brush table name"));
        return;
      }
      // Repeats the key filter's rule, because text can reach the box without KeyPress, for
      // example by pasting.
      for (int i = 1; i < _tableName.Length; i++)
      {
        if (Letters.IndexOf(_tableName[i]) == -1 &&
          !Char.IsDigit(_tableName[i]) &&
          _tableName[i] != '_')
        {
          MessageBox.Show(Translation.GetString("textId12", "Brush table name must start with a letter and the rest of the name may contain letters, digits and underscores"), Translation.GetString("textId11", "Not a valid brush table name"));
          return;
        }
      }
      // Each brush gets an empty comment, since the configuration derives its brush count from the
      // number of comments.
      int numberOfBrushes = (int)nudNumberOfBrushes.Value;
      _comments.Clear();
      for (int i = 0; i < numberOfBrushes; i++)
        _comments.Add("");
      int numberOfChannels = (int)nudNumberOfChannels.Value;
      _channelsMax.Clear();
      // Only the first numberOfChannels boxes are read. Each value must parse and be >= 0; for
      // example, "1000" passes, while "1.2.3" fails and the dialog stays open.
      for (int i = 0; i < numberOfChannels; i++)
      {        
        double _channelMax;
        // The key filter allows '.', so parsing uses the invariant culture, where '.' is always
        // the decimal point.
        if (Double.TryParse(_channelMaxTextBoxArray[i].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _channelMax) && _channelMax >= 0d)
          _channelsMax.Add(_channelMax);
        else
        {
          MessageBox.Show(Translation.GetString("textId10"), Translation.GetString("textId9"));
          return;
        }
      }
      // An empty alias falls back to the table name.
      string _aliasName = tbAliasName.Text.Equals(string.Empty) ? _tableName : tbAliasName.Text;      
      _brushTableS4pCfg = new BrushTableS4pCfg(_aliasName, _channelsMax, _comments);      

      //Close
      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    private void nudNumberOfChannels_ValueChanged(object sender, System.EventArgs e)
    {
      // Re-enables or disables the channel boxes whenever the count changes.
      ActivateChannels();
    }

    private void tbBrushTableName_TextChanged(object sender, System.EventArgs e)
    {
      // Keeps OK disabled while the name is empty, which also guards the first-character check in
      // btnOK_Click.
      if (String.IsNullOrEmpty(tbBrushTableName.Text))
      {
        btnOK.Enabled = false;
      }
      else
      {
        btnOK.Enabled = true;
      }      
    }

    private void tbBrushTableName_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Drops any key that is not a letter, digit or underscore, but lets control keys such as
      // Backspace through.
      if (Letters.IndexOf(e.KeyChar) == -1 &&
        !Char.IsDigit(e.KeyChar) &&
        !Char.IsControl(e.KeyChar) &&
        e.KeyChar != '_')
      {
        e.Handled = true;
      }
    }

    private void tbChannel_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Allows only digits, '.' and control keys, so no sign or exponent can be typed.
      if (!Char.IsDigit(e.KeyChar) &&
        !Char.IsControl(e.KeyChar) &&
        e.KeyChar !='.')
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Contained components are released only on explicit disposal, not on the finalizer path.
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }


    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lblBrushTableName = new System.Windows.Forms.Label();
      this.lblAliasName = new System.Windows.Forms.Label();
      this.lblNumberOfChannels = new System.Windows.Forms.Label();
      this.lblNumberOfBrushes = new System.Windows.Forms.Label();
      this.gbMaxValues = new System.Windows.Forms.GroupBox();
      this.tbChannel5 = new System.Windows.Forms.TextBox();
      this.tbChannel4 = new System.Windows.Forms.TextBox();
      this.tbChannel3 = new System.Windows.Forms.TextBox();
      this.tbChannel2 = new System.Windows.Forms.TextBox();
      this.tbChannel1 = new System.Windows.Forms.TextBox();
      this.lblChannel5 = new System.Windows.Forms.Label();
      this.lblChannel4 = new System.Windows.Forms.Label();
      this.lblChannel3 = new System.Windows.Forms.Label();
      this.lblChannel2 = new System.Windows.Forms.Label();
      this.lblChannel1 = new System.Windows.Forms.Label();
      this.tbBrushTableName = new System.Windows.Forms.TextBox();
      this.tbAliasName = new System.Windows.Forms.TextBox();
      this.nudNumberOfBrushes = new System.Windows.Forms.NumericUpDown();
      this.nudNumberOfChannels = new System.Windows.Forms.NumericUpDown();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.gbMaxValues.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfBrushes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfChannels)).BeginInit();
      this.SuspendLayout();
      // 
      // lblBrushTableName
      // 
      this.lblBrushTableName.AutoSize = true;
      this.lblBrushTableName.Location = new System.Drawing.Point(12, 16);
      this.lblBrushTableName.Name = "lblBrushTableName";
      this.lblBrushTableName.Size = new System.Drawing.Size(93, 13);
      this.lblBrushTableName.TabIndex = 0;
      this.lblBrushTableName.Text = "BrushTable name:";
      // 
      // lblAliasName
      // 
      this.lblAliasName.AutoSize = true;
      this.lblAliasName.Location = new System.Drawing.Point(12, 46);
      this.lblAliasName.Name = "lblAliasName";
      this.lblAliasName.Size = new System.Drawing.Size(61, 13);
      this.lblAliasName.TabIndex = 1;
      this.lblAliasName.Text = "Alias name:";
      // 
      // lblNumberOfChannels
      // 
      this.lblNumberOfChannels.AutoSize = true;
      this.lblNumberOfChannels.Location = new System.Drawing.Point(12, 106);
      this.lblNumberOfChannels.Name = "lblNumberOfChannels";
      this.lblNumberOfChannels.Size = new System.Drawing.Size(134, 13);
      this.lblNumberOfChannels.TabIndex = 2;
      this.lblNumberOfChannels.Text = "Number of brush channels:";
      // 
      // lblNumberOfBrushes
      // 
      this.lblNumberOfBrushes.AutoSize = true;
      this.lblNumberOfBrushes.Location = new System.Drawing.Point(12, 76);
      this.lblNumberOfBrushes.Name = "lblNumberOfBrushes";
      this.lblNumberOfBrushes.Size = new System.Drawing.Size(99, 13);
      this.lblNumberOfBrushes.TabIndex = 3;
      this.lblNumberOfBrushes.Text = "Number of brushes:";
      // 
      // gbMaxValues
      // 
      this.gbMaxValues.Controls.Add(this.tbChannel5);
      this.gbMaxValues.Controls.Add(this.tbChannel4);
      this.gbMaxValues.Controls.Add(this.tbChannel3);
      this.gbMaxValues.Controls.Add(this.tbChannel2);
      this.gbMaxValues.Controls.Add(this.tbChannel1);
      this.gbMaxValues.Controls.Add(this.lblChannel5);
      this.gbMaxValues.Controls.Add(this.lblChannel4);
      this.gbMaxValues.Controls.Add(this.lblChannel3);
      this.gbMaxValues.Controls.Add(this.lblChannel2);
      this.gbMaxValues.Controls.Add(this.lblChannel1);
      this.gbMaxValues.Location = new System.Drawing.Point(12, 136);
      this.gbMaxValues.Name = "gbMaxValues";
      this.gbMaxValues.Size = new System.Drawing.Size(293, 118);
      this.gbMaxValues.TabIndex = 4;
      this.gbMaxValues.TabStop = false;
      this.gbMaxValues.Text = "Max values";
      // 
      // tbChannel5
      // 
      this.tbChannel5.Location = new System.Drawing.Point(212, 57);
      this.tbChannel5.Name = "tbChannel5";
      this.tbChannel5.Size = new System.Drawing.Size(67, 20);
      this.tbChannel5.TabIndex = 11;
      this.tbChannel5.Text = "1000";
      this.tbChannel5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannel_KeyPress);
      // 
      // tbChannel4
      // 
      this.tbChannel4.Location = new System.Drawing.Point(212, 30);
      this.tbChannel4.Name = "tbChannel4";
      this.tbChannel4.Size = new System.Drawing.Size(67, 20);
      this.tbChannel4.TabIndex = 10;
      this.tbChannel4.Text = "1000";
      this.tbChannel4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannel_KeyPress);
      // 
      // tbChannel3
      // 
      this.tbChannel3.Location = new System.Drawing.Point(68, 84);
      this.tbChannel3.Name = "tbChannel3";
      this.tbChannel3.Size = new System.Drawing.Size(67, 20);
      this.tbChannel3.TabIndex = 9;
      this.tbChannel3.Text = "1000";
      this.tbChannel3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannel_KeyPress);
      // 
      // tbChannel2
      // 
      this.tbChannel2.Location = new System.Drawing.Point(68, 57);
      this.tbChannel2.Name = "tbChannel2";
      this.tbChannel2.Size = new System.Drawing.Size(67, 20);
      this.tbChannel2.TabIndex = 8;
      this.tbChannel2.Text = "1000";
      this.tbChannel2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannel_KeyPress);
      // 
      // tbChannel1
      // 
      this.tbChannel1.Location = new System.Drawing.Point(68, 30);
      this.tbChannel1.Name = "tbChannel1";
      this.tbChannel1.Size = new System.Drawing.Size(67, 20);
      this.tbChannel1.TabIndex = 7;
      this.tbChannel1.Text = "1000";
      this.tbChannel1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChannel_KeyPress);
      // 
      // lblChannel5
      // 
      this.lblChannel5.AutoSize = true;
      this.lblChannel5.Location = new System.Drawing.Point(151, 60);
      this.lblChannel5.Name = "lblChannel5";
      this.lblChannel5.Size = new System.Drawing.Size(58, 13);
      this.lblChannel5.TabIndex = 4;
      this.lblChannel5.Text = "Channel 5:";
      // 
      // lblChannel4
      // 
      this.lblChannel4.AutoSize = true;
      this.lblChannel4.Location = new System.Drawing.Point(151, 33);
      this.lblChannel4.Name = "lblChannel4";
      this.lblChannel4.Size = new System.Drawing.Size(58, 13);
      this.lblChannel4.TabIndex = 3;
      this.lblChannel4.Text = "Channel 4:";
      // 
      // lblChannel3
      // 
      this.lblChannel3.AutoSize = true;
      this.lblChannel3.Location = new System.Drawing.Point(6, 87);
      this.lblChannel3.Name = "lblChannel3";
      this.lblChannel3.Size = new System.Drawing.Size(58, 13);
      this.lblChannel3.TabIndex = 2;
      this.lblChannel3.Text = "Channel 3:";
      // 
      // lblChannel2
      // 
      this.lblChannel2.AutoSize = true;
      this.lblChannel2.Location = new System.Drawing.Point(6, 60);
      this.lblChannel2.Name = "lblChannel2";
      this.lblChannel2.Size = new System.Drawing.Size(58, 13);
      this.lblChannel2.TabIndex = 1;
      this.lblChannel2.Text = "Channel 2:";
      // 
      // lblChannel1
      // 
      this.lblChannel1.AutoSize = true;
      this.lblChannel1.Location = new System.Drawing.Point(6, 33);
      this.lblChannel1.Name = "lblChannel1";
      this.lblChannel1.Size = new System.Drawing.Size(58, 13);
      this.lblChannel1.TabIndex = 0;
      this.lblChannel1.Text = "Channel 1:";
      // 
      // tbBrushTableName
      // 
      this.tbBrushTableName.Location = new System.Drawing.Point(180, 13);
      this.tbBrushTableName.Name = "tbBrushTableName";
      this.tbBrushTableName.Size = new System.Drawing.Size(125, 20);
      this.tbBrushTableName.TabIndex = 1;
      this.tbBrushTableName.TextChanged += new System.EventHandler(this.tbBrushTableName_TextChanged);
      this.tbBrushTableName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbBrushTableName_KeyPress);
      // 
      // tbAliasName
      // 
      this.tbAliasName.Location = new System.Drawing.Point(180, 43);
      this.tbAliasName.Name = "tbAliasName";
      this.tbAliasName.Size = new System.Drawing.Size(125, 20);
      this.tbAliasName.TabIndex = 2;
      // 
      // nudNumberOfBrushes
      // 
      this.nudNumberOfBrushes.Location = new System.Drawing.Point(180, 74);
      this.nudNumberOfBrushes.Maximum = new decimal(new int[] {
            64,
            0,
            0,
            0});
      this.nudNumberOfBrushes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.nudNumberOfBrushes.Name = "nudNumberOfBrushes";
      this.nudNumberOfBrushes.Size = new System.Drawing.Size(125, 20);
      this.nudNumberOfBrushes.TabIndex = 3;
      this.nudNumberOfBrushes.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      // 
      // nudNumberOfChannels
      // 
      this.nudNumberOfChannels.Location = new System.Drawing.Point(180, 104);
      this.nudNumberOfChannels.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
      this.nudNumberOfChannels.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.nudNumberOfChannels.Name = "nudNumberOfChannels";
      this.nudNumberOfChannels.Size = new System.Drawing.Size(125, 20);
      this.nudNumberOfChannels.TabIndex = 4;
      this.nudNumberOfChannels.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
      this.nudNumberOfChannels.ValueChanged += new System.EventHandler(this.nudNumberOfChannels_ValueChanged);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(230, 272);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 13;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOK.Enabled = false;
      this.btnOK.Location = new System.Drawing.Point(143, 272);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 12;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // DlgNewBrushTableS4p
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(317, 307);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.nudNumberOfChannels);
      this.Controls.Add(this.nudNumberOfBrushes);
      this.Controls.Add(this.tbAliasName);
      this.Controls.Add(this.tbBrushTableName);
      this.Controls.Add(this.gbMaxValues);
      this.Controls.Add(this.lblNumberOfBrushes);
      this.Controls.Add(this.lblNumberOfChannels);
      this.Controls.Add(this.lblAliasName);
      this.Controls.Add(this.lblBrushTableName);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DlgNewBrushTableS4p";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Create new S4P+ BrushTable";
      this.gbMaxValues.ResumeLayout(false);
      this.gbMaxValues.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfBrushes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfChannels)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();



    }
    #endregion

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label lblBrushTableName;
    private System.Windows.Forms.Label lblAliasName;
    private System.Windows.Forms.Label lblNumberOfChannels;
    private System.Windows.Forms.Label lblNumberOfBrushes;
    private System.Windows.Forms.GroupBox gbMaxValues;
    private System.Windows.Forms.Label lblChannel5;
    private System.Windows.Forms.Label lblChannel4;
    private System.Windows.Forms.Label lblChannel3;
    private System.Windows.Forms.Label lblChannel2;
    private System.Windows.Forms.Label lblChannel1;
    private System.Windows.Forms.TextBox tbChannel5;
    private System.Windows.Forms.TextBox tbChannel4;
    private System.Windows.Forms.TextBox tbChannel3;
    private System.Windows.Forms.TextBox tbChannel2;
    private System.Windows.Forms.TextBox tbChannel1;
    private System.Windows.Forms.TextBox tbBrushTableName;
    private System.Windows.Forms.TextBox tbAliasName;
    private System.Windows.Forms.NumericUpDown nudNumberOfBrushes;
    private System.Windows.Forms.NumericUpDown nudNumberOfChannels;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOK;      
  }
}
