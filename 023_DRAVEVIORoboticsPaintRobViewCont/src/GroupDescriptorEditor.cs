using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup
{
    /// <summary>
    /// Edits a MachineServerGroup's GroupDescriptor in the GroupDescriptorEditorGUI dialog: the
    /// machine's servers are browsed there and the chosen tags come back as a new descriptor.
    /// </summary>
    public class GroupDescriptorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var gui = new GroupDescriptorEditorGUI(context))
            {
                var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                    service.ShowDialog(gui);
                else
                    gui.ShowDialog();
                return gui.GroupDescriptor ?? value;
            }
        }
    }
}
