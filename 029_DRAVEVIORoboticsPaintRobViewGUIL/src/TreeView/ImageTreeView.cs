using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.TreeView
{
    public class ImageTreeView : System.Windows.Forms.TreeView
    {
        public ImageTreeView()
        {
            // OwnerDrawAll makes OnDrawNode draw the whole row: expand sign, image, text and
            // selection.
            DrawMode = TreeViewDrawMode.OwnerDrawAll;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            ImageTreeNode node = e.Node as ImageTreeNode;
            // Nodes that are not ImageTreeNode get nothing drawn, because the base drawing is
            // never called.
            if (node != null)
            {
                //  if there are child nodes, draw the proper +/- indicator
                if (node.Nodes.Count > 0)
                {
                    // The sign is drawn one ItemHeight left of the node, half size and vertically
                    // centred. With an ItemHeight of 16, it is an 8x8 icon at Y+4.
                    e.Graphics.DrawImage(node.IsExpanded ?
                        Properties.Resources.navigate_minus :
                        Properties.Resources.navigate_plus,
                        node.Bounds.X - ItemHeight, node.Bounds.Y + ItemHeight / 4,
                        ItemHeight / 2, ItemHeight / 2);
                }

                // The image occupies the start of the node bounds, ItemHeight wide and 3 px
                // shorter.
                e.Graphics.DrawImage(node.Image, node.Bounds.X, node.Bounds.Y, ItemHeight, ItemHeight - 3);

                //  Calculate the text bounds.
                Rectangle textBounds = node.Bounds;
                // The text starts 5 px past the image, so the selection box covers only the text.
                textBounds.X += ItemHeight + 5;

                //  If the node is selected, draw a rectangle.
                if (e.Node.IsSelected)
                {
                    //  Draw the (visual studio style) selection rectangle.
                    ControlPaint.DrawFocusRectangle(e.Graphics, textBounds);
                    Rectangle fillBounds = textBounds;
                    fillBounds.Inflate(-1, -1); // 1 smaller in each dimension than the focus rectangle
                    e.Graphics.FillRectangle(Brushes.Blue, fillBounds);
                }

                //  Draw text.
                e.Graphics.DrawString(node.Text, Font, node.IsSelected ? Brushes.White : Brushes.Black,
                    textBounds.X, textBounds.Y);
            }
        }
        /// <summary>
        /// Only the row of this node is invalidated so the sign is repainted.
        /// </summary>
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            //Just force the invalidation of the area we need.
            Invalidate(e.Node.Bounds);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            //Just force the invalidation of the area we need.
            Invalidate(e.Node.Bounds);
        }

        /// <summary>
        /// A node is selected only when the click falls within its bounds widened by two
        /// ItemHeights on each side. This covers the image and sign drawn at the left.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            //Overload of MouseDown to enable selection of ImageTreeNode's only when click is inside a specific zone.
            base.OnMouseDown(e);
            TreeNode nodeAt = GetNodeAt(e.X, e.Y);
            if (nodeAt != null)
            {
                Rectangle r = nodeAt.Bounds;
                //Anticipate changes made in ImageTreeNode i.e. images next to the expand sign.
                r.Inflate(ItemHeight * 2, 0);
                if (r.Contains(e.X, e.Y))
                {
                    //The mouse location is within the specified rectangle, thus we select the node.
                    SelectedNode = nodeAt;
                }
            }
        }

    }
}
