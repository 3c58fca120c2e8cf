using System.Collections;
using System.Windows.Forms.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer
{
    /// <summary>
    /// Designer of the screen controls fed by a data source (IDataSourceControl): the data source
    /// is chosen in the property grid, so the control's own DataBindings are not offered.
    /// </summary>
    public class DataSourceControlDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            properties.Remove("DataBindings");
        }
    }
}
