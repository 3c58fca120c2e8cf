using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.SignalSetter
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
    
    /// <summary>
    /// SignalSetter plugin, used for setting digital or analog values
    /// Note! This DOES NOT control settings (i.e. valve position)! This is simply used to set the DO/AOs.
    /// </summary>
    [ControlInfo("SignalSetter", "Controls", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(SignalSetter), "note_edit.png")]
    public partial class SignalSetter : ControlBase
    {
        // The datasource of this plugin
        private IDataSource m_DataSource = null;

        // The index of the signal
        private int m_SignalIndex = -1;

        // The name of the signal
        private string m_SignalName = "";

        // The displayed name of this plugin
        private string m_DisplayName = "";

        // Keep track of what value to show
        private IDataServerTag m_serverTag = null;

        // Number of decimals on the displayed value
        private int m_ValueDecimals = 3;

        // true when we are typing a new value
        private bool m_bInputting = false;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SignalSetter()
        {
            // The caption is cleared so the designer text "DisplayName" does not size the label;
            // SetGUIPositions then fits the text box to an empty caption.
            InitializeComponent();
            lblDisplayName.Text = "";
            SetGUIPositions();
        }

        /// <summary>
        /// OnInitControl
        /// </summary>
        protected override void OnInitControl()
        {
            // Subscribes only if a data source is already assigned at initialisation. Assigning
            // DataSource later does not subscribe.
            if (m_DataSource != null)
            {
                DataSource.OnDataUpdate += new DataUpdateEventHandler(DataSource_ValueChanged);
            }
        }

        /// <summary>
        /// OnTranslation, no strings in this control
        /// </summary>
        /// <param name="language">what language to translate to</param>
        public override void OnTranslation(string language)
        {
        }

        /// <summary>
        /// Called when the system detects a data update (i.e. something changed on a tag)
        /// This will be called when RWS tells the gateway that at least 1 tag has been changed
        /// on that particular rapid task.
        /// </summary>
        /// <param name="sender">The datasource</param>
        /// <param name="newValue">the updated value</param>
        private void DataSource_ValueChanged(IDataSource sender, IDataServerTag[] newValue)
        {
            try
            {
                // The data source may raise updates off the UI thread. BeginInvoke queues this
                // handler on the UI thread without blocking the caller, and the return keeps the
                // body from also running here.
                if (InvokeRequired == true)
                {
                    DataUpdateEventHandler updateEvent = new DataUpdateEventHandler(DataSource_ValueChanged);
                    BeginInvoke(updateEvent, new object[] { sender, newValue });
                    return;
                }

                if (String.IsNullOrEmpty(m_SignalName)) return;

                // SetSignalIndex leaves the index unchanged while metadata or tags are missing, so
                // resolution is retried on each update until it succeeds.
                if (m_SignalIndex < 0)
                {
                    SetSignalIndex();
                }
                if (newValue != null)
                {
                    // If the index is out of range, the previous tag is kept and only a debug
                    // message is logged.
                    if (m_SignalIndex >= 0 && m_SignalIndex < newValue.Length)
                    {
                        m_serverTag = newValue[m_SignalIndex];
                    }
                    else
                    {
                        Logger.Internal.LogMessage(Severity.Debug, Name,
                            "Unable to update value. m_SignalName = {0}, m_SignalIndex = {1}, newValue.Length = {2}\nMetaData = {3}",
                            m_SignalName, m_SignalIndex, newValue.Length,
                            (m_DataSource != null && m_DataSource.MetaData != null) ? m_DataSource.MetaData.ToString() : "(null)");
                    }
                }

                // Runs even when newValue is null or the index is out of range, so the last known
                // tag is shown again.
                UpdateValue();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so they never leave the event handler.
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// This will determine the index of the signal in IO case
        /// </summary>
        private void SetSignalIndex()
        {
            // An empty name always resets the index to -1, so updates stop until a signal is set.
            if (String.IsNullOrEmpty(m_SignalName))
            {
                m_SignalIndex = -1;
                return;
            }

            if (m_DataSource != null && m_DataSource.MetaData != null && m_DataSource.MetaData.Tags != null)
            {
                m_SignalIndex = m_DataSource.MetaData.Tags.IndexOf(m_SignalName);
            }
        }
        
        /// <summary>
        /// Sets/Gets the displayed Name of the controller
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
            set
            {
                m_DisplayName = value;
                // The label width follows the text, so the text box must be moved and resized.
                lblDisplayName.Text = m_DisplayName;
                SetGUIPositions();
                Invalidate();
            }

        }

        /// <summary>
        /// Sets/Gets the DataSource for the control
        /// This value is acutally used to set property in
        /// the properties window.
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get
            {
                return m_DataSource;
            }
            set
            {
                // Only stores the reference; the update handler is attached in OnInitControl.
                m_DataSource = value;
            }
        }

        /// <summary>
        /// Sets/Gets the name of the signal which the
        /// controller is using
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Signal
        {
            get
            {
                return m_SignalName;
            }
            set
            {
                // The index is recomputed on every name change, so it always matches the current
                // name when metadata is available.
                if (value != m_SignalName) m_serverTag = null;
                m_SignalName = value;
                SetSignalIndex();
            }

        }

        /// <summary>
        /// Set the alignment of the text this control
        /// </summary>
        [Category("Appearance")]
        [DesignerVisible(true)]
        [Description("Alignment of Text")]
        public System.Drawing.ContentAlignment TextAlign
        {
            get
            {
                return lblDisplayName.TextAlign;
            }
            set
            {
                lblDisplayName.TextAlign = value;
            }
        }

        /// <summary>
        /// Set the font of the control
        /// </summary>
        [Category("Appearance")]
        [DesignerVisible(true)]
        [Description("Font used on Text")]
        public new Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                lblDisplayName.Font = value;
                txtValue.Font = value;
                // base.Font is set before SetGUIPositions because the measurement uses Font, which
                // returns base.Font.
                base.Font = value;
                SetGUIPositions();
            }
        }

        /// <summary>
        /// Called when this controller changes size
        /// update the GUI controls to fit the new size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignalSetter_SizeChanged(object sender, EventArgs e)
        {
            SetGUIPositions();
        }

        /// <summary>
        /// Set the position of the GUI controls, used to make the controller 
        /// responsive to update
        /// </summary>
        private void SetGUIPositions()
        {
            /// Get the width of the display string (based on font and so on)
            Size stringSize = System.Windows.Forms.TextRenderer.MeasureText(lblDisplayName.Text, Font);
            // Changing the width raises lblDisplayName.SizeChanged, which calls this method again.
            // The second pass sets the same width, so it stops there.
            lblDisplayName.Width = stringSize.Width;
            
            // set the text box directly to the right of the display name
            // with 5 pixels margin
            txtValue.Location = new Point(lblDisplayName.Location.X + lblDisplayName.Width + 5, txtValue.Location.Y);
            
            // Make the text box as large as the rest of the controller
            txtValue.Size = new Size(ClientRectangle.Width - txtValue.Location.X, ClientRectangle.Height);
        }

        /// <summary>
        /// Sets the value of the IO signal
        /// </summary>
        private void SetValue()
        {
            try
            {
                // With no tag bound, the text is only cleared and nothing is written. A
                // FormatException from converting the typed string is caught below.
                if (m_serverTag != null)
                {
                    // Not that we should set the value, so that we won't be updated
                    // until RWS has told the client (RobView in this case) that things
                    // has in fact changed.
                    m_serverTag.Value = txtValue.Text;
                }

                // Reached only if the write did not throw. On failure the typed text and input
                // mode stay, so the operator can correct the value. On success the box stays empty
                // until the next data update.
                txtValue.Text = "";
                m_bInputting = false;
            }
            catch (FormatException fe)
            {
                Logger.Operator.LogWarningMessage(true, "SignalSetter", "Got FormatException when trying to convert:{0} into a number" +
                    " check that you use ',' and not '.'", txtValue.Text);
                Logger.Internal.LogException(fe);
            }
            catch (Exception ex)
            {
                Logger.Operator.LogWarningMessage(true, "SignalSetter", "Got Exception when trying to SetValue, see internal log for more details");
                Logger.Internal.LogException(ex);
            }
        }


        /// <summary>
        /// Update the value which is displayed
        /// </summary>
        private void UpdateValue()
        {
            // Only update if we are displaying...
            if (m_bInputting == false)
            {
                // Rounding applies only to float and double. ToString uses the current culture, so
                // with 3 decimals 3.14159 shows as "3.142" or "3,142".
                if (m_serverTag != null && m_serverTag.Value != null)
                {
                    if (m_serverTag.Value is float)
                    {
                        txtValue.Text = Math.Round((System.Single)m_serverTag.Value, m_ValueDecimals).ToString();
                    }
                    else if (m_serverTag.Value is double)
                    {
                        txtValue.Text = Math.Round((System.Double)m_serverTag.Value, m_ValueDecimals).ToString();
                    }
                    else
                    {
                        txtValue.Text = m_serverTag.Value.ToString();
                    }
                }
                else
                {
                    txtValue.Text = "(null)";
                }
            }
        }

        /// <summary>
        /// Set the number of decimals to display in the control
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        public int ValueDecimals
        {
            get
            {
                return m_ValueDecimals;
            }
            set
            {
                // Math.Round accepts only 0 to 15 digits and throws otherwise, so the value is
                // clamped: 20 becomes 15 and -1 becomes 0.
                if (value > 15)
                    m_ValueDecimals = 15;
                else if (value < 0)
                    m_ValueDecimals = 0;
                else
                    m_ValueDecimals = value;
                // Invalidate does not reformat the text; the new decimal count shows on the next
                // data update.
                Invalidate();
            }
        }

        /// <summary>
        /// Called when the user "enters" the control
        /// select all the text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtValue_Enter(object sender, EventArgs e)
        {
            // Input mode is entered only when a tag is bound. Without one, updates keep replacing
            // the text.
            if (m_serverTag != null)
            {
                m_bInputting = true;
                txtValue.SelectAll();
            }
        }

        /// <summary>
        /// Called when the user leaves the control
        /// stop updating the value (unless user press RETURN)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtValue_Leave(object sender, EventArgs e)
        {
            // Leaving without Enter discards the typed text at the next update; nothing is
            // written.
            m_bInputting = false;
        }

        /// <summary>
        /// Called when user presses a key on the keyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marks the Return key as handled; the write happens in SetValue.
                e.Handled = true;
                SetValue();
            }
            else
            {
                // If the user press a key that is not RETURN
                // make sure we are set to show what the user typed
                m_bInputting = true;
            }
        }

        /// <summary>
        /// Called when the font for the control changes
        /// update the positions of the other controls, as the size of the controls
        /// might have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignalSetter_FontChanged(object sender, EventArgs e)
        {
            SetGUIPositions();
        }

        /// <summary>
        /// Called when TextDisplayName changes size
        /// update the positions of the other controls, as the size of the controls
        /// might have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblDisplayName_SizeChanged(object sender, EventArgs e)
        {
            SetGUIPositions();
        }

        /// <summary>
        /// Called when the control is clicked on
        /// we should not update the value here, since the user 
        /// may choose to type a new value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtValue_Click(object sender, EventArgs e)
        {
            // Unlike the Enter handler, this sets input mode even when no tag is bound.
            m_bInputting = true;
        }

        /// <summary>
        /// Dispose of components in this control
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (m_DataSource != null)
            {
                // A new delegate with the same target and method compares equal, so this removes
                // the handler added in OnInitControl.
                DataSource.OnDataUpdate -= new DataUpdateEventHandler(DataSource_ValueChanged);
            }
        }
    }
}
