using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Holds mastership information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct MastershipInfo
	{
		/// <summary>
		/// This records whether the current user, as opposed to another user, holds mastership.
		/// </summary>
		private bool _currentUser;
		private MastershipStatus _status;

		/// <summary>
		/// Initializes a new instance of <see cref="MastershipInfo"/>
		/// </summary>
		/// <param name="isCurrent">
		/// Determines whether the current user has Mastership. This parameter should 
		/// <c>true</c> if the current user has Mastership. It should be <c>false</c>
		///  if another user has Mastership.
		/// </param>
		/// <param name="status">The Mastership status.</param>
		public MastershipInfo(bool isCurrent, MastershipStatus status)
		{
			_currentUser = isCurrent;
			_status = status;
		}

		/// <summary>
		/// <inheritdoc cref="Controllers.MastershipInfo.CurrentUserIsMaster"/>
		/// </summary>
		public bool CurrentUserIsMaster
		{
			get { return _currentUser; }
		}

		/// <summary>
		/// <inheritdoc cref="Controllers.MastershipInfo.Status"/>
		/// </summary>
		public MastershipStatus Status
		{
			get { return _status; }
		}
	}
}
