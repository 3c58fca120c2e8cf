using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
    /// <summary>
    /// A selector was shown (or, when null, hidden) for a plugin; pluginName is null when the
    /// asking object is no plugin.
    /// </summary>
    public delegate void SelectorChangedDelegate(IBaseGUISelector guiSelector, string pluginName);

    /// <summary>
    /// The plant structure's selector service: every plugin and control shares the one global
    /// machine selector. Showing or hiding it is announced to the main window.
    /// </summary>
    public class Selector : ISelector
    {
        public event SelectorChangedDelegate SelectorChangedEvent;

        public IMachineSelector ShowMachineSelector(object sender)
        {
            FireSelectorChanged(MachineSelector.Current, sender);
            return MachineSelector.Current;
        }

        public void HideMachineSelector(object sender)
        {
            FireSelectorChanged(null, sender);
        }

        public IMachineSelector GetMachineSelector()
        {
            return MachineSelector.Current;
        }

        private void FireSelectorChanged(IBaseGUISelector selector, object sender)
        {
            IPlugin plugin = sender as IPlugin;
            SelectorChangedDelegate handler = SelectorChangedEvent;
            if (handler != null)
                handler(selector, plugin != null ? plugin.Name : null);
        }
    }
}
