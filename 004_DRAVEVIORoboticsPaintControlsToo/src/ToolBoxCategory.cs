/*
 * A tree node that groups toolbox entries: the constructors set the label and can add ToolboxItem
 * children and expand, while AddTool appends one more item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.Controls.ToolBox
{
public class ToolBoxCategory : TreeNode
{
	private string m_strName;

	public ToolBoxCategory(string name)
		: base (name)
	{
        m_strName = name;
	}

	public ToolBoxCategory(string name, List<ToolboxItem> toolBoxItems, bool expand )
        : this(name)
    {
        foreach (ToolboxItem item in toolBoxItems)
        {
            Nodes.Add(item);
        }
        // Expand is called only after every child has been added, so the node opens with the whole
        // list.
        if (expand)
        {
            Expand();
        }
    }

	public void AddTool(string name, Type type)
    {
        Nodes.Add(new ToolboxItem(name, type));
    }

}
}
