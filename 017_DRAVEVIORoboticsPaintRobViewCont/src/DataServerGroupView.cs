/*
 * Shows live values from an IDataSource as text in one label, refreshed on each OnDataUpdate
 * event. OnInitControl subscribes the handler on the UI thread, and each update is posted again to
 * the label's thread before it is formatted. When Signal is empty, every tag in the update is
 * listed; otherwise only the tag at the signal's cached index in the source's metadata tag list is
 * shown. GetStringValue turns a tag into text, and GetRoundedValue rounds double and float values
 * to ValueDecimals places.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroupView
{
    [ToolboxBitmap(typeof(DataServerGroupView), "data_find.png")]
    [ControlInfo("DRAVEVIO DataServerGroup View",
        "Controls",
        "DRAVEVIO AS, Robotics")]
    public class DataServerGroupView : ControlBase
    {
        public DataServerGroupView()
            : base()
        {
            InitializeComponent();
            // Both the label and the control are transparent, so the parent's background shows
            // through.
            label1.BackColor = Color.Transparent;
            BackColor = Color.Transparent;
        }

        /// <summary>
        /// A value of -1 means not yet resolved; while it is negative, the update handler looks the
        /// name up again.
        /// </summary>
        int m_SignalIndex = -1;
        /// <summary>
        /// Holds the caption last set through Text, which becomes the prefix in single-signal mode.
        /// </summary>
        string m_text = null;
        bool m_ShowTagNames = true;
        int m_ValueDecimals = 3;

        IDataSource m_DataSource = null;
        [Category("Data")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        string m_SignalName = null;
        [Editor(typeof(PluginAPI.Designer.TypeEditors.SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerVisible(true)]
        [Category("Data")]
        public string Signal
        {
            get { return m_SignalName; }
            set
            {
                // The index is looked up here only when the data source, its metadata and its tag
                // list are all set; otherwise it keeps its previous value.
                m_SignalName = value;
                if (
                        null != m_DataSource &&
                    null != m_DataSource.MetaData &&
                    null != m_DataSource.MetaData.Tags
                    )
                {
                    m_SignalIndex = m_DataSource.MetaData.Tags.IndexOf(m_SignalName);
                }
            }
        }

        [DesignerVisible(true)]
        public bool ShowTagNames { get { return m_ShowTagNames; } set { m_ShowTagNames = value; } }

        [DesignerVisible(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return label1.Text;
            }
            set
            {
                // The getter reads label1, which each data update overwrites, so Text returns what
                // is on screen, while m_text keeps the caption that was set.
                label1.Text = value;
                m_text = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DesignerVisible(true)]
        [Category("Appearance")]
        public ContentAlignment TextAlign { get { return label1.TextAlign; } set { label1.TextAlign = value; } }

        [DesignerVisible(true)]
        public int ValueDecimals
        {
            get { return m_ValueDecimals; }
            set
            {
                // Clamps to 0..15, the digit range Math.Round accepts; for example, 20 becomes 15
                // and -2 becomes 0.
                if (15 < value)
                {
                    m_ValueDecimals = 15;
                }
                else if (0 > value)
                {
                    m_ValueDecimals = 0;
                }
                else
                {
                    m_ValueDecimals = value;
                }
            }
        }

        [DesignerVisible(true)]
        public BorderStyle BorderStyle { get { return label1.BorderStyle; } set { label1.BorderStyle = value; } }
        [DesignerVisible(true)]
        public new bool AutoSize { get { return base.AutoSize; } set { base.AutoSize = label1.AutoSize = value; } }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Without auto sizing, the label is stretched to cover the whole control.
            if (!AutoSize) { label1.Size = Size; }
        }

        protected override void OnInitControl()
        {
            // A call from another thread is queued back onto the UI thread, so the subscription is
            // always made there.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(OnInitControl));
            else
            {
                try
                {
                    if (null != DataSource)
                    {
                        DataSource.OnDataUpdate += DataSource_ValueChanged;
                    }
                }
                catch (Exception ex)
                {
                    // A failure to subscribe is logged and not rethrown, so the control still
                    // loads but shows no data.
                    Internal.LogMessage(Severity.Error, "LabelControl", "OnInitControl() - {0}", ex.Message);
                }
            }
        }

        public override void OnTranslation(string language)
        {
        }

        void DataSource_ValueChanged(IDataSource sender, IDataServerTag[] newValue)
        {
            try
            {
                if (label1.InvokeRequired)
                {
                    // Posts the same handler with the same arguments to the label's thread,
                    // because the label may only be changed there.
                    label1.BeginInvoke(new DataUpdateEventHandler(DataSource_ValueChanged), new object[] { sender, newValue });
                }
                else
                {
                    // A null array shows "(null)" and skips all formatting.
                    if (null == newValue) { label1.Text = "(null)"; return; }
                    string stringValue = "";
                    // With no Signal, each tag gets its own line; for example, tags A=1.23456 and
                    // a null entry with ShowTagNames on and 3 decimals give "A: 1.235\n(null)\n".
                    if (string.IsNullOrEmpty(m_SignalName))
                    {
                        try
                        {
                            foreach (var tag in newValue)
                            {
                                if (null != tag)
                                {
                                    if (m_ShowTagNames) { stringValue += tag.Name + ": "; }
                                    stringValue += GetStringValue(tag) + "\n";
                                }
                                else
                                {
                                    stringValue += "(null)\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // If an exception occurs partway through, the text built so far is
                            // kept and "???" is added after it.
                            stringValue += "???\n";
                            PluginAPI.Logger.Internal.LogException(ex);
                        }
                    }
                    else
                    {
                        // This lookup does not check DataSource or MetaData for null; an exception
                        // thrown here reaches the outer catch, and the label shows "???".
                        if (0 > m_SignalIndex) { m_SignalIndex = DataSource.MetaData.Tags.IndexOf(m_SignalName); }
                        // The index must fall inside this update's array; if it does not, the
                        // problem is logged and stringValue stays empty, so the label is cleared.
                        if (0 <= m_SignalIndex
                                && m_SignalIndex < newValue.Length)
                        {
                            var tag = newValue[m_SignalIndex];
                            stringValue = GetStringValue(tag);
                            // The prefix is the control's own caption, not the tag name; for
                            // example, Text "Speed" and value 2.5 give "Speed: 2.5".
                            if (m_ShowTagNames) { stringValue = m_text + ": " + stringValue; }
                        }
                        else
                        {
                            PluginAPI.Logger.Internal.LogMessage(
                                Severity.Error,
                                Name,
                                "Unable to update value. m_SignalName = {0}, m_SignalIndex = {1}, newValue.Length = {2}\nMetaData = {3}",
                                m_SignalName,
                                m_SignalIndex,
                                newValue.Length,
                                (null != m_DataSource && null != m_DataSource.MetaData) ? m_DataSource.MetaData.ToString() : "(null)");
                        }
                    }

                    label1.Text = stringValue;
                }
            }
            catch (Exception ex)
            {
                // Any failure while formatting or marshalling shows "???" instead of a stale
                // value.
                label1.Text = "???";
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }


        /// <summary>
        /// Starts from value.ToString() and replaces it only for double or float, whether given
        /// directly or held in a tag's Value; for example, 3.14159 with 2 decimals gives "3.14". A
        /// tag holding any other type falls back to the tag's own ToString.
        /// </summary>
        string GetRoundedValue(object value)
        {
            string val = value.ToString();
            if (value is IDataServerTag)
            {
                var tag = value as IDataServerTag;
                if (tag.Value is double)
                {
                    double dv = Math.Round((double)tag.Value, m_ValueDecimals);
                    val = dv.ToString();
                }
                else if (tag.Value is float)
                {
                    double dv = Math.Round((float)tag.Value, m_ValueDecimals);
                    val = dv.ToString();
                }
            }
            else if (value is double)
            {
                double dv = Math.Round((double)value, m_ValueDecimals);
                val = dv.ToString();
            }
            else if (value is float)
            {
                double dv = Math.Round((float)value, m_ValueDecimals);
                val = dv.ToString();
            }
            return val;
        }

        string GetStringValue(IDataServerTag tag)
        {
            string stringValue = "";
            // For a list of data nodes, each node with children becomes a bracketed row of rounded
            // child values; for example, nodes with children (1.0, 2.0) and (3.0) give
            // "\n[1,2]\n[3]". A node without children is printed with ToString.
            if (null != tag && tag.Value is List<PluginAPI.Data.IDataNode>)
            {
                List<PluginAPI.Data.IDataNode> items = tag.Value as List<PluginAPI.Data.IDataNode>;
                foreach (var item in items)
                {
                    if (null != item.Children && item.Children.Count > 0)
                    {
                        foreach (var child in item.Children)
                        {
                            // The first child opens the bracket on a new line, and later children
                            // are added after commas.
                            if (item.Children.IndexOf(child) == 0)
                            {
                                stringValue += "\n[" + GetRoundedValue(child);
                            }
                            else
                            {
                                stringValue += "," + GetRoundedValue(child);
                            }
                        }
                        stringValue += "]";
                    }
                    else
                    {
                        // The position is found with IndexOf on the node list, so only the entry
                        // found at index 0 gets the plain leading newline.
                        if (items.IndexOf(item) == 0)
                        {
                            stringValue += "\n" + item.ToString();
                        }
                        else
                        {
                            stringValue += ",\n" + item.ToString();
                        }
                    }
                }
            }
            else if (null != tag && tag.Value is IList)
            {
                // Any other list puts each rounded element on its own line with a trailing
                // newline; for example, [1.23456, 2] with 2 decimals gives "\n1.23,\n2\n".
                var items = tag.Value as IList;
                stringValue = "";
                foreach (var item in items)
                {
                    // An empty string marks the first element, since every element written
                    // afterwards begins with "\n".
                    if (stringValue == "")
                    {
                        stringValue = "\n" + GetRoundedValue(item);
                    }
                    else
                    {
                        stringValue += ",\n" + GetRoundedValue(item);
                    }
                }
                stringValue += "\n";
            }
            else if (null != tag)
            {
                // The whole tag is passed on, so GetRoundedValue can round its Value or fall back
                // to the tag's text.
                stringValue = GetRoundedValue(tag);
            }
            else
            {
                stringValue = "(null)";
            }

            return stringValue;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container when disposing, then lets the base class
            // finish.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "DataServerGroupView";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DataServerGroupView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.label1);
            this.Name = "DataServerGroupView";
            this.Size = new System.Drawing.Size(93, 13);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
