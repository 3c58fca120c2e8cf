using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
    /// <summary>
    /// Gets called cyclically when reading signals.
    /// </summary>
    /// <param name="value">Value of the signal.</param>
    public delegate void DataUpdateCallback(IDataServerTag[] value);

    /// <summary>
    /// Gets called when changes to taglist has been made.
    /// </summary>
    /// <param name="tags">New/changed tags in the taglist</param>
    public delegate void TagListChangeCallback(IDataServerTag[] tags);

    /// <summary>
    /// Reports a problem found in a row of a global mapping table; index is the position within
    /// that table.
    /// </summary>
    internal delegate void GlobalMappingErrorCallback(Severity severity, GlobalTaglist.GlobalMappingTable table, int index, string description);

}
