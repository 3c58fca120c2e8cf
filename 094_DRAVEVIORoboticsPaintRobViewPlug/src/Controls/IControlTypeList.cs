using System.Collections.Generic;
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
	/// <summary>
	/// Interface to the control type list.
	/// </summary>
	public interface IControlTypeList
	{
        /// <summary>
        /// The IControlCategory items in the IControlTypeList.
        /// </summary>
		IList<IControlCategory> Categories { get; }
	}
}
