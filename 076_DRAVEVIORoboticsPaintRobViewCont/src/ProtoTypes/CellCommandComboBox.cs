/*
 * Shows a drop-down of cell commands and keeps it in step with the command tag of a CellGroup.
 * During initialization the control subscribes to the tag and, unless UseCustomList is set, fills
 * Items with every PaintCommandIds value. When the tag changes, the matching item is selected
 * without the selection being written back. When the user picks an item, its command is written to
 * the tag. _previousValue is shared by both directions so that a value just read from the tag is
 * not sent again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    [ControlInfo("Cell Command ComboBox", "Cell controls")]
    [ToolboxBitmap(typeof(Controls.ProtoTypes.CellComboBox), "Resources.Bitmaps.arrayView.png")]
    
    public partial class CellCommandComboBox : ControlBase
    {
        private const char DELETE = (char)8;

        private CellCommandTag _cellCommandTag;

        /// <summary>
        /// When false, OnInitControl replaces Items with the full PaintCommandIds list.
        /// </summary>
        private bool _useCustomList;

        private bool _showValue;

        private bool _updateComboBox;

        /// <summary>
        /// Last command value seen from the tag; until one is seen (_hasPreviousValue), any value,
        /// 0 included, counts as a change.
        /// </summary>
        private int _previousValue;
        private bool _hasPreviousValue;

        [DesignerVisible(true)]
        [Category("Command")]
        public bool UseCustomList
        {
            get
            {
                return _useCustomList;
            }

            set
            {
                _useCustomList = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Command")]
        public bool ShowValue
        {
            get
            {
                return _showValue;
            }

            set
            {
                _showValue = value;
                // Affects only the text of items already in the list; the combo box redraws the
                // new suffix when it next formats them.
                foreach (var item in Items)
                {
                    item.ShowValue(_showValue);
                }
            }
        }

        [DesignerVisible(true)]
        [Category("Command")]
        public CellGroup CellGroup { get; set; }

        /// <summary>
        /// Parses the combo box text. A text such as "Start, 3", shown when the value suffix is on,
        /// fails to parse and yields 0.
        /// </summary>
        public int Value
        {
            get
            {
                int value = 0;
                if (int.TryParse(comboBox.Text, out value))
                    return value;
                else return 0;
            }

            set
            {
                comboBox.Text = value + "";
            }
        }

        private List<CellComboBoxItem> _items = new List<CellComboBoxItem>();
        
        [DesignerVisible(true)]
        [Editor(typeof(CellComboBoxItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Command")]
        [TypeConverter(typeof(CellComboBoxItemListConverter))]
        public List<CellComboBoxItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Each item's value suffix is set from UseCustomList here, and a later ShowValue
                // assignment overrides it.
                _items = value;
                foreach (var item in Items)
                {
                    item.ShowValue(_useCustomList);
                }
                // Combo box entries are rebuilt only through this setter, so changes made to the
                // returned list are not shown.
                comboBox.Items.Clear();
                comboBox.Items.AddRange(_items.ToArray());
            }
        }

        [DesignerVisible(true)]
        [Category("Command")]
        [Description("Selected value in drowdown will update when value of Signal changes")]
        public bool UpdateComboBoxFromSignal
        {
            get
            {
                return _updateComboBox;
            }

            set
            {
                _updateComboBox = value;
            }
        }

        public CellCommandComboBox()
        {
            this.InitializeComponent();
        }

        protected override void OnInitControl()
        {
            base.OnInitControl();

            if (!this.DesignMode)
            {
                if (this.CellGroup != null)
                {
                    // The tag subscription exists only outside design mode and only when a
                    // CellGroup is set; Dispose detaches it.
                    _cellCommandTag = this.CellGroup.GetCommandTag();
                    _cellCommandTag.OnDataChanged += _cellTag_OnDataChanged;
                }

                if (!_useCustomList)
                {
                    this.BeginInvokeCheckDisposed(() =>
                    {
                        List<CellComboBoxItem> fillList = new List<CellComboBoxItem>();

                        foreach (var paintCommand in Enum.GetValues(typeof(PaintCommandIds)))
                        {
                            PaintCommandIds oversættelse = (PaintCommandIds)paintCommand;

                            // Each enum member becomes an item whose text is its name and whose
                            // value is its numeric value, for example an item with Value
                            // (int)PaintCommandIds.Unknown.
                            fillList.Add(new CellComboBoxItem(oversættelse.ToString(), (int)paintCommand, oversættelse));
                        }

                        Items = fillList;
                    });
                }
            }
        }

        private void _cellTag_OnDataChanged(IDataServerTag tag)
        {
            if (_updateComboBox && _cellCommandTag != null)
            {
                try
                {
                    // The selection handler is detached around the deferred selection so that
                    // mirroring the tag into the combo box does not send the same value back.
                    var newValue = _cellCommandTag.InternalValue;

                    // Only a changed value, or the first value seen, moves the selection.
                    if (!_hasPreviousValue || _previousValue != newValue)
                    {
                        _previousValue = newValue;
                        _hasPreviousValue = true;
                        foreach (var item in _items)
                        {
                            if(item.Value == newValue)
                            {
                                // The selection is deferred through BeginInvokeCheckDisposed, and
                                // only the first item with a matching Value is selected.
                                this.BeginInvokeCheckDisposed(() =>
                                {
                                    comboBox.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
                                    try
                                    {
                                        comboBox.SelectedItem = item;
                                    }
                                    finally
                                    {
                                        comboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
                                    }
                                });
                                return;
                            }
                        }

                        // If no item matches, the selection is cleared. The handler stays attached
                        // here, and it ignores a null selection.
                        this.BeginInvokeCheckDisposed(() =>
                        {
                            comboBox.SelectedItem = null;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any error while reading the tag is only logged at debug level, and the
                    // selection stays as it was.
                    Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CellComboBoxItem selectedValue = comboBox.SelectedItem as CellComboBoxItem;
            if (selectedValue != null)
            {
                if (_cellCommandTag != null)
                {
                    // Enum-backed items always go through SetPaintEnum, which records the command
                    // name on the tag.
                    if (selectedValue.PaintEnum != PaintCommandIds.Unknown)
                        _cellCommandTag.SetPaintEnum(selectedValue.PaintEnum);
                    else if (!_hasPreviousValue || _previousValue != selectedValue.Value)
                        _cellCommandTag.InternalValue = selectedValue.Value;
                }
            }
        }

        public override void OnTranslation(string language)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Detaching the handler keeps the tag from calling back into a disposed control.
            if (_cellCommandTag != null)
            {
                _cellCommandTag.OnDataChanged -= _cellTag_OnDataChanged;
            }
            base.Dispose(disposing);
        }
    }


    /// <summary>
    /// PaintEnum stays Unknown unless it is set through the three-argument constructor.
    /// </summary>
    [Serializable]
    public class CellComboBoxItem
    {
        private bool _showValue = false;

        private PaintCommandIds _paintEnum = PaintCommandIds.Unknown;

        public CellComboBoxItem()
        {
            Text = "Empty";
        }

        public CellComboBoxItem(string text, int value)
        {
            Text = text;
            Value = value;
        }

        public CellComboBoxItem(string text, int value, PaintCommandIds paintEnum) : this(text, value)
        {
            _paintEnum = paintEnum;
        }

        public PaintCommandIds PaintEnum { get { return _paintEnum; } }

        [Description("Text that will be shown in Drop down")]
        public string Text { get; set; }

        [Description("Value that will be sent")]
        public int Value { get; set; }

        /// <summary>
        /// Supplies the displayed text. For example, Text "Start" with Value 3 shows "Start, 3"
        /// when the suffix is on, and a null Text shows "Empty".
        /// </summary>
        public override string ToString()
        {
            if(Text == null)
            {
                return "Empty";
            }
            else
            {
                if(_showValue)
                {
                    return Text + ", " + Value;
                }
                else
                {
                    return Text;
                }
            }
        }

        /// <summary>
        /// The copy keeps only Text and Value, so it has PaintEnum Unknown and its suffix turned
        /// off.
        /// </summary>
        internal CellComboBoxItem Copy()
        {
            return new CellComboBoxItem
            {
                Text = Text,
                Value = Value
            };
        }

        internal void ShowValue(bool showValue)
        {
            _showValue = showValue;
        }
    }
}
