namespace DRAVEVIO.Robotics.Controllers.Internal
{
	using System.ComponentModel;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Internal;

	/// <summary>
	/// Represents an object from which <see cref="RAPIDSymbol"/> instances can be created.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IRapidSymbolSource : IUrlBoundObject, INamedObject
	{
		/// <summary>
		/// Gets the associated <see cref="RapidTask"/> object, or <b>null</b> if
		/// the source object is not associated with a task.
		/// </summary>
		RapidTask Task { get; }

		/// <summary>
		/// Gets the <see cref="Url"/> of the parent block, or <b>null</b> if
		/// the source object is not contained in a block.
		/// </summary>
		Url BlockUrl { get; }
	}
}
