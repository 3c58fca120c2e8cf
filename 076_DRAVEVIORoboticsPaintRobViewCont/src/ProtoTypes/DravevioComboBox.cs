/*
 * Wraps a ComboBox bound both ways to a signal, chosen by name, of an IDataSource. OnInitControl
 * subscribes to the source's OnDataUpdate. Each update is moved to the UI thread, the signal's tag
 * is taken from the update array at the signal's index in the source metadata, and UpdateValue
 * selects the item with the matching value. User selections write the item's value into the most
 * recently received tag. _previousValue and _hasPreviousValue record the last value exchanged in
 * either direction, so echoes are not re-applied. DataSource must be set before OnInitControl
 * runs, or no updates are subscribed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Attributes = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using ComponentModel = System.ComponentModel;
using Drawing = System.Drawing;
using LinqExpressions = System.Linq.Expressions;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    [ControlInfo("Combo Box", "Controls", Attributes.Vendors.None)]
    [System.Drawing.ToolboxBitmap(typeof(CellComboBox), "Resources.Bitmaps.drop_down_list.png")]
    public class DravevioComboBox : ControlBase
    {
        /// <summary>
        /// Used by a user control to log about missing signal, done once for efficiency reasons
        /// </summary>
        private bool _logMissingSignal = true;
        private const char DELETE = '\b';

        private List<CellComboBoxItem> _items = new List<CellComboBoxItem>();
        private bool _showValue;
        IDataSource _dataSource = null;
        /// <summary>
        /// Tag from the latest update that had a valid index; it is kept across updates whose index
        /// is out of range.
        /// </summary>
        IDataServerTag _serverTag;
        private String _signalName;
        /// <summary>
        /// Negative means unresolved: no name, no metadata yet, or a name the metadata's IndexOf
        /// did not find.
        /// </summary>
        private int _signalIndex = -1;
        /// <summary>
        /// Unlike CellComboBox, following the signal is on by default here.
        /// </summary>
        private bool _updateComboBox = true;
        private IContainer components;
        private ComboBox comboBox;

        public DravevioComboBox()
        {
            InitializeComponent();
        }

        public override void OnTranslation(string language)
        {
        }

        /// <summary>
        ///  The property that specifies the datasource that is used to fetch information in run mode
        /// </summary>
        [DesignerVisible(true)]
        [Category("Data")]
        public IDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        ///  The Datasource signal
        /// </summary>
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Data")]
        public string Signal
        {
            get
            {
                return _signalName;
            }
            set
            {
                _signalName = value;

                // Resolves the index at once if metadata is available; otherwise
                // DataSource_ValueChanged retries on each update while the index is negative.
                SetSignalIndex();
            }
        }

        /// <summary>
        /// Tries to get the index of the signal if not already done.
        /// </summary>
        private void SetSignalIndex()
        {
            if (String.IsNullOrEmpty(_signalName))
            {
                _signalIndex = -1;
                return;
            }

            // Missing metadata or tag list keeps the previous index instead of resetting it.
            if ((_dataSource != null) && (_dataSource.MetaData != null) && (_dataSource.MetaData.Tags != null))
            {
                _signalIndex = _dataSource.MetaData.Tags.IndexOf(_signalName);
            }
        }

        /// <summary>
        /// Show the value that is associated to the enum in the dropdown
        /// </summary>
        /// <value><c>true</c> if [show value]; otherwise, <c>false</c>.</value>
        [DesignerVisible(true)]
        [Category("DataComboBox")]
        [Description("Show value in addition to text e.g (1, Program1) instead of (Program1)")]
        public bool ShowValue
        {
            get { return _showValue; }
            set
            {
                _showValue = value;
                foreach (CellComboBoxItem item in Items)
                {
                    item.ShowValue(_showValue);
                }
            }
        }

        /// <summary>
        /// Specifies if the dropdown list should update the selected value when the value is changed somewhere else
        /// </summary>
        /// <value>The update combo box.</value>
        [DesignerVisible(true)]
        [Category("DataComboBox")]
        [Description("Selected value in drowdown will update when value of Signal changes")]
        public bool UpdateComboBoxFromSignal
        {
            get { return _updateComboBox; }
            set { _updateComboBox = value; }
        }

        /// <summary>
        /// Parses the combo box text, so text that is not a whole number reads as 0; setting writes
        /// the number as text.
        /// </summary>
        public int Value
        {
            get
            {
                int returnValue = 0;
                if (Int32.TryParse(comboBox.Text, out returnValue))
                {
                    return returnValue;
                }
                return 0;
            }
            set { comboBox.Text = value.ToString(); }
        }


        /// <summary>
        /// Collection of enum values used by the combobox 
        /// </summary>
        /// <value>The items.</value>
        [DesignerVisible(true)]
        [Editor(typeof(CellComboBoxItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("DataComboBox")]
        [TypeConverter(typeof(CellComboBoxItemListConverter))]
        public List<CellComboBoxItem> Items
        {
            get { return _items; }
            set
            {
                // Stored by reference, and the dropdown is refilled from a snapshot array, so
                // later additions to the list show only after Items is reassigned.
                _items = value;
                foreach (CellComboBoxItem item in Items)
                {
                    item.ShowValue(_showValue);
                }
                comboBox.Items.Clear();
                comboBox.Items.AddRange(_items.ToArray());
            }
        }

        protected override void OnInitControl()
        {
            base.OnInitControl();

            // Subscribes only if a source is set at init; assigning DataSource afterwards adds no
            // handler.
            if (_dataSource != null)
            {
                this.DataSource.OnDataUpdate += new DataUpdateEventHandler(DataSource_ValueChanged);
            }
        }

        private void DataSource_ValueChanged(IDataSource sender, IDataServerTag[] newValue)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Updates may arrive on another thread, so the handler re-posts itself with
                    // the same arguments to the control's thread and returns; the remaining steps
                    // run only on the UI thread.
                    BeginInvoke(new DataUpdateEventHandler(DataSource_ValueChanged), sender, newValue);
                    return;
                }
                if (String.IsNullOrEmpty(_signalName))
                {
                    return;
                }

                // get index of signals if not already done
                if (_signalIndex < 0)
                {
                    SetSignalIndex();
                }

                if (newValue != null)
                {
                    // Example: index 2 with 5 tags takes newValue[2]; index -1 or 5 goes to the
                    // log branch and the earlier tag stays cached.
                    if ((_signalIndex >= 0) && (_signalIndex < newValue.Length))
                    {
                        _serverTag = newValue[_signalIndex];
                    }
                    else
                    {
                        if (_logMissingSignal)
                        {
                            // Clearing the flag before logging limits this message to once per
                            // control instance.
                            _logMissingSignal = false;

                            Logger.Internal.LogMessage(Severity.Debug, Name, "Unable to update value. m_SignalName = {0}, m_SignalIndex = {1}, newValue.Length = {2}\nMetaData = {3}",
                                _signalName, _signalIndex, newValue.Length, (_dataSource != null) && (_dataSource.MetaData != null) ? _dataSource.MetaData.ToString() : "(null)");
                        }
                    }
                }

                // Runs even when newValue is null or the index is bad, re-using the cached tag;
                // UpdateValue's own guard skips an unchanged value.
                UpdateValue();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        private int _previousValue;
        private bool _hasPreviousValue;
        private int _selectedValue;

        private void UpdateValue()
        {
            // Requires the option to be on, a tag received and a non-null value; otherwise the
            // selection is left alone.
            if (_updateComboBox && _serverTag != null && _serverTag.Value != null)
            {
                try
                {
                    // The value goes through double and is cast to int, so it is truncated toward
                    // zero, e.g. 2.9 gives 2 and -1.5 gives -1; non-numeric values throw and are
                    // logged at debug level.
                    var val = (int)Convert.ToDouble(_serverTag.Value);
                    if (!_hasPreviousValue || _previousValue != val)
                    {
                        _previousValue = val;
                        _hasPreviousValue = true;
                        foreach (CellComboBoxItem item in _items)
                        {
                            if (item.Value == val)
                            {
                                comboBox.SelectedItem = item;
                                _selectedValue = val;
                                return;
                            }
                        }
                        // No item has this value, so the selection is cleared; the value is still
                        // remembered, so the same value is not checked again.
                        comboBox.SelectedItem = null;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
        }


        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CellComboBoxItem item = comboBox.SelectedItem as CellComboBoxItem;

            // Nothing is written until at least one update has supplied a tag; before that a
            // selection only changes the display.
            if (item != null && _serverTag != null)
            {
                try
                {
                    if (!_hasPreviousValue || _previousValue != item.Value)
                    {
                        // The value is recorded before the write, so if the tag's setter throws,
                        // choosing the same item again does not retry the write.
                        _previousValue = item.Value;
                        _hasPreviousValue = true;
                        _serverTag.Value = item.Value;
                    }
                }
                catch (FormatException ex)
                {
                    // Conversion failures in the tag's setter go to the operator log as a warning
                    // quoting the value and to the internal log with the exception.
                    Logger.Operator.LogWarningMessage(true, "SignalSetter", "Got FormatException when trying to convert:{0} into a number check that you use ',' and not '.'", item.Value);
                    Logger.Internal.LogException(ex);
                }
                catch (Exception ex)
                {
                    Logger.Operator.LogWarningMessage(true, "SignalSetter", "Got Exception when trying to SetValue, see internal log for more details");
                    Logger.Internal.LogException(ex);
                }
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out one combo box anchored on all sides to fill the control, with its selection
        /// event wired to write to the signal.
        /// </summary>
        private void InitializeComponent()
        {
            comboBox = new ComboBox();
            SuspendLayout();
            comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            comboBox.Location = new System.Drawing.Point(0, 0);
            comboBox.Margin = new Padding(0);
            comboBox.Name = "comboBox";
            comboBox.Size = new System.Drawing.Size(143, 26);
            comboBox.TabIndex = 0;
            comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(comboBox);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            Name = "DravevioComboBox";
            Size = new System.Drawing.Size(143, 24);
            ResumeLayout(false);
        }
    }
}
