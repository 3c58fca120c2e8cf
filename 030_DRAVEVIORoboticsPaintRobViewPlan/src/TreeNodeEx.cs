using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// A tree node drawn by TreeViewEx with its own image.
    /// </summary>
    internal class TreeNodeEx : TreeNode
    {
        internal TreeNodeEx(string text, Image image)
            : base(text)
        {
            Image = image;
        }

        internal Image Image { get; set; }
    }
}
