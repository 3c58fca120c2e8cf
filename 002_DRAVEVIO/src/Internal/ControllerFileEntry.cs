using System;
using System.ComponentModel;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Holds information about one file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct ControllerFileEntry
	{
	    /// <summary>
		/// Gets the time that the file or directory denoted by this 
		/// <see cref="ControllerFileEntry"/> entry was last accessed.
		/// </summary>
		public DateTime AccessTime;

		/// <summary>
		/// Gets the attributes of the file or directory.
		/// </summary>
		public FileAttributes Attributes;

		/// <summary>
		/// Gets the time when the file or directory denoted by this 
		/// <see cref="ControllerFileEntry"/> entry was created.
		/// </summary>
		public DateTime CreationTime;

		/// <summary>
		/// Gets or sets the name of the file or directory.
		/// </summary>
		public string Name;

		/// <summary>
		/// Gets the size, in bytes, of the file associated with this <see cref="ControllerFileEntry"/>.
		/// </summary>
		public long Size;

        /// <summary>
        /// Gets the full path of the file or directory.
        /// </summary>
		public string Path;

		/// <summary>
		/// Gets the time that the file or directory denoted by this 
		/// <see cref="ControllerFileEntry"/> entry was last written.
		/// </summary>
		public DateTime WriteTime;

	    /// <summary>
	    /// Gets whether this entry represent a directory or a file.
	    /// </summary>
	    /// <value>
	    ///     <c>true</c> if this entry is a directory; otherwise <c>false</c>.
	    /// </value>
	    public bool IsDirectory
	    {
	        get
	        {
	            // An entry is a directory when the Directory attribute flag is set, whatever other
	            // flags are set as well.
	            return (Attributes & FileAttributes.Directory) == FileAttributes.Directory;
	        }
	    }

		/// <summary>
		/// Determines whether this instance of ControllerFileEntry and a 
		/// specified ControllerFileEntry have the same value.
		/// </summary>
		/// <param name="obj">
		/// The ControllerFileEntry to compare to this instance.
		/// </param>
		/// <returns>
		/// <c>true</c> if the value of value parameter is the same as the value 
		/// of this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(Object obj)
		{
			// A null obj or an obj of another type gives false.
			return obj is ControllerFileEntry && Equals((ControllerFileEntry) obj);
		}

		/// <summary>
		/// Determines whether this instance and a specified ControllerFileEntry 
		/// have the same value.
		/// </summary>
		/// <param name="entry">
		/// The ControllerFileEntry to compare to this instance.
		/// </param>
		/// <returns>
		/// <c>true</c> if the value of value parameter is the same as the value
		/// of this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(ControllerFileEntry entry)
		{
			// Equality uses only Name and Path. Entries with different sizes, times or attributes
			// still compare equal.
			return Name == entry.Name && Path == entry.Path;
		}

		/// <summary>
		/// Gets an hash code of this <see cref="ControllerFileEntry"/> instance.
		/// </summary>
		/// <returns>
		/// An hash code of this <see cref="ControllerFileEntry"/> instance.
		/// </returns>
		public override int GetHashCode()
		{
			// The hash comes from every field, so two entries that are equal by Name and Path can
			// still have different hash codes. This gives wrong results as a key in hashed
			// collections.
			return base.GetHashCode();
		}

		/// <summary>
		/// Tests whether two <see cref="ControllerFileEntry"/> entries are equal.
		/// </summary>
		/// <param name="e1">
		///     The first <see cref="ControllerFileEntry"/> entry to compare.
		/// </param>
		/// <param name="e2">
		///     The second <see cref="ControllerFileEntry"/> entry to compare.
		/// </param>
		/// <returns>
		///     <c>true</c> if e1 and e2 are equal; otherwise, <c>false</c>.
		/// </returns>
		public static bool operator ==(ControllerFileEntry e1, ControllerFileEntry e2)
		{
			return e1.Equals(e2);
		}

		/// <summary>
		/// Tests whether two <see cref="ControllerFileEntry"/> entries are different.
		/// </summary>
		/// <param name="e1">
		///     The first <see cref="ControllerFileEntry"/> object to compare.
		/// </param>
		/// <param name="e2">
		///     The second <see cref="ControllerFileEntry"/> object to compare.
		/// </param>
		/// <returns>
		///     <c>true</c> if e1 and e2 are different; otherwise, <c>false</c>.
		/// </returns>
		public static bool operator !=(ControllerFileEntry e1, ControllerFileEntry e2)
		{
			return !e1.Equals(e2);
		}
	}
}
