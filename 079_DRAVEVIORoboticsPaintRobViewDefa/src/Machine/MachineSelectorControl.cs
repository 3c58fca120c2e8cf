using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;

namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine
{
    /// <summary>
    /// The pop-up of the default machine selector: the machines of the active cell as tiles.
    /// Clicking a tile selects its machine in the MachineSelector (clicking it again clears the
    /// selection); the tile of the selected machine is highlighted.
    /// </summary>
    public class MachineSelectorControl : UserControl
    {
        private readonly MachineSelector _selector;
        private readonly GridPanel _gridPanel = new GridPanel();
        private IPlantStructure _plantStructure;

        public MachineSelectorControl(MachineSelector selector)
        {
            _selector = selector;
            Size = new System.Drawing.Size(400, 300);
            _gridPanel.Dock = DockStyle.Fill;
            _gridPanel.Selectable = true;
            _gridPanel.AllowRelocate = false;
            _gridPanel.OnMachineSelectedChange += GridPanel_OnMachineSelectedChange;
            Controls.Add(_gridPanel);
            _selector.SelectedChangedEvent += Selector_SelectedChangedEvent;
        }

        internal GridPanel GridPanel
        {
            get { return _gridPanel; }
        }

        public void InitSelector(IPlantStructure plantStructure)
        {
            if (_plantStructure != plantStructure)
            {
                if (_plantStructure != null)
                {
                    _plantStructure.ElementCreated -= PlantStructure_ElementChanged;
                    _plantStructure.ElementRemoved -= PlantStructure_ElementChanged;
                }
                _plantStructure = plantStructure;
                if (_plantStructure != null)
                {
                    _plantStructure.ElementCreated += PlantStructure_ElementChanged;
                    _plantStructure.ElementRemoved += PlantStructure_ElementChanged;
                }
            }
            _gridPanel.SetActiveCell(plantStructure != null ? plantStructure.ActiveCell : null);
            UpdateHighlighter();
        }

        /// <summary>
        /// Highlights the tile of the machine now selected.
        /// </summary>
        public void UpdateHighlighter()
        {
            this.InvokeIfNeeded(() => _gridPanel.SetMachineAsSelected(_selector.Selected));
        }

        private void PlantStructure_ElementChanged(IElement element)
        {
            if (element is IMachine)
            {
                _gridPanel.UpdateCell();
                UpdateHighlighter();
            }
        }

        private void GridPanel_OnMachineSelectedChange(object sender, IMachine machine)
        {
            MachineGUI tile = sender as MachineGUI;
            if (tile != null && tile.Selected)
            {
                _gridPanel.DeselectAllBut(machine);
                _selector.SetSelected(machine);
            }
            else
            {
                _selector.SetSelected(null);
            }
        }

        private void Selector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            if (!IsDisposed)
                UpdateHighlighter();
        }

        protected override void Dispose(bool disposing)
        {
            _selector.SelectedChangedEvent -= Selector_SelectedChangedEvent;
            base.Dispose(disposing);
        }
    }
}
