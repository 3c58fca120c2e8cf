/*
 * A ListBox whose public RefreshItem and RefreshItems call the protected base methods, so code
 * holding the control can make it re-read and redraw one item or all of them.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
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
