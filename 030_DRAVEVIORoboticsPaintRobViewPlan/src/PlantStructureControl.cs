using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// Selection in the plant structure tree; MachineSelected is true when a machine is selected.
    /// </summary>
    public class PlantStructureControlEventArgs : EventArgs
    {
        public PlantStructureControlEventArgs(IMachine machine)
        {
            Machine = machine;
        }

        public IMachine Machine { get; private set; }

        public bool MachineSelected
        {
            get { return Machine != null; }
        }
    }

    /// <summary>
    /// The plant structure setup view: a tree of the cells and their machines. With full access
    /// machines are added to the selected (or active) cell, removed, renamed, and given a
    /// controller, an IPS or servers through the browsers of their context menu.
    /// </summary>
    public class PlantStructureControl : UserControl
    {
        private readonly TreeViewEx _tree = new TreeViewEx();
        private readonly ContextMenuStrip _machineMenu = new ContextMenuStrip();
        private PlantStructureAccess.PlantStructure _plantStructure;
        private bool _fullAccess;

        public event EventHandler<PlantStructureControlEventArgs> MachineSelected;

        public PlantStructureControl()
        {
            _tree.Dock = DockStyle.Fill;
            _tree.ItemHeight = 20;
            _tree.HideSelection = false;
            _tree.LabelEdit = false;
            _tree.AfterSelect += (s, e) => FireMachineSelected();
            _tree.AfterLabelEdit += Tree_AfterLabelEdit;
            _tree.NodeMouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Right && _fullAccess && e.Node.Tag is Machine)
                {
                    _tree.SelectedNode = e.Node;
                    _machineMenu.Show(_tree, e.Location);
                }
            };
            _machineMenu.Items.Add("Add controller...", null, (s, e) => ShowDialog(new ControllerBrowser(SelectedMachine)));
            _machineMenu.Items.Add("Add IPS...", null, (s, e) =>
            {
                IPSBrowser browser = new IPSBrowser();
                browser.Databind(SelectedMachine);
                ShowDialog(browser);
            });
            _machineMenu.Items.Add("Add server...", null, (s, e) => ShowDialog(new ServerProperties(SelectedMachine, null)));
            _machineMenu.Items.Add("Rename", null, (s, e) => _tree.SelectedNode.BeginEdit());
            Controls.Add(_tree);
        }

        /// <summary>The machine of the selected node, null when a cell or nothing is selected.</summary>
        public Machine SelectedMachine
        {
            get { return _tree.SelectedNode != null ? _tree.SelectedNode.Tag as Machine : null; }
        }

        public void Init(IPlantStructure plantStructure)
        {
            if (_plantStructure != null)
            {
                _plantStructure.ElementCreated -= PlantStructure_ElementChanged;
                _plantStructure.ElementRemoved -= PlantStructure_ElementChanged;
            }
            _plantStructure = plantStructure as PlantStructureAccess.PlantStructure;
            if (_plantStructure != null)
            {
                _plantStructure.ElementCreated += PlantStructure_ElementChanged;
                _plantStructure.ElementRemoved += PlantStructure_ElementChanged;
            }
            BuildTree();
        }

        /// <summary>
        /// Adds a machine named "Machine N" (the first N not in use) to the selected cell, or to
        /// the active cell, and selects it.
        /// </summary>
        public Machine AddMachine()
        {
            if (_plantStructure == null)
                return null;
            Cell cell = (_tree.SelectedNode != null ? (_tree.SelectedNode.Tag as Cell ?? (SelectedMachine != null ? SelectedMachine.Parent as Cell : null)) : null)
                        ?? _plantStructure.ActiveCell as Cell;
            Element parent = (Element)cell ?? _plantStructure;
            int number = 1;
            while (PlantStructureAccess.PlantStructure.Contains<IMachine>("Machine " + number))
                number++;
            Machine machine = parent.CreateMachine("Machine " + number);
            SelectElement(machine);
            return machine;
        }

        /// <summary>
        /// Removes the selected machine from the plant structure, its files included.
        /// </summary>
        public void RemoveMachine()
        {
            Machine machine = SelectedMachine;
            if (machine == null)
                return;
            Element parent = machine.Parent as Element;
            if (parent != null)
                parent.RemoveElement(machine);
        }

        /// <summary>Editing needs full access to MachineModifications.</summary>
        public void OnUASChanged(bool fullAccess)
        {
            _fullAccess = fullAccess;
            _tree.LabelEdit = fullAccess;
        }

        private void ShowDialog(Form form)
        {
            using (form)
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowDialog(this);
            }
            BuildTree();
        }

        private void Tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            Machine machine = e.Node.Tag as Machine;
            if (machine == null || string.IsNullOrEmpty(e.Label) || PlantStructureAccess.PlantStructure.Contains<IMachine>(e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            machine.Name = e.Label;
        }

        private void PlantStructure_ElementChanged(IElement element)
        {
            BuildTree();
        }

        private void BuildTree()
        {
            if (InvokeRequired)
            {
                this.BeginInvokeCheckDisposed(BuildTree);
                return;
            }
            object selected = _tree.SelectedNode != null ? _tree.SelectedNode.Tag : null;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            if (_plantStructure != null)
            {
                TreeNodeEx root = new TreeNodeEx(_plantStructure.Name, _plantStructure.Image ?? new Bitmap(16, 16)) { Tag = _plantStructure };
                AddChildren(root, _plantStructure);
                _tree.Nodes.Add(root);
                _tree.ExpandAll();
            }
            _tree.EndUpdate();
            if (selected != null)
                SelectElement(selected);
        }

        private static void AddChildren(TreeNode node, Element element)
        {
            foreach (IMachine machine in element.Machines)
            {
                TreeNodeEx child = new TreeNodeEx(machine.Name, machine.Image ?? new Bitmap(16, 16)) { Tag = machine };
                AddChildren(child, (Element)machine);
                node.Nodes.Add(child);
            }
            foreach (ICell cell in element.Cells)
            {
                TreeNodeEx child = new TreeNodeEx(cell.Name, cell.Image ?? new Bitmap(16, 16)) { Tag = cell };
                AddChildren(child, (Element)cell);
                node.Nodes.Add(child);
            }
        }

        private void SelectElement(object element)
        {
            TreeNode node = Find(_tree.Nodes, element);
            if (node != null)
                _tree.SelectedNode = node;
            FireMachineSelected();
        }

        private static TreeNode Find(TreeNodeCollection nodes, object element)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag == element)
                    return node;
                TreeNode found = Find(node.Nodes, element);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void FireMachineSelected()
        {
            EventHandler<PlantStructureControlEventArgs> handler = MachineSelected;
            if (handler != null)
                handler(this, new PlantStructureControlEventArgs(SelectedMachine));
        }
    }
}
