/*
 * Gives the severity column a fixed filter drop-down that shows an icon beside each choice,
 * instead of a list built from the data. The header replaces the base class's shared drop-down
 * list box with an owner-drawn GListBox that holds a 12 by 12 image list. ShowDropDownList fills
 * both that box and the filter table with the same four labels, so each chosen label has a
 * matching filter string. GListBoxItem pairs each label with an image index, where -1 means text
 * only.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    public class SeverityImageColumnHeader : AbstractDataGridViewAutoFilterColumnHeaderCell
    {
        /* A filter list that shows images in the dropdown listbox. */

        private class GListBox : ListBox
        {
            private ImageList m_imageList;

            public GListBox()
            {
                // Owner drawing at a fixed height sends every item through OnDrawItem below; the
                // box starts hidden and is shown when the list opens.
                this.DrawMode = DrawMode.OwnerDrawFixed;

                this.Visible = false;
                IntegralHeight = true;
                BorderStyle = BorderStyle.FixedSingle;
                this.TabStop = false;
            }

            public ImageList ImageList
            {
                get
                {
                    return m_imageList;
                }
                set
                {
                    m_imageList = value;
                }
            }

            /// <summary>
            /// Claims every key, so keys such as the arrows and Enter reach the list box rather
            /// than the grid's own key handling.
            /// </summary>
            protected override bool IsInputKey(Keys keyData)
            {
                return true;
            }

            protected override bool ProcessKeyMessage(ref Message m)
            {
                // Hands key messages straight to the list box's own key events instead of first
                // offering them to the parent.
                return this.ProcessKeyEventArgs(ref m);
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                // An item with an image is drawn icon first, with its text shifted right by the
                // image width, which is 12 pixels with the header's image list. The (All) item,
                // with index -1, is drawn as plain text at the left edge.
                if (e.Index >= 0 && e.Index < Items.Count)
                {
                    e.DrawBackground();
                    e.DrawFocusRectangle();

                    // Draw image and text
                    Size imageSize = GetImageSize();
                    GListBoxItem item = Items[e.Index] as GListBoxItem;

                    if (item != null && item.ImageIndex != -1)
                    {
                        m_imageList.Draw(e.Graphics, e.Bounds.Left, e.Bounds.Top, item.ImageIndex);
                        e.Graphics.DrawString(item.Text, e.Font, new SolidBrush(e.ForeColor),
                            e.Bounds.Left + imageSize.Width, e.Bounds.Top);
                    }
                    else
                    {
                        e.Graphics.DrawString(Items[e.Index].ToString(),
                            e.Font, new SolidBrush(e.ForeColor), e.Bounds.Left, e.Bounds.Top);
                    }
                }

                base.OnDrawItem(e);
            }

            private Size GetImageSize()
            {
                if (m_imageList != null)
                {
                    return m_imageList.ImageSize;
                }
                else
                {
                    // Fallback size used when no image list has been set.
                    return new Size(14, 14);
                }
            }
        }

        /* A filter item */

        private class GListBoxItem
        {
            private string m_text;
            private int m_imageIndex;

            public GListBoxItem(string text, int index)
            {
                m_text = text;
                m_imageIndex = index;
            }

            /// <summary>
            /// An index of -1 marks an item without an image.
            /// </summary>
            public GListBoxItem(string text)
                : this(text, -1)
            {
            }

            public GListBoxItem()
                : this("")
            {
            }

            public string Text
            {
                get
                {
                    return m_text;
                }
                set
                {
                    m_text = value;
                }
            }

            public int ImageIndex
            {
                get
                {
                    return m_imageIndex;
                }
                set
                {
                    m_imageIndex = value;
                }
            }

            public override string ToString()
            {
                return m_text;
            }
        }

        /* The actual header cell */
        public SeverityImageColumnHeader(DataGridViewColumnHeaderCell oldHeaderCell)
            : base()
        {
            // Copies the common properties of the replaced header cell. When that cell is also a
            // SeverityImageColumnHeader, its filter settings and padding offset are copied too.
            // The image list box is installed last.
            this.ContextMenuStrip = oldHeaderCell.ContextMenuStrip;
            this.ErrorText = oldHeaderCell.ErrorText;
            this.Tag = oldHeaderCell.Tag;
            this.ToolTipText = oldHeaderCell.ToolTipText;
            this.Value = oldHeaderCell.Value;
            this.ValueType = oldHeaderCell.ValueType;
            if (oldHeaderCell.HasStyle)
            {
                this.Style = oldHeaderCell.Style;
            }

            SeverityImageColumnHeader me = oldHeaderCell as SeverityImageColumnHeader;

            if (me != null)
            {
                this.FilteringEnabled = me.FilteringEnabled;
                this.AutomaticSortingEnabled = me.AutomaticSortingEnabled;
                this.DropDownListBoxMaxLines = me.DropDownListBoxMaxLines;
                m_currentDropDownButtonPaddingOffset = me.m_currentDropDownButtonPaddingOffset;
            }

            SetupImageList();
        }

        public SeverityImageColumnHeader()
            : base()
        {
            SetupImageList();
        }

        /// <summary>
        /// The drop-down list box is a static field of the base class. Each construction, including
        /// each Clone, therefore replaces the box shared by all auto-filter header cells with a new
        /// GListBox.
        /// </summary>
        private void SetupImageList()
        {
            // Create the listbox
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox = new GListBox();

            ImageList imageList = new ImageList();
            imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(12, 12);
            // The order of the images fixes the indexes used in ShowDropDownList: 0 information, 1
            // warning, 2 error.
            imageList.Images.Add(Properties.Resources.information16);
            imageList.Images.Add(Properties.Resources.warning16);
            imageList.Images.Add(Properties.Resources.error16);
            ((GListBox)AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox).ImageList = imageList;
        }

        public override object Clone()
        {
            return new SeverityImageColumnHeader(this);
        }

        public override void ShowDropDownList()
        {
            // Prepare the cell display for the drop-down list.
            if (this.DataGridView.CurrentRow != null && this.DataGridView.CurrentRow.IsNewRow)
            {
                this.DataGridView.CurrentCell = null;
            }

            // Populate the drop-down list.
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Items.Clear();
            // The list texts must match the filter keys added below; (All) is given no image.
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Items.Add(new GListBoxItem("(All)", -1));
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Items.Add(new GListBoxItem("Info", 0));
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Items.Add(new GListBoxItem("Warning", 1));
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Items.Add(new GListBoxItem("Error", 2));

            // Populate the set of available filter strings.
            m_filters.Clear();
            m_filters.Add("(All)", null);
            // The filter strings are the stored severity numbers: 1 for Info, 2 for Warning and 4
            // for Error, while (All) carries null.
            m_filters.Add("Info", "1");
            m_filters.Add("Warning", "2");
            m_filters.Add("Error", "4");
    
            // Add event handling for commiting the selected filter and closing
            // the drop-down list.
            HandleDropDownListBoxEvents();

            // Set the cell bounds and add the drop-down list.
            SetDropDownListBoxBounds();
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Visible = true;
            m_dropDownListBoxShowing = true;
            // Adding the shared box to this grid's controls makes it appear over the header, and
            // focusing it sends keyboard input to the list.
            this.DataGridView.Controls.Add(AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox);
            AbstractDataGridViewAutoFilterColumnHeaderCell.m_dropDownListBox.Focus();

            // Expand the display for the new drop-down list.
            this.DataGridView.InvalidateCell(this);
        }

        /// <summary>
        /// Returns without change because ShowDropDownList fills the filter table itself each time
        /// the list opens.
        /// </summary>
        protected override void PopulateFilters()
        {
            // The header has its own - fixed - drop-down list of filtering options.
            return;
        }
    }
}
