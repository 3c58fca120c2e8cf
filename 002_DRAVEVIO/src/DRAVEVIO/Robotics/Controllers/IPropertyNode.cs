namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines a node that contains properties on this node.
    /// </summary>
    public interface IPropertyNode : IDeviceNode
    {
        /// <summary>
        /// Returns the name of the value unit for this property.
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// Returns the value of this property as a string.
        /// </summary>
        string Value { get; }
    }
} // namespace DRAVEVIO.Robotics.Controllers
