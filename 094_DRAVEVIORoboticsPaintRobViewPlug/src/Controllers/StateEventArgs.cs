using System;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
	/// <summary>
	/// 	Class used in event handlers for state changes
	/// </summary>
	public class StateEventArgs<T> : EventArgs
	{
		#region Private fields

		/// <summary>
		/// Variable that stores the flag State.
		/// </summary>
		protected T m_State;

		#endregion

		/// <summary>
		///     Get the changed state value
		/// </summary>
		public T State => m_State;

		/// <summary>
		/// Carries the new state. m_State is protected, so derived args can replace it.
		/// </summary>
		public StateEventArgs(T state)
		{
			m_State = state;
		}
	}
}
