using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
    /// <summary>
    /// The root of a user screen: it holds the screen's controls, and its components (the data
    /// sources) in ComponentsContainer. It carries the screen's access category and, for a screen
    /// that runs as a plug-in of its own, that plug-in's name, group and images.
    /// </summary>
    [DoNotPersist]
    public class ScreenRootControl : ControlBase
    {
        private AccessCategory _viewAccessCategory = AccessCategory.Category_1;

        [DesignerVisible(true)]
        [Category("Access")]
        [Description("The UAS category that decides who may see and use this screen.")]
        [DefaultValue(AccessCategory.Category_1)]
        public AccessCategory ViewAccessCategory
        {
            get { return _viewAccessCategory; }
            set { _viewAccessCategory = value; }
        }

        [DesignerVisible(true)]
        [Category("Plugin")]
        [Description("Shows this screen as a plug-in of its own.")]
        [DefaultValue(false)]
        public bool StandAloneScreen { get; set; }

        [DesignerVisible(true)]
        [Category("Plugin")]
        [DefaultValue(null)]
        public string PluginName { get; set; }

        [DesignerVisible(true)]
        [Category("Plugin")]
        [DefaultValue(null)]
        public Image PluginImage { get; set; }

        [DesignerVisible(true)]
        [Category("Plugin")]
        [DefaultValue(null)]
        public string GroupName { get; set; }

        [DesignerVisible(true)]
        [Category("Plugin")]
        [DefaultValue(null)]
        public Image GroupImage { get; set; }

        /// <summary>
        /// Tells the screen's components whether the screen is shown, so data sources only
        /// subscribe while it is.
        /// </summary>
        internal void SetViewVisibleState(bool visible)
        {
            IContainer container = Site != null ? Site.Container : ComponentsContainer;
            foreach (IComponent component in container.Components)
            {
                if (component is ComponentBase componentBase)
                    componentBase.OnParentVisibleChanged(visible);
            }
        }
    }
}
