using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
    /// <summary>
    /// Picks the Device of an IPSCurveView from the IPS devices of the view's machine.
    /// </summary>
    public class IPSCurveDeviceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IPSCurveView view = context == null ? null : context.Instance as IPSCurveView;
            IMachine machine = view == null ? null : view.ActiveMachine;
            var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (machine == null || machine.IPS == null || service == null)
                return value;

            var list = new ListBox { BorderStyle = BorderStyle.None };
            foreach (IDevice device in machine.IPS.Devices)
                list.Items.Add(device.Name);
            list.SelectedItem = value as string;
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);
            return list.SelectedItem ?? value;
        }
    }
}
