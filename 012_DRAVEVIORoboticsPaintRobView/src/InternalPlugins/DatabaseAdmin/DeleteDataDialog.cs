/*
 * Asks for a date range of data to delete and exposes it through From and To. Only the To picker
 * and its label are visible; From is set when the dialog loads and stays hidden. Delete returns
 * OK, but closing with OK is refused while From is not strictly before To.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin
{
  public class DeleteDataDialog : Form
  {
    private IContainer components;
    private Button btnCancel;
    private Button btnDelete;
    private DateTimePicker dtpFrom;
    private DateTimePicker dtpTo;
    private Label lblFrom;
    private Label lblTo;
    private ErrorProvider errorProvider;

    public DeleteDataDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Start point in time for which to delete data from
    /// </summary>
    public DateTime From
    {
      get { return dtpFrom.Value; }
    }

    /// <summary>
    /// End point in time for which to delete data to
    /// </summary>
    public DateTime To
    {
      get { return dtpTo.Value; }
    }  
  
    protected override void OnLoad(EventArgs e)
    {
      // From is five months back and To three months back, so the default range is two months long
      // and passes validation. Since From is hidden, only moving To can make it invalid.
      dtpTo.Value = DateTime.Now.AddMonths(-3);
      dtpFrom.Value = DateTime.Now.AddMonths(-5);
    }

    /// <summary>
    /// Set by btnDelete_Validated and read by the FormClosing handler to decide whether to block
    /// the close.
    /// </summary>
    private bool m_validationFailed;

    /// <summary>
    /// Runs when focus leaves the Delete button and when the dialog closes with OK.
    /// </summary>
    private void btnDelete_Validated(object sender, EventArgs e)
    {
      // Equal times fail too, so From must be strictly earlier. For example, moving To six months
      // back puts it before From and marks the error on dtpTo.
      if (From > To || From == To)
      {
        errorProvider.SetError(dtpTo, "From needs to be before To");
        m_validationFailed = true;
      }
      else
      {
        errorProvider.Clear();
        m_validationFailed = false;
      }
    }

    /// <summary>
    /// Closing with OK is blocked while the range is invalid; Cancel always closes.
    /// </summary>
    private void DeleteDataDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (DialogResult == DialogResult.OK)
      {
        // Re-run here so the flag reflects the current dates, not the last time focus left the
        // Delete button.
        btnDelete_Validated(this, EventArgs.Empty);
      }
      // Prevent closing of the dialog if validation failed
      e.Cancel = DialogResult == DialogResult.OK && m_validationFailed;
    }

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
      components = new Container();
      btnCancel = new Button();
      btnDelete = new Button();
      dtpFrom = new DateTimePicker();
      dtpTo = new DateTimePicker();
      lblFrom = new Label();
      lblTo = new Label();
      errorProvider = new ErrorProvider(components);
      ((ISupportInitialize)errorProvider).BeginInit();
      SuspendLayout();
      // btnCancel
      btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Location = new Point(185, 40);
      btnCancel.Name = "btnCancel";
      btnCancel.Size = new Size(75, 23);
      btnCancel.TabIndex = 0;
      btnCancel.Text = "Cancel";
      btnCancel.UseVisualStyleBackColor = true;
      // btnDelete
      btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnDelete.DialogResult = DialogResult.OK;
      btnDelete.Location = new Point(104, 40);
      btnDelete.Name = "btnDelete";
      btnDelete.Size = new Size(75, 23);
      btnDelete.TabIndex = 1;
      btnDelete.Text = "Delete";
      btnDelete.UseVisualStyleBackColor = true;
      btnDelete.Validated += btnDelete_Validated;
      // dtpFrom
      dtpFrom.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      dtpFrom.Location = new Point(51, -19);
      dtpFrom.Name = "dtpFrom";
      dtpFrom.Size = new Size(200, 20);
      dtpFrom.TabIndex = 2;
      dtpFrom.Visible = false;
      // dtpTo
      dtpTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      dtpTo.Location = new Point(51, 7);
      dtpTo.Name = "dtpTo";
      dtpTo.Size = new Size(200, 20);
      dtpTo.TabIndex = 3;
      // lblFrom
      lblFrom.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      lblFrom.AutoSize = true;
      lblFrom.Location = new Point(12, -15);
      lblFrom.Name = "lblFrom";
      lblFrom.Size = new Size(33, 13);
      lblFrom.TabIndex = 4;
      lblFrom.Text = "From:";
      lblFrom.Visible = false;
      // lblTo
      lblTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      lblTo.AutoSize = true;
      lblTo.Location = new Point(12, 11);
      lblTo.Name = "lblTo";
      lblTo.Size = new Size(23, 13);
      lblTo.TabIndex = 5;
      lblTo.Text = "To:";
      // errorProvider
      errorProvider.ContainerControl = this;
      // DeleteDataDialog
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(272, 75);
      ControlBox = false;
      Controls.Add(lblTo);
      Controls.Add(lblFrom);
      Controls.Add(dtpTo);
      Controls.Add(dtpFrom);
      Controls.Add(btnDelete);
      Controls.Add(btnCancel);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "DeleteDataDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      Text = "Delete data";
      FormClosing += DeleteDataDialog_FormClosing;
      ((ISupportInitialize)errorProvider).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
       
}
