/*
 * Text-box grid column whose cell template is IntDataGridViewCell, so new cells hold ints and use
 * the digit-only editor.
 */
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    public class IntegerDataGridViewColumn : DataGridViewTextBoxColumn
    {
        public IntegerDataGridViewColumn() : base()
        {
            this.CellTemplate = new IntDataGridViewCell();
        }
    }
}
