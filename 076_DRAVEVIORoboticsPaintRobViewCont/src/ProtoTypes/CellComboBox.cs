/*
 * Wraps a single ComboBox and binds it both ways to one argument of a cell group. OnInitControl
 * looks up the CellTag for ArgumentNumber and subscribes to its data changes. Incoming tag values
 * select the item with the same Value when UpdateComboBoxFromSignal is on, and user selections
 * write the chosen item's Value back to the tag. Both directions share previousValue and
 * hasPreviousValue, the last value exchanged either way, so a value just shown is not written back
 * and a value just written is not re-applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    [ControlInfo("Cell Argument ComboBox", "Cell controls", PluginAPI.Attributes.Vendors.None)]
    [ToolboxBitmap(typeof(CellComboBox), "Resources.Bitmaps.arrayView.png")]
    public class CellComboBox : ControlBase
    {
        private const char DELETE = '\b';
        private CellTag _cellTag;

        private List<CellComboBoxItem> _items = new List<CellComboBoxItem>();
        private bool _showValue;
        private bool _updateComboBox;
        private IContainer components;
        private ComboBox comboBox;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CellComboBox" /> class.
        /// </summary>
        public CellComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Property to specify the cell argument number
        /// </summary>
        /// <value>The argument number.</value>
        [DesignerVisible(true)]
        [Category("Command")]
        public PaintCommandsArgs ArgumentNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Show the value that is associated to the enum in the dropdown
        /// </summary>
        /// <value><c>true</c> if [show value]; otherwise, <c>false</c>.</value>
        [DesignerVisible(true)]
        [Category("Command")]
        public bool ShowValue
        {
            get { return _showValue; }
            set
            {
                _showValue = value;
                // Applies the flag to each item already in the list; a list assigned later through
                // Items gets the current flag in that setter.
                foreach(CellComboBoxItem item in Items)
                {
                    item.ShowValue(_showValue);
                }
            }
        }

        /// <summary>
        /// Property to specify the cell group
        /// </summary>
        /// <value>The cell group.</value>
        [DesignerVisible(true)]
        [Category("Command")]
        public CellGroup CellGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Parses the combo box text as an integer, so empty or non-numeric text reads as 0, e.g.
        /// "12" gives 12 and "abc" gives 0; setting writes the number as decimal text.
        /// </summary>
        public int Value
        {
            get
            {
                int returnValue = 0;
                if(Int32.TryParse(comboBox.Text, out returnValue))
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
        [Category("Command")]
        [TypeConverter(typeof(CellComboBoxItemListConverter))]
        public List<CellComboBoxItem> Items
        {
            get { return _items; }
            set
            {
                // The list is kept by reference, but the dropdown is filled from an array
                // snapshot, so items added to the list afterwards appear only when Items is
                // assigned again.
                _items = value;
                foreach(CellComboBoxItem item in Items)
                {
                    item.ShowValue(_showValue);
                }
                comboBox.Items.Clear();
                comboBox.Items.AddRange(_items.ToArray());
            }
        }

        /// <summary>
        /// Specifies if the dropdown list should update the selected value when the value is changed somewhere else
        /// </summary>
        /// <value>The update combo box.</value>
        [DesignerVisible(true)]
        [Category("Command")]
        [Description("Selected value in drowdown will update when value of Signal changes")]
        public bool UpdateComboBoxFromSignal
        {
            get { return _updateComboBox; }
            set { _updateComboBox = value; }
        }

        protected override void OnInitControl()
        {
            base.OnInitControl();

            // In the designer, or without a cell group, no tag is bound, so selections are never
            // written and no data events arrive.
            if (!DesignMode && CellGroup != null)
            {
                CellGroup m_CellGroup = CellGroup;

                // ArgumentNumber is cast to int to pick the group's argument; when GetArg returns
                // null the control stays unbound.
                _cellTag = m_CellGroup.GetArg((int)ArgumentNumber);

                if (_cellTag != null)
                {
                    _cellTag.OnDataChanged += _cellTag_OnDataChanged;
                }
            }
        }

        private void _cellTag_OnDataChanged(PluginAPI.Servers.IDataServerTag tag)
        {
            // Does nothing unless UpdateComboBoxFromSignal is true, and the backing field starts
            // false.
            if (_updateComboBox && _cellTag != null)
            {
                try
                {
                    var val = _cellTag.InternalValue;
                    // Repeated values are skipped; e.g. a tag going 3 then 3 acts once, and a
                    // value of 5 with no item valued 5 clears the selection.
                    if(!hasPreviousValue || previousValue != val)
                    {
                        previousValue = val;
                        hasPreviousValue = true;
                        foreach(CellComboBoxItem item in _items)
                        {
                            if(item.Value == val) {
                                // Because previousValue already equals the item value, any
                                // SelectedIndexChanged raised here does not write the value back
                                // to the tag.
                                comboBox.SelectedItem = item;
                                return;
                            }
                        }
                        comboBox.SelectedItem = null;
                    }

                }
                catch(Exception ex)
                {
                    // Errors while reading the tag or selecting are logged at debug level only,
                    // and the selection stays as it was.
                    Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
        }

        /// <summary>
        /// Last value received from or written to the tag; hasPreviousValue stays false until the
        /// first exchange, so the first value always passes the guard.
        /// </summary>
        private int previousValue; 
        private bool hasPreviousValue;

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CellComboBoxItem item = comboBox.SelectedItem as CellComboBoxItem;

            if(item != null && _cellTag != null)
            {
                // Choosing an item whose value equals the last exchanged value writes nothing to
                // the tag.
                if(!hasPreviousValue || previousValue != item.Value)
                {
                    previousValue = item.Value;
                    hasPreviousValue = true;
                    _cellTag.InternalValue = item.Value;
                }
            }
        }

        public override void OnTranslation(string language)
        {
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            
            // Detaching the handler removes the tag's reference to this control, so the control
            // gets no updates after disposal.
            if (_cellTag != null)
            {
                _cellTag.OnDataChanged -= _cellTag_OnDataChanged;
            }
        }

        /// <summary>
        /// Lays out one combo box at the origin, anchored on all sides so it fills the control,
        /// with its selection event wired to write to the tag.
        /// </summary>
        private void InitializeComponent()
        {
            comboBox = new ComboBox();
            SuspendLayout();
            comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            comboBox.Location = new Point(0, 0);
            comboBox.Margin = new Padding(0);
            comboBox.Name = "textBox";
            comboBox.Size = new Size(143, 24);
            comboBox.TabIndex = 0;
            comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            AutoScaleDimensions = new SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(comboBox);
            Font = new Font("Microsoft Sans Serif", 11.25F);
            Name = "CellInputBox";
            Size = new Size(143, 24);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
