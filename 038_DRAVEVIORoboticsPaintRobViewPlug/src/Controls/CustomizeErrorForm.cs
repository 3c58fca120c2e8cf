/*
 * A dialog for editing the custom text attached to one error number: DataBind loads that number's
 * custom error through the event log broker, or creates an empty record when none exists. On load,
 * the stored body is put in the text box. Save then either deletes the record or stores the edited
 * text. DataBind must run before the form is shown, because OnLoad only reads the record DataBind
 * prepared. After the dialog closes, CustomError returns the saved record, or null if the text was
 * cleared.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using System.Reflection;

using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;



namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Controls
{
    public class CustomizeErrorForm : Form
    {
        /// <summary>
        /// Set by DataBind; set to null when Save runs with an empty text box.
        /// </summary>
        private ICustomError m_customError;
        private IEventLogMessageBroker m_broker;
        private IContainer components;
        private Button btnSave;
        private Button btnCancel;
        private TextBox txtCustomError;
        private ToolTip toolTip;

        public CustomizeErrorForm()
        {
            InitializeComponent();

            m_broker = EventLogBrokerFactory.Current.GetEventLogMessageBroker();

        }

        protected override void OnLoad(EventArgs e)
        {
            UpdateControls();
        }

        public ICustomError CustomError
        {
            get
            {
                return m_customError;
            }
        }

        private void UpdateControls()
        {
            // The fill is posted to run after the load completes. Without a prior DataBind the
            // field is null and the box stays empty.
            BeginInvoke((MethodInvoker) delegate ()
            {
                if (m_customError != null)
                {
                   this.txtCustomError.Text = m_customError.CustomBody;
                }

            });
        }

        public void DataBind(int errorNumber)
        {
            // A null result means no stored text yet, so a new record with an empty body is built
            // in memory; it is only stored if Save is pressed with text.
            m_customError = m_broker.GetCustomErrorByErrorNumber(errorNumber);

            if (m_customError == null)
            {
                m_customError = new CustomError();
                m_customError.ErrorNumber = errorNumber;
                m_customError.CustomBody = "";
            }

            Translation.TranslateGUI(Assembly.GetAssembly(GetType()), this, null);
        }


        private void btnSave_Click(object sender, EventArgs e)
        {


            try
            {
                // Empty text means remove the custom error. Only a record with Id above zero is
                // deleted; a new, unsaved one is simply dropped.
                if (txtCustomError.Text == "")
                {
                    if (m_customError.Id > 0)
                    {
                        m_broker.Delete(m_customError);
                    }
                    m_customError = null;
                }
                else
                {
                    // For example, "Oil & paint" becomes "Oil  and  paint" before it is saved.
                    string str = CheckTextForXmlChars(txtCustomError.Text);
                    m_customError.CustomBody = str;
                    m_broker.Save(m_customError);
                }
            }
            catch (Exception ex)
            {
                // On failure the user sees a short message and the exception goes to the internal
                // log. Because btnSave has DialogResult OK, the dialog still closes with OK.
                Operator.LogErrorMessage(true, "Customize Error", "Could not save custom message, see internal log for more details");
                Internal.LogException(ex);
            }
          

        }

        /// <summary>
        /// Only '&amp;' is replaced here; angle brackets are left in and are checked when the text
        /// is displayed.
        /// </summary>
        private string CheckTextForXmlChars(string customText)
        {
            if (customText.Contains("&"))
            {
                return customText.Replace("&", " and ");
            }

            return customText;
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
            this.components = new Container();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.txtCustomError = new TextBox();
            this.toolTip = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.DialogResult = DialogResult.OK;
            this.btnSave.Location = new Point(305, 184);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(224, 184);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtCustomError
            // 
            this.txtCustomError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCustomError.Location = new Point(13, 13);
            this.txtCustomError.Multiline = true;
            this.txtCustomError.Name = "txtCustomError";
            this.txtCustomError.Size = new Size(367, 165);
            this.txtCustomError.TabIndex = 2;
            // 
            // CustomizeErrorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(392, 219);
            this.Controls.Add(this.txtCustomError);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizeErrorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Customize Error";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
