/*
 * Tree node that carries its own image for an owner-drawn tree. Changing the image repaints only
 * this node's bounds, and AddNode builds a child of the same type and attaches it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.TreeView
{
    public class ImageTreeNode : TreeNode
    {
        private Image m_Image;
        public ImageTreeNode(string name, Image image) : base(name)
        {
            this.Name = name;
            this.Text = name;
            this.m_Image = image;
        }

        public Image Image
        {
            get { return m_Image; }
            set
            {
                m_Image = value;
                // A node not yet added to a tree has no TreeView, so the setter then only stores
                // the image.
                if (this.TreeView != null)
                {
                    this.TreeView.Invalidate(this.Bounds);
                }
            }
        }

        public ImageTreeNode AddNode(string name, Image image)
        {
            ImageTreeNode node = new ImageTreeNode(name, image);
            node.Text = name;
            this.Nodes.Add(node);
            return node;
        }
    }
}
