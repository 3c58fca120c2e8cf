/*
 * Fixed event data that names a changed property and carries its new value as an untyped object.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint
{
	public class ProcessStatusEventArgs : EventArgs
	{
		#region Fields

		private readonly string m_propertyChanged;
		private readonly object m_newValue;

		#endregion

		#region Constructor

		public ProcessStatusEventArgs(string propertyName, object value)
		{
			m_propertyChanged = propertyName;
			m_newValue = value;
		}

		#endregion

		#region Properties

		public string PropertyChanged
		{
			get { return m_propertyChanged; }
		}

		/// <summary>
		/// Handlers must cast this to the type they expect for the property named in
		/// PropertyChanged. A null value is passed through unchanged.
		/// </summary>
		public object NewValue
		{
			get { return m_newValue; }
		}

		#endregion Properties
	}
}
