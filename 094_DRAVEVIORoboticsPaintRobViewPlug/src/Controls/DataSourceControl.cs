using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    /// <summary>
    /// A screen control fed by a data source: once the control is initialised it hears the
    /// source's data updates and tag list changes through the two overridable handlers.
    /// </summary>
    [Designer(typeof(DataSourceControlDesigner))]
    public abstract class DataSourceControl : ControlBase, IDataSourceControl
    {
        private IDataSource m_dataSource;

        [Category("DRAVEVIO")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        protected override void OnInitControl()
        {
            base.OnInitControl();
            if (!DesignMode && m_dataSource != null)
            {
                m_dataSource.OnDataUpdate += DataSourceOnDataUpdate;
                m_dataSource.OnTagListChanged += DataSourceOnTagListChanged;
            }
        }

        protected virtual void DataSourceOnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
        }

        protected virtual void DataSourceOnTagListChanged(IDataSource sender, IDataServerTag[] newTagList)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_dataSource != null)
            {
                m_dataSource.OnDataUpdate -= DataSourceOnDataUpdate;
                m_dataSource.OnTagListChanged -= DataSourceOnTagListChanged;
            }
            base.Dispose(disposing);
        }
    }
}
