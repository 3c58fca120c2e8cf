using System.Collections.Generic;
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    /// <summary>
    /// Collection of IControl items.
    /// </summary>
    public interface IControlCategory
    {
        /// <summary>
        /// The name of the category
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The IControl items in the category.
        /// </summary>
        IList<IControl> Controls { get; }
    }
}
