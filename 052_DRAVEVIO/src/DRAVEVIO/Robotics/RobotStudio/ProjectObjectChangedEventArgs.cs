using System;
using RobotStudio.API;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event Arguments related to changes to individual elements in a Project.
	/// </summary>
	public class ProjectObjectChangedEventArgs : EventArgs
	{
		internal ProjectObjectChangedEventArgs(ProjectObject obj, ProjectObjectChangeType chType)
		{
			ChangedObject = obj;
			ChangeType = chType;
		}

		/// <summary>
		/// Gets the native object that was changed in the event.
		/// <seealso cref="ChangedObject"/>
		/// </summary>
		[Obsolete]
		protected IntPtr NativeObject
		{
			// Always throws.
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Gets the ProjectObject that has changed.
		/// </summary>
		public ProjectObject ChangedObject { get; private set; }
        
		/// <summary>
		/// Gets the type of ProjectObject change.
		/// </summary>
        public ProjectObjectChangeType ChangeType { get; private set; }

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// Returns true if the specified Object is equal to the current Object; otherwise, false.
		/// </returns>
		/// <param name="obj">The Object to compare with the current Object.</param>
		public override bool Equals(object obj)
		{
			// Equality uses the changed object's identity and change type only.
			if (ReferenceEquals(this, obj))
				return true;
			var args = obj as ProjectObjectChangedEventArgs;
			if (args == null)
				return false;
			return ReferenceEquals(ChangedObject, args.ChangedObject) && ChangeType == args.ChangeType;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Throws when ChangedObject is null.
			return ChangedObject.GetHashCode() ^ (int)ChangeType;
		}
	}

	/// <summary>
	/// Event Arguments related to changed properties of a ProjectObject.
	/// </summary>
	public class ProjectObjectPropertyChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="oldValue">The value of the property before the change.</param>
		/// <param name="newValue">The new value of the property.</param>
		public ProjectObjectPropertyChangedEventArgs(object oldValue, object newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		/// <summary>
		/// The previous value of the property.
		/// </summary>
		public object OldValue { get; private set; }
		/// <summary>
		/// The new value of the property.
		/// </summary>
		public object NewValue { get; private set; }
	}
}
