#pragma warning disable 1591
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Internal
{
	/// <summary>
	/// Instances of this class represents errors occurring in the cache of files.
	/// </summary>
	[Serializable]
	[SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
	public class FileCacheException : DRAVEVIO.Robotics.BaseException
	{
		/// <summary>
		/// Initializes a new instance of the FileCacheException class.
		/// </summary>
		public FileCacheException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the FileCacheException class
		/// with the specified message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public FileCacheException( string message )
			 : base( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the FileCacheException class
		/// with the specified message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public FileCacheException( string message, Exception innerException )
			 : base( message, innerException )
		{
		}

		/// <summary>
		/// Initializes a new instance of FileCacheException class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected FileCacheException( SerializationInfo info, StreamingContext context )
			 : base( info, context )
		{
		}

		/// <summary>
		/// Populates a <see cref="System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		/// <exception cref="System.ArgumentNullException">The info parameter is a null reference (Nothing in Visual Basic).</exception>
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			// Adds no state of its own; serialization is entirely handled by the base exception.
			base.GetObjectData( info, context );
		}
	}
}
#pragma warning restore 1591
