namespace Adapters
{
	using INT8U = System.SByte;
	using INT32 = System.Int32;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Callback for data change events from the Robot API.
	/// </summary>
	public interface IRobApiEvent
	{
		// WARNING! Do not rename 'data' as the Robot API needs it to be so.
		void OnChange(RobApiEventData data);
	}
}
