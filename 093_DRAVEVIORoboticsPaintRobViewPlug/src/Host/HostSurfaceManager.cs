namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
    using System;
    using System.ComponentModel.Design;

    /// <summary>
    /// Creates one HostSurface per user screen opened in the designer. Services added here (the
    /// toolbox, the property grid) are shared by every surface.
    /// </summary>
    public class HostSurfaceManager : DesignSurfaceManager
    {
        private readonly Attribute[] _propertyAttributesFilter;

        public HostSurfaceManager(Attribute[] propertyAttributesFilter)
        {
            _propertyAttributesFilter = propertyAttributesFilter;
        }

        /// <summary>
        /// The DesignerVisible filter the screens' properties are read and written with.
        /// </summary>
        internal Attribute[] PropertyAttributesFilter
        {
            get { return _propertyAttributesFilter; }
        }

        internal void AddService(Type type, object serviceInstance)
        {
            ServiceContainer.AddService(type, serviceInstance);
        }

        protected override DesignSurface CreateDesignSurfaceCore(IServiceProvider parentProvider)
        {
            return new HostSurface(parentProvider);
        }

        /// <summary>
        /// Loads the view into a new design surface and returns the control that shows it; the
        /// new surface becomes the active one.
        /// </summary>
        internal HostControl GetNewHost(View view)
        {
            HostSurface surface = (HostSurface)CreateDesignSurface(ServiceContainer);
            BasicHostLoader loader = view.BasicHostLoader;
            surface.Load(loader);
            HostControl host = new HostControl(surface);
            loader.HostControl = host;
            ActiveDesignSurface = surface;
            return host;
        }
    }
}
