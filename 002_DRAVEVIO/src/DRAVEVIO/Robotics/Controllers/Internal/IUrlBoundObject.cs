using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// A Url bound object needs to provide a Url to its location.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IUrlBoundObject
	{
		/// <summary>
		/// Url to this location.
		/// </summary>
		Url Url { get; }
	}
}
