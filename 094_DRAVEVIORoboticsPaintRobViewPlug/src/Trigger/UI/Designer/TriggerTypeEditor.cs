/*
 * Edits a TriggerList property in a modal dialog. It first gathers every IDataSource component in
 * the design container. It then passes them, the edited control and the list to
 * TriggerFormController, and on OK returns the newly built trigger list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI.Designer
{
    public class TriggerTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null)
            {
                // Without the editor service this returns null rather than the original value.
                return null;
            }

            List<IDataSource> dataSources = FindDataSources(context);
            // Null when the edited object is not a ControlBase; it is still passed to Databind.
            var control = context.Instance as ControlBase;

            var t = value as TriggerList;
            // Values that are not a TriggerList are returned untouched and no dialog opens.
            if (t != null)
            {
                var triggerFormController = new TriggerFormController();
                triggerFormController.Databind(control, t, dataSources);
                if (triggerFormController.ShowDialog() == DialogResult.OK)
                {
                    return triggerFormController.GetTriggers();
                }
            }
            return value;
        }

        private static List<IDataSource> FindDataSources(ITypeDescriptorContext context)
        {
            var dataSources = new List<IDataSource>();

            // Requires context.Container; components are collected in container order.
            foreach (IComponent component in context.Container.Components)
            {
                if (component is IDataSource)
                {
                    dataSources.Add(component as IDataSource);
                }
            }

            return dataSources;
        }
    }
}
