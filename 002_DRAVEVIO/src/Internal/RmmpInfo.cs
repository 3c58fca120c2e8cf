using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Holds Remote Motor On Privilege information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct RmmpInfo
	{
		/// <summary>
		/// This records whether the current user, as opposed to another user, holds the privilege.
		/// </summary>
		private bool _currentUser;
		private RmmpStatus _status;

		/// <summary>
		/// Initializes a new instance of <see cref="RmmpInfo"/>.
		/// </summary>
		/// <param name="isCurrent">
		/// Determines whether the current user has the RMMP. This parameter should 
		/// <c>true</c> if the current user has Remote Motor On Privilege. It should
		/// be <c>false</c> if another user has RMMP.
		///</param>
		///<param name="status">Remote Motor On Privilege status.</param>
		public RmmpInfo(bool isCurrent, RmmpStatus status)
		{
			_status = status;
			_currentUser = isCurrent;
		}
		/// <summary>
		/// <inheritdoc cref="Controllers.RmmpInfo.Status"/>
		/// </summary>
		public RmmpStatus Status
		{
			get { return _status; }
		}
		/// <summary>
		/// <inheritdoc cref="Controllers.RmmpInfo.CurrentUserHasRmmp"/>
		/// </summary>
		public bool CurrentUserHasRmmp
		{
			get { return _currentUser; }
		}
	}
}
