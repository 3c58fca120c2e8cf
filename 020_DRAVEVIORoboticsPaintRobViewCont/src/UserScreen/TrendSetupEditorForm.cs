/*
 * Edits a trend setup in a dialog. The constructor copies the setup's axes, filtered signal names
 * and group tags into the embedded legend's analog document and into two list boxes. It then
 * subscribes to the document's change events so both lists are rebuilt whenever the document
 * changes. Selecting an axis loads its values into the edit controls, and switching axes or
 * pressing Ok writes the edits back to the previously shown axis. Ok finally passes the analog
 * document to the device trend setup's Update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
    /// <summary>
    /// Dialog for editing the axes and signal filter of a trend setup.
    /// </summary>
    public class TrendSetupEditorForm : System.Windows.Forms.Form
    {
        #region private fields
        /// <summary>
        /// Setup supplied to the constructor: read by SetupForm and FindSignalInTrendSetup, and
        /// updated from the legend's document in btnOk_Click.
        /// </summary>
        private TrendSetup m_trendSetup;
        /// <summary>
        /// Axis whose values the edit controls currently show; null until the first axis is
        /// selected, and the target of SaveAxisData.
        /// </summary>
        private AnalogAxis m_currentAxis;
        #endregion private fields

        #region public constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TrendSetupEditorForm"/> class.
        /// </summary>
        /// <param name="trendSetup"></param>
        public TrendSetupEditorForm(TrendSetup trendSetup)
        {
            m_trendSetup = trendSetup;

            // SetupForm must run after this call because it fills legend, lstAxis and lstFilter,
            // which are created here.
            InitializeComponent();

            SetupForm();

            this.pnlAxis.Paint += new PaintEventHandler(pnlAxis_Paint);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Translate form using global Translation.
            Translation.TranslateGUI(System.Reflection.Assembly.GetAssembly(this.GetType()), this, null);
        }
        #endregion

        #region public properties
        /// <summary>
        /// Returns the TrendSetup that this editor displays.
        /// </summary>
        public TrendSetup TrendSetup
        {
            get { return m_trendSetup; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Form height is the sum of the docked panel heights: with the designer sizes, showing
        /// gives 300 + 117 + 33 + 125 = 575 and hiding gives 300 + 117 + 33 = 450.
        /// </summary>
        public void ShowAxisConfig(bool value)
        {
            if (value)
            {
                this.Height = pnlFill.Height + pnlMiddle.Height + pnlBottom.Height + pnlAxis.Height;
                pnlAxis.Visible = value;
            }
            else
            {
                this.Height = pnlFill.Height + pnlMiddle.Height + pnlBottom.Height;
                pnlAxis.Visible = value;
            }
        }
        #endregion public methods

        #region private methods
        private void SetupForm()
        {
            // Updates stay suspended during the bulk adds below and resume at the end, followed by
            // a background refresh.
            legend.SuspendUpdate();

            foreach (AnalogAxis axis in m_trendSetup.DeviceTrendSetup.GraphSignalSetup.Axes)
            {
                legend.AnalogDocument.AddAxis(axis);
                lstAxis.Items.Add(axis);
            }

            foreach (string filter in m_trendSetup.DeviceTrendSetup.SignalFilter)
            {
                legend.AnalogDocument.AddSignalToFilter(filter);
                lstFilter.Items.Add(filter);
            }

            legend.Text = m_trendSetup.Name;

            // Random colours are used only for tags with no matching signal in the setup;
            // Next(255) yields 0 to 254, so no channel reaches 255.
            Random random = new Random();
            if (m_trendSetup.GroupDescriptor != null)
            {
                foreach (string tag in m_trendSetup.GroupDescriptor.Tags)
                {
                    // A tag found among the setup's signals reuses that signal object and its
                    // colour rather than creating a new one.
                    AnalogSignal signal = FindSignalInTrendSetup(tag);
                    if (signal == null)
                    {
                        signal = new AnalogSignal();
                        signal.Name = tag;
                        signal.Color = Color.FromArgb(random.Next(255), random.Next(255), random.Next(255));
                    }
                    // Axis lookup by label runs against the axes added to the document above, so
                    // that loop must come first; a label with no match leaves the signal's axis
                    // null.
                    signal.Axis = FindGraphAxis(signal.AxisLabel);
                    legend.AnalogDocument.AddSignal(signal);
                }
            }

            legend.ResumeUpdate();
            legend.UpdateBackground();

            // Handlers are attached only after loading, so they do not run for the initial adds.
            legend.AnalogDocument.OnFilterChanged += AnalogDocument_OnFilterChanged;
            legend.AnalogDocument.OnAxesCollectionChanged += AnalogDocument_OnAxesCollectionChanged;
        }

        /// <summary>
        /// Clearing the list drops the selection, so the axis edit controls are hidden until an
        /// axis is picked again.
        /// </summary>
        private void AnalogDocument_OnAxesCollectionChanged(object sender, AxisChangedEventArgs e)
        {
            SetVisibleOnAxisControls(false);
            lstAxis.Items.Clear();
            foreach (AnalogAxis axis in legend.AnalogDocument.Axes)
            {
                lstAxis.Items.Add(axis);
            }
        }

        /// <summary>
        /// Rebuilds the filter list from the document's current filter names.
        /// </summary>
        private void AnalogDocument_OnFilterChanged(object sender, EventArgs e)
        {
            lstFilter.Items.Clear();
            foreach (string filter in legend.AnalogDocument.SignalFilter)
            {
                legend.AnalogDocument.AddSignalToFilter(filter);
                lstFilter.Items.Add(filter);
            }
        }

        /// <summary>
        /// Returns an AnalogSignal from the TrendSetup object with the specified name.
        /// </summary>
        /// <param name="signalName"></param>
        /// <returns></returns>
        private AnalogSignal FindSignalInTrendSetup(string signalName)
        {
            // Returns the first signal whose name matches exactly (ordinal, case-sensitive string
            // equality), or null if none does.
            foreach (AnalogSignal signal in m_trendSetup.DeviceTrendSetup.GraphSignalSetup.Signals)
            {
                if (signal.Name == signalName)
                    return signal;
            }
            return null;
        }

        /// <summary>
        /// Returns the AnalogAxis from the Analog document instance below whose label 
        /// matches the specified one.
        /// </summary>
        /// <param name="axisLabel"></param>
        /// <returns></returns>
        private AnalogAxis FindGraphAxis(string axisLabel)
        {
            // Returns the first axis whose label matches exactly, or null if none does.
            foreach (AnalogAxis axis in legend.AnalogDocument.Axes)
            {
                if (axis.Label == axisLabel)
                    return axis;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Axis edits are otherwise saved only when the selection changes, so the pending ones are
        /// written here before the document is handed to Update. The button's DialogResult is OK,
        /// so the dialog closes after this handler.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (m_currentAxis != null)
            {
                SaveAxisData();
            }
            m_trendSetup.DeviceTrendSetup.Update(legend.AnalogDocument);
        }

        /// <summary>
        /// Does nothing when no filter entry is selected; otherwise the name is removed from the
        /// document filter and from the list.
        /// </summary>
        private void btnRemoveFilter_Click(object sender, EventArgs e)
        {
            if (lstFilter.SelectedItem != null)
            {
                legend.AnalogDocument.RemoveSignalFromFilter(lstFilter.SelectedItem.ToString());
                lstFilter.Items.Remove(lstFilter.SelectedItem);
            }
        }

        /// <summary>
        /// Reselecting the axis already shown does not reload the controls, so typed values are
        /// kept. Clearing the selection only hides the controls: m_currentAxis is kept, and its
        /// values are still written on Ok.
        /// </summary>
        private void lstAxis_SelectedValueChanged(object sender, EventArgs e)
        {
            AnalogAxis selectedAxis = lstAxis.SelectedItem as AnalogAxis;
            if (selectedAxis != null)
            {
                if (selectedAxis != m_currentAxis)
                {
                    if (m_currentAxis!=null)
                    {
                        SaveAxisData();
                    }
                    m_currentAxis = selectedAxis;
                    SetVisibleOnAxisControls(true);
                    SetValuesOnAxisControls(selectedAxis);
                }
            }
            else
            {
                SetVisibleOnAxisControls(false);
            }
        }

        /// <summary>
        /// Copies the edit controls' values into the axis currently shown.
        /// </summary>
        private void SaveAxisData()
        {
            if (m_currentAxis!=null)
            {
                m_currentAxis.ShowGrid = chkShowGrid.Checked;
                m_currentAxis.AutoScale = chkAutoScale.Checked;
                m_currentAxis.Max = GetNumberFromTextControl(txtMaxVal);
                m_currentAxis.Min = GetNumberFromTextControl(txtMinVal);
            }
        }

        /// <summary>
        /// Text that int.Parse rejects is logged and read as 0; for example "12.5" or an empty box
        /// sets that bound to 0.
        /// </summary>
        private int GetNumberFromTextControl(TextBox textBox)
        {
            try
            {
                return int.Parse(textBox.Text);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                return 0;
            }
        }

        private void SetValuesOnAxisControls(AnalogAxis analogAxis)
        {
            txtMaxVal.Text = analogAxis.Max.ToString();
            txtMinVal.Text = analogAxis.Min.ToString();
            chkShowGrid.Checked = analogAxis.ShowGrid;
            chkAutoScale.Checked = analogAxis.AutoScale;
        }

        private void SetVisibleOnAxisControls(bool value)
        {
            lblTextMaxVal.Visible = value;
            lblTextMinVal.Visible = value;
            txtMaxVal.Visible = value;
            txtMinVal.Visible = value;
            chkAutoScale.Visible = value;
            chkShowGrid.Visible = value;
        }

        /// <summary>
        /// Draws a black line along the panel's top edge as a separator from the filter panel above
        /// it.
        /// </summary>
        private void pnlAxis_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(new Pen(new SolidBrush(Color.Black)), new Point(0, 0), new Point(pnlAxis.Width, 0));
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked panels are laid out from the last added: pnlBottom sits at the bottom, pnlAxis
        /// above it, then pnlMiddle, and pnlFill takes the remaining space. This matches the
        /// designer locations 542, 417 and 300.
        /// </summary>
        private void InitializeComponent()
        {
            DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument analogDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrendSetupEditorForm));
            DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument digitalDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument();
            this.legend = new DRAVEVIO.Robotics.Paint.Controls.Trend.Legend();
            this.btnOk = new System.Windows.Forms.Button();
            this.pnlFill = new System.Windows.Forms.Panel();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlMiddle = new System.Windows.Forms.Panel();
            this.lblTextFilers = new System.Windows.Forms.Label();
            this.btnRemoveFilter = new System.Windows.Forms.Button();
            this.lstFilter = new System.Windows.Forms.ListBox();
            this.pnlAxis = new System.Windows.Forms.Panel();
            this.lblTextAxis = new System.Windows.Forms.Label();
            this.chkShowGrid = new System.Windows.Forms.CheckBox();
            this.lblTextMinVal = new System.Windows.Forms.Label();
            this.lblTextMaxVal = new System.Windows.Forms.Label();
            this.txtMinVal = new System.Windows.Forms.TextBox();
            this.txtMaxVal = new System.Windows.Forms.TextBox();
            this.chkAutoScale = new System.Windows.Forms.CheckBox();
            this.lstAxis = new System.Windows.Forms.ListBox();
            this.pnlFill.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlMiddle.SuspendLayout();
            this.pnlAxis.SuspendLayout();
            this.SuspendLayout();
            // 
            // analogDocument1
            // 
            analogDocument1.Parent = this.legend;
            analogDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("analogDocument1.SignalFilter")));
            // 
            // digitalDocument1
            // 
            digitalDocument1.Parent = this.legend;
            digitalDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("digitalDocument1.SignalFilter")));
            // 
            // legend
            // 
            this.legend.AnalogDocument = analogDocument1;
            this.legend.BackColor = System.Drawing.SystemColors.Control;
            this.legend.Background = System.Drawing.Color.Wheat;
            this.legend.DigitalDocument = digitalDocument1;
            this.legend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legend.Frequency = 200;
            this.legend.GradientBackground = System.Drawing.Color.White;
            this.legend.Location = new System.Drawing.Point(0, 0);
            this.legend.Name = "legend";
            this.legend.Size = new System.Drawing.Size(333, 300);
            this.legend.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(252, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.legend);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(333, 300);
            this.pnlFill.TabIndex = 6;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 542);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(333, 33);
            this.pnlBottom.TabIndex = 7;
            // 
            // pnlMiddle
            // 
            this.pnlMiddle.Controls.Add(this.lblTextFilers);
            this.pnlMiddle.Controls.Add(this.btnRemoveFilter);
            this.pnlMiddle.Controls.Add(this.lstFilter);
            this.pnlMiddle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlMiddle.Location = new System.Drawing.Point(0, 300);
            this.pnlMiddle.Name = "pnlMiddle";
            this.pnlMiddle.Size = new System.Drawing.Size(333, 117);
            this.pnlMiddle.TabIndex = 8;
            // 
            // lblTextFilers
            // 
            this.lblTextFilers.AutoSize = true;
            this.lblTextFilers.Location = new System.Drawing.Point(13, 2);
            this.lblTextFilers.Name = "lblTextFilers";
            this.lblTextFilers.Size = new System.Drawing.Size(106, 13);
            this.lblTextFilers.TabIndex = 2;
            this.lblTextFilers.Text = "Signals filtered away:";
            // 
            // btnRemoveFilter
            // 
            this.btnRemoveFilter.Location = new System.Drawing.Point(248, 94);
            this.btnRemoveFilter.Name = "btnRemoveFilter";
            this.btnRemoveFilter.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveFilter.TabIndex = 1;
            this.btnRemoveFilter.Text = "Remove";
            this.btnRemoveFilter.UseVisualStyleBackColor = true;
            this.btnRemoveFilter.Click += new System.EventHandler(this.btnRemoveFilter_Click);
            // 
            // lstFilter
            // 
            this.lstFilter.FormattingEnabled = true;
            this.lstFilter.Location = new System.Drawing.Point(12, 21);
            this.lstFilter.Name = "lstFilter";
            this.lstFilter.Size = new System.Drawing.Size(311, 69);
            this.lstFilter.TabIndex = 0;
            // 
            // pnlAxis
            // 
            this.pnlAxis.Controls.Add(this.lblTextAxis);
            this.pnlAxis.Controls.Add(this.chkShowGrid);
            this.pnlAxis.Controls.Add(this.lblTextMinVal);
            this.pnlAxis.Controls.Add(this.lblTextMaxVal);
            this.pnlAxis.Controls.Add(this.txtMinVal);
            this.pnlAxis.Controls.Add(this.txtMaxVal);
            this.pnlAxis.Controls.Add(this.chkAutoScale);
            this.pnlAxis.Controls.Add(this.lstAxis);
            this.pnlAxis.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlAxis.Location = new System.Drawing.Point(0, 417);
            this.pnlAxis.Name = "pnlAxis";
            this.pnlAxis.Size = new System.Drawing.Size(333, 125);
            this.pnlAxis.TabIndex = 9;
            // 
            // lblTextAxis
            // 
            this.lblTextAxis.AutoSize = true;
            this.lblTextAxis.Location = new System.Drawing.Point(12, 4);
            this.lblTextAxis.Name = "lblTextAxis";
            this.lblTextAxis.Size = new System.Drawing.Size(29, 13);
            this.lblTextAxis.TabIndex = 17;
            this.lblTextAxis.Text = "Axis:";
            // 
            // chkShowGrid
            // 
            this.chkShowGrid.AutoSize = true;
            this.chkShowGrid.Location = new System.Drawing.Point(226, 98);
            this.chkShowGrid.Name = "chkShowGrid";
            this.chkShowGrid.Size = new System.Drawing.Size(73, 17);
            this.chkShowGrid.TabIndex = 16;
            this.chkShowGrid.Text = "Show grid";
            this.chkShowGrid.UseVisualStyleBackColor = true;
            this.chkShowGrid.Visible = false;
            // 
            // lblTextMinVal
            // 
            this.lblTextMinVal.AutoSize = true;
            this.lblTextMinVal.Location = new System.Drawing.Point(223, 49);
            this.lblTextMinVal.Name = "lblTextMinVal";
            this.lblTextMinVal.Size = new System.Drawing.Size(41, 13);
            this.lblTextMinVal.TabIndex = 14;
            this.lblTextMinVal.Text = "Min val";
            this.lblTextMinVal.Visible = false;
            // 
            // lblTextMaxVal
            // 
            this.lblTextMaxVal.AutoSize = true;
            this.lblTextMaxVal.Location = new System.Drawing.Point(223, 26);
            this.lblTextMaxVal.Name = "lblTextMaxVal";
            this.lblTextMaxVal.Size = new System.Drawing.Size(44, 13);
            this.lblTextMaxVal.TabIndex = 13;
            this.lblTextMaxVal.Text = "Max val";
            this.lblTextMaxVal.Visible = false;
            // 
            // txtMinVal
            // 
            this.txtMinVal.Location = new System.Drawing.Point(270, 49);
            this.txtMinVal.Name = "txtMinVal";
            this.txtMinVal.Size = new System.Drawing.Size(53, 20);
            this.txtMinVal.TabIndex = 12;
            this.txtMinVal.Visible = false;
            // 
            // txtMaxVal
            // 
            this.txtMaxVal.Location = new System.Drawing.Point(270, 23);
            this.txtMaxVal.Name = "txtMaxVal";
            this.txtMaxVal.Size = new System.Drawing.Size(53, 20);
            this.txtMaxVal.TabIndex = 11;
            this.txtMaxVal.Visible = false;
            // 
            // chkAutoScale
            // 
            this.chkAutoScale.AutoSize = true;
            this.chkAutoScale.Location = new System.Drawing.Point(226, 75);
            this.chkAutoScale.Name = "chkAutoScale";
            this.chkAutoScale.Size = new System.Drawing.Size(73, 17);
            this.chkAutoScale.TabIndex = 9;
            this.chkAutoScale.Text = "Autoscale";
            this.chkAutoScale.UseVisualStyleBackColor = true;
            this.chkAutoScale.Visible = false;
            // 
            // lstAxis
            // 
            this.lstAxis.FormattingEnabled = true;
            this.lstAxis.Location = new System.Drawing.Point(12, 23);
            this.lstAxis.Name = "lstAxis";
            this.lstAxis.Size = new System.Drawing.Size(204, 95);
            this.lstAxis.TabIndex = 0;
            this.lstAxis.SelectedValueChanged += new System.EventHandler(this.lstAxis_SelectedValueChanged);
            // 
            // TrendSetupEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(333, 575);
            this.ControlBox = false;
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.pnlMiddle);
            this.Controls.Add(this.pnlAxis);
            this.Controls.Add(this.pnlBottom);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrendSetupEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "DataSourceEditor";
            this.pnlFill.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.pnlMiddle.ResumeLayout(false);
            this.pnlMiddle.PerformLayout();
            this.pnlAxis.ResumeLayout(false);
            this.pnlAxis.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private IContainer components;
        private Button btnOk;
        private Panel pnlFill;
        /// <summary>
        /// Its analog document is the working copy that all edits in this dialog modify.
        /// </summary>
        private Legend legend;
        private Panel pnlBottom;
        private Panel pnlMiddle;
        private Button btnRemoveFilter;
        private ListBox lstFilter;
        private Panel pnlAxis;
        private ListBox lstAxis;
        private CheckBox chkShowGrid;
        private Label lblTextMinVal;
        private Label lblTextMaxVal;
        private TextBox txtMinVal;
        private TextBox txtMaxVal;
        private CheckBox chkAutoScale;
        private Label lblTextFilers;
        private Label lblTextAxis;
    }
}
