namespace DRAVEVIO.Robotics.Controllers
{
	/// <summary>
	/// Represents classes in the robot controller that implements this interface.
	/// Implementing this interface ensures that this component is showed under the Components tab in the object browser.
	/// </summary>
	public interface IControllerObject
	{
		/// <summary>
		/// Gets the name of the object.
		/// </summary>
		string Name { get; }
	}
}
