using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer
{
    /// <summary>
    /// Interface for a user control that uses DataSourceTypeConverter
    /// </summary>
    public interface IDataSourceControl
    {
        /// <summary>
        /// The value of the IDataSource
        /// </summary>
        [DesignerVisible(true)]
        IDataSource DataSource { get; set; }
    }
}
