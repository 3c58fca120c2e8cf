/*
 * Wraps a component type as a tree node for a toolbox. The constructor builds a
 * System.Drawing.Design.ToolboxItem for that type and, if the type carries a
 * ToolboxBitmapAttribute, copies the attribute's image in as the item's bitmap.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Drawing.Design;

namespace DRAVEVIO.Robotics.Paint.Controls.ToolBox
{
public class ToolboxItem : TreeNode
{
	private string m_strName;

	private Type m_type;
    public ToolboxItem(string name,Type type) : base(name)
    {
        m_strName = name;
        m_type = type;
        m_toolboxItem = new System.Drawing.Design.ToolboxItem(m_type);
        System.ComponentModel.AttributeCollection ac = System.ComponentModel.TypeDescriptor.GetAttributes(m_type);
        System.Drawing.ToolboxBitmapAttribute attr = ac[typeof(System.Drawing.ToolboxBitmapAttribute)] as System.Drawing.ToolboxBitmapAttribute;

        // Types without the attribute get no bitmap assigned here.
        if (attr != null)
        {
            m_toolboxItem.Bitmap = (Bitmap)attr.GetImage(m_type);
        }
	}

	private System.Drawing.Design.ToolboxItem m_toolboxItem;

	public System.Drawing.Design.ToolboxItem ToolItem
	{
		get { return m_toolboxItem;}
		set { m_toolboxItem = value;}
	}


    /// <summary>
    /// Setting Type does not rebuild ToolItem, so the two can disagree after a change.
    /// </summary>
    public System.Type Type
    {
        get { return m_type; }
        set { m_type = value;  }
    }

	
}

}
