/*
 * Grid text cell whose value type is int and whose editor is IntDataGridViewCellEditingControl,
 * which swallows non-digit keys while editing.
 */
using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    public class IntDataGridViewCell : DataGridViewTextBoxCell
    {
        public IntDataGridViewCell() : base()
        {
            this.ValueType = typeof(int); 
        }

        public override Type EditType
        {
            get
            {
                return typeof(IntDataGridViewCellEditingControl);
            }
        }
    }
}
