using System.Collections.Generic;
using System.ComponentModel.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    /// <summary>Edits a combo box's items (text and the value sent) in the collection dialog.</summary>
    public class CellComboBoxItemEditor : CollectionEditor
    {
        public CellComboBoxItemEditor()
            : base(typeof(List<CellComboBoxItem>))
        {
        }

        protected override System.Type CreateCollectionItemType()
        {
            return typeof(CellComboBoxItem);
        }
    }
}
