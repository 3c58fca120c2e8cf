using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors
{
    /// <summary>
    /// Picks a signal name for a property from the tags of the edited control's data source
    /// (<see cref="IDataSourceControl"/>).
    /// </summary>
    public class SignalEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider != null ? provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService : null;
            var control = context != null ? context.Instance as IDataSourceControl : null;
            IDataSource dataSource = control != null ? control.DataSource : null;
            if (service == null || dataSource == null || dataSource.MetaData == null)
            {
                return value;
            }

            var list = new ListBox { BorderStyle = BorderStyle.None };
            foreach (string tag in dataSource.MetaData.Tags)
            {
                list.Items.Add(tag);
            }
            list.SelectedItem = value;
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);

            return list.SelectedItem ?? value;
        }
    }
}
