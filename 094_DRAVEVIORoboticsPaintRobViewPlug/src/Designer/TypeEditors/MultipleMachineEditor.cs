/*
 * Drop-down designer editor for picking several machines from the plant structure in a checked
 * list. Each edit reloads every machine from RobView.API and pre-checks those whose names match
 * the current value, ignoring case. Then it shows the drop-down and returns a new list of the
 * checked machines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors
{
    public class MultipleMachineEditor : UITypeEditor
    {
        /// <summary>
        /// Editor service from the last EditValue call; null when the host does not supply one.
        /// </summary>
        private IWindowsFormsEditorService es;
        /// <summary>
        /// One list box reused across edits; its items are cleared and reloaded each time.
        /// </summary>
        private CheckedListBox _cbx = new CheckedListBox();

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Boolean IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            es = (IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            List<IMachine> machines = value as List<IMachine>;

            // Without an editor service the list is not reloaded, so the result comes from the
            // list box's previous contents, which are empty on first use.
            if (es != null)
            {
                //If list is saved in control, insert machine names into new list to check edited ones.
                LoadListBoxItems(machines);
                // Sorts items by their display text, the machine name.
                _cbx.Sorted = true;
                // Blocks until the user closes the drop-down.
                es.DropDownControl(_cbx);
            }

            // Always a new list, even if nothing changed, so the incoming list is never modified.
            List<IMachine> machineNames = new List<IMachine>();

            foreach (ListItem item in _cbx.CheckedItems)
            {
                machineNames.Add(item.Machine);
            }

            return machineNames;
        }

        private void LoadListBoxItems(List<IMachine> machineNames)
        {
            _cbx.Items.Clear();
            int index;

            foreach (IMachine machine in RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                index = _cbx.Items.Add(new ListItem(machine));
                // Match is by name only, ignoring case; a saved "Robot1" checks a plant machine
                // named "ROBOT1".
                if (machineNames != null && machineNames.Any(m => m.Name.Equals(machine.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    _cbx.SetItemChecked(index, true);
                }
            }
        }
    }

    /// <summary>
    /// Wraps a machine so the list box shows its name while keeping the machine object.
    /// </summary>
    class ListItem
    {
        private IMachine _machine;

        public ListItem(IMachine item)
        {
            _machine = item;
        }

        public IMachine Machine
        {
            get { return _machine; }
        }

        public override string ToString()
        {
            return _machine.Name;
        }
    }

}
