/*
 * Lets a property grid edit a TrendSetupWraper by opening a modal TrendSetupEditorForm on the
 * TrendSetup it wraps.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Windows.Forms;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
	public class TrendSetupEditor : UITypeEditor
	{
		public TrendSetupEditor() { }

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
            // Null is returned when the value is not a TrendSetupWraper or when no editor service
            // is available.
            TrendSetupWraper wraper = value as TrendSetupWraper;
            if (wraper != null)
			{
				IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (service != null)
				{
                    TrendSetupEditorForm trendSetupEditorForm = new TrendSetupEditorForm(wraper.TrendSetup);
                    // The form shows or hides its axis configuration according to the setup's
                    // ShowAxisControls flag.
                    trendSetupEditorForm.ShowAxisConfig(wraper.TrendSetup.ShowAxisControls);
                    service.ShowDialog(trendSetupEditorForm);
                    // However the dialog closes, the form's TrendSetup is taken afterwards. It is
                    // stored in the passed wrapper and also in a new wrapper, and the new wrapper
                    // is returned as the edited value.
                    wraper.TrendSetup = trendSetupEditorForm.TrendSetup;

                    TrendSetupWraper tempWraper = new TrendSetupWraper();
                    tempWraper.TrendSetup = trendSetupEditorForm.TrendSetup;
                    return tempWraper;
				}
			}
			return null;
		}
	}
}
