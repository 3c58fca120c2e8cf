namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
	/// <summary>
	/// Interface to the IControls type list
	/// </summary>
	public interface IControls
	{
		/// <summary>
		/// Returns an IControlTypeList of IControl plugin types that are installed in RobView.
        /// This list is sorted by plugin version.
		/// All IControl implementations inside plugins are present in the list.
		/// </summary>
		/// <returns></returns>
		IControlTypeList GetPluginControlTypes();
	}
}
