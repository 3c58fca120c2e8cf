namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
    using System;
    using System.Collections;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;

    /// <summary>
    /// The design surface of one user screen: it is loaded by the screen's BasicHostLoader and
    /// offers the menu commands (align, copy, paste, undo...), the undo engine and the component
    /// serialization that the designer's commands use.
    /// </summary>
    public class HostSurface : DesignSurface
    {
        private BasicHostLoader _loader;

        public HostSurface(IServiceProvider parentProvider)
            : base(parentProvider)
        {
            ServiceContainer.AddService(typeof(IMenuCommandService), new MenuCommandService(this));
            ServiceContainer.AddService(typeof(ComponentSerializationService), new MyComponentSerializationService(ServiceContainer));
        }

        /// <summary>
        /// The loader that reads and writes this screen.
        /// </summary>
        internal BasicHostLoader Loader
        {
            get { return _loader; }
            set { _loader = value; }
        }

        internal ISelectionService SelectionService
        {
            get { return (ISelectionService)GetService(typeof(ISelectionService)); }
        }

        /// <summary>
        /// Loads the screen through its loader, then records the designer's changes for undo.
        /// </summary>
        internal void Load(BasicHostLoader loader)
        {
            _loader = loader;
            BeginLoad(loader);
            ServiceContainer.AddService(typeof(UndoEngine), new MyUndoEngine(ServiceContainer));
        }

        internal object[] GetSelectedComponents()
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            object[] components = new object[selected.Count];
            selected.CopyTo(components, 0);
            return components;
        }

        internal void SetSelectedComponents(object[] components)
        {
            SelectionService.SetSelectedComponents(components, SelectionTypes.Replace);
        }
    }
}
