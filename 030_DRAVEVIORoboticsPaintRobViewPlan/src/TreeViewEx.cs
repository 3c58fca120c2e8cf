using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// The Treeview extensions.
    /// </summary>
    internal class TreeViewEx : TreeView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewEx" /> class.
        /// </summary>
        internal TreeViewEx()
        {
            // OwnerDrawAll leaves all painting to OnDrawNode, including the glyphs, icon and
            // label.
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
        }

        /// <summary>
        /// The on draw node.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            var node = e.Node as TreeNodeEx;
            // Nodes that are not TreeNodeEx get nothing drawn, since no default drawing is
            // requested.
            if (node != null)
            {
                // Draw the collapse minus and plus signs 
                if (node.Nodes.Count > 0)
                {
                    // The sign sits one ItemHeight left of the node at half size, vertically
                    // centred; with ItemHeight 20 it is 10x10 at Y+5.
                    e.Graphics.DrawImage(
                        node.IsExpanded ? Resources.navigate_minus : Resources.navigate_plus,
                        node.Bounds.X - this.ItemHeight,
                        node.Bounds.Y + (int)(this.ItemHeight * 0.25),
                        (int)(this.ItemHeight * 0.5),
                        (int)(this.ItemHeight * 0.5));
                }

                // Draw icon
                e.Graphics.DrawImage(node.Image, node.Bounds.X, node.Bounds.Y, ItemHeight, ItemHeight - 3);

                // The label text rectangle
                var textRect = node.Bounds;
                // The label starts after the icon plus a 5 px gap; with ItemHeight 20 that is
                // X+25.
                textRect.X += (ItemHeight + 5);

                if (e.Node.IsSelected)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, textRect);
                }

                if (e.Node.IsSelected)
                {
                    // Highlight the label of a selected item 
                    var fillRect = textRect;
                    // Shrinking by one pixel keeps the focus rectangle's border visible around the
                    // fill.
                    fillRect.Inflate(-1, -1);
                    e.Graphics.FillRectangle(Brushes.Blue, fillRect);
                }

                // Draw the label text
                e.Graphics.DrawString(
                    node.Text,
                    this.Font,
                    node.IsSelected ? Brushes.White : Brushes.Black,
                    textRect.X,
                    textRect.Y);
            }
        }

        /// <summary>
        /// The on after collapse.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            // The expand sign is owner-drawn, so the node must be repainted to swap it.
            this.Invalidate(e.Node.Bounds);
        }

        /// <summary>
        /// The on after expand.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            this.Invalidate(e.Node.Bounds);
        }

        /// <summary>
        /// The on mouse down event.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Get the node at the click point 
            var node = this.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                // Select the node when the click lies near its label 
                var box = node.Bounds;
                // Widening by two ItemHeights on each side lets clicks on the icon or sign also
                // select; with ItemHeight 20 that is 40 px per side.
                box.Inflate(ItemHeight * 2, 0);
                if (box.Contains(e.X, e.Y))
                {
                    this.SelectedNode = node;
                }
            }
        }
    }
}
