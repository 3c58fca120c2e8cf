/*
 * Defines a column descriptor holding a header text and a width, and a ListBox subclass whose
 * public RefreshItem and RefreshItems forward to the protected base methods, so outside code can
 * make the list re-read and redraw its items after their contents change.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes.ArrayView
{
    public class ColumnInfo
    {
        public String Header { get; set; }
        public Int32 Width { get; set; }

        /// <summary>
        /// Returns a new ColumnInfo with the same header and width, so later edits to the copy
        /// leave this instance unchanged.
        /// </summary>
        internal ColumnInfo Copy()
        {
            return new ColumnInfo() { Header = Header, Width = Width };
        }

        public override string ToString()
        {
            return Header;
        }
    }

    public class RefreshingListBox : ListBox
    {
        #region FUNCTIONS
        public void RefreshItem(Int32 index)
        {
            base.RefreshItem(index);
        }
        public void RefreshItems()
        {
            base.RefreshItems();
        }
        #endregion FUNCTIONS
    }
}
