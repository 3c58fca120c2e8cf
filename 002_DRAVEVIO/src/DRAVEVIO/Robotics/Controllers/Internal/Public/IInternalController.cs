namespace DRAVEVIO.Robotics.Controllers.Internal.Public
{
	/// <summary>
	/// Interface that represents an IController
	/// </summary>
	public interface IInternalController
	{
		/// <summary>
		/// Returns the current client's user id
		/// </summary>
		int CurrentClientId
		{
			// Read-only; no setter is declared.
			get;
		}
	}
}
