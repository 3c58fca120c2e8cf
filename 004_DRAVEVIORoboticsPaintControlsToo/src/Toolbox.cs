using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.Controls.ToolBox
{
    /// <summary>
    /// The designer's toolbox: a tree of categories (ToolBoxCategory) holding tools
    /// (ToolboxItem). As the IToolboxService of a design surface it hands the selected tool to the
    /// designer, which creates the control on a click or a drop on the screen.
    /// </summary>
    public class Toolbox : UserControl, IToolboxService
    {
        private readonly TreeView _tree = new TreeView();
        private IDesignerHost _designerHost;

        public Toolbox()
        {
            _tree.Dock = DockStyle.Fill;
            _tree.HideSelection = false;
            _tree.ItemDrag += Tree_ItemDrag;
            _tree.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            Controls.Add(_tree);
        }

        /// <summary>
        /// The designer the tools are created in on a double click.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDesignerHost DesignerHost
        {
            get { return _designerHost; }
            set { _designerHost = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedCategory
        {
            get
            {
                TreeNode node = _tree.SelectedNode;
                while (node != null && !(node is ToolBoxCategory))
                    node = node.Parent;
                return node == null ? null : node.Text;
            }
            set
            {
                ToolBoxCategory category = FindCategory(value);
                if (category != null)
                    _tree.SelectedNode = category;
            }
        }

        public ToolBoxCategory AddCategory(string name)
        {
            ToolBoxCategory category = FindCategory(name);
            if (category == null)
            {
                category = new ToolBoxCategory(name);
                _tree.Nodes.Add(category);
            }
            return category;
        }

        public void AddTools(string category, List<ToolboxItem> tools, bool expand)
        {
            ToolBoxCategory node = AddCategory(category);
            foreach (ToolboxItem tool in tools)
                node.Nodes.Add(tool);
            if (expand)
                node.Expand();
        }

        private ToolBoxCategory FindCategory(string name)
        {
            foreach (TreeNode node in _tree.Nodes)
            {
                if (node is ToolBoxCategory category && category.Text == name)
                    return category;
            }
            return null;
        }

        private IEnumerable<ToolboxItem> AllTools(string category)
        {
            foreach (TreeNode node in _tree.Nodes)
            {
                if (category != null && node.Text != category)
                    continue;
                foreach (TreeNode child in node.Nodes)
                {
                    if (child is ToolboxItem tool)
                        yield return tool;
                }
            }
        }

        private void Tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item is ToolboxItem tool)
            {
                _tree.SelectedNode = tool;
                DoDragDrop(SerializeToolboxItem(tool.ToolItem), DragDropEffects.Copy);
            }
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node is ToolboxItem tool && _designerHost != null)
            {
                IToolboxUser user = _designerHost.GetDesigner(_designerHost.RootComponent) as IToolboxUser;
                if (user != null)
                    user.ToolPicked(tool.ToolItem);
                else
                    tool.ToolItem.CreateComponents(_designerHost);
            }
        }

        #region IToolboxService

        public CategoryNameCollection CategoryNames
        {
            get
            {
                var names = new List<string>();
                foreach (TreeNode node in _tree.Nodes)
                    names.Add(node.Text);
                return new CategoryNameCollection(names.ToArray());
            }
        }

        string IToolboxService.SelectedCategory
        {
            get { return SelectedCategory; }
            set { SelectedCategory = value; }
        }

        public System.Drawing.Design.ToolboxItem GetSelectedToolboxItem()
        {
            return (_tree.SelectedNode as ToolboxItem)?.ToolItem;
        }

        public System.Drawing.Design.ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            return GetSelectedToolboxItem();
        }

        public void SelectedToolboxItemUsed()
        {
            // The tool is used once; the next click on the surface selects again.
            _tree.SelectedNode = null;
        }

        public bool SetCursor()
        {
            if (GetSelectedToolboxItem() == null)
                return false;
            Cursor.Current = Cursors.Cross;
            return true;
        }

        public void SetSelectedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
        {
            foreach (ToolboxItem tool in AllTools(null))
            {
                if (tool.ToolItem == toolboxItem)
                {
                    _tree.SelectedNode = tool;
                    return;
                }
            }
            _tree.SelectedNode = null;
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            return GetToolboxItems((string)null);
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            var items = new List<System.Drawing.Design.ToolboxItem>();
            foreach (ToolboxItem tool in AllTools(category))
                items.Add(tool.ToolItem);
            return new ToolboxItemCollection(items.ToArray());
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            return GetToolboxItems(category);
        }

        public object SerializeToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
        {
            var data = new DataObject();
            data.SetData(typeof(System.Drawing.Design.ToolboxItem), toolboxItem);
            return data;
        }

        public System.Drawing.Design.ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject, null);
        }

        public System.Drawing.Design.ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            IDataObject data = serializedObject as IDataObject;
            if (data == null || !data.GetDataPresent(typeof(System.Drawing.Design.ToolboxItem)))
                return null;
            return data.GetData(typeof(System.Drawing.Design.ToolboxItem)) as System.Drawing.Design.ToolboxItem;
        }

        public bool IsToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject) != null;
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return IsToolboxItem(serializedObject);
        }

        public void AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
        {
            AddToolboxItem(toolboxItem, SelectedCategory ?? "General");
        }

        public void AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category)
        {
            Type type = toolboxItem.TypeName == null ? null : Type.GetType(toolboxItem.TypeName + ", " + toolboxItem.AssemblyName);
            if (type != null)
                AddCategory(category).AddTool(toolboxItem.DisplayName, type);
        }

        public void AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem);
        }

        public void AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem, category);
        }

        public void RemoveToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
        {
            RemoveToolboxItem(toolboxItem, null);
        }

        public void RemoveToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category)
        {
            foreach (ToolboxItem tool in new List<ToolboxItem>(AllTools(category)))
            {
                if (tool.ToolItem == toolboxItem)
                    tool.Remove();
            }
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
        }

        public void RemoveCreator(string format)
        {
        }

        public void RemoveCreator(string format, IDesignerHost host)
        {
        }

        void IToolboxService.Refresh()
        {
            _tree.Refresh();
        }

        #endregion
    }
}
