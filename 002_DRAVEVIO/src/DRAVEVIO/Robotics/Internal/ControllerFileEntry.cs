using System;
using System.IO;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Internal
{
  /// <summary>
  /// Description of file entry
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct ControllerFileEntry
  {
    public DateTime AccessTime;
    public FileAttributes Attributes;
    public DateTime CreationTime;
    public string Name;
    public long Size;
    public string Path;
    public DateTime WriteTime;

    /// <summary>
    /// Check if a directory
    /// </summary>
    /// <value><c>true</c> if directory; otherwise, <c>false</c>.</value>
    public bool IsDirectory
    {
      get
      { 
        // Only the Directory bit is tested, so other attribute bits set alongside it do not change
        // the result.
        return (Attributes & FileAttributes.Directory) == FileAttributes.Directory;
      }
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
    /// <returns>
    /// true if the specified <see cref="T:System.Object"/> is equal to the current
    /// <see cref="T:System.Object"/>; otherwise, false.
    /// </returns>
    public override bool Equals(object obj)
    {
      // Null or a value of another type compares unequal instead of throwing.
      if (!(obj is ControllerFileEntry))
      {
        return false;
      }
      return Equals((ControllerFileEntry)obj);
    }

    /// <summary>
    /// Determines whether the specified <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/> is equal to the current <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/>.
    /// </summary>
    /// <param name="entry">The <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/> to compare with the current <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/>.</param>
    /// <returns>
    /// true if the specified <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/> is equal to the current
    /// <see cref="DRAVEVIO.Robotics.Internal.ControllerFileEntry"/>; otherwise, false.
    /// </returns>
    public bool Equals(ControllerFileEntry entry)
    {
      // Only Name and Path take part, using ordinal, case-sensitive string comparison. Times, size
      // and attributes are ignored, so two entries for the same path with different sizes are
      // equal.
      return (Name == entry.Name && Path == entry.Path);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
    public override int GetHashCode()
    {
      // This hashes the same two fields Equals uses, so equal entries hash alike, and a null field
      // contributes 0. Because of XOR, swapping Name and Path gives the same hash.
      return (Name == null ? 0 : Name.GetHashCode()) ^ (Path == null ? 0 : Path.GetHashCode());
    }

    /// <summary>
    /// Operators the specified e1.
    /// </summary>
    /// <param name="e1">The e1.</param>
    /// <param name="e2">The e2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(ControllerFileEntry e1, ControllerFileEntry e2)
    {
      // Both operators delegate to Equals, so they follow the same Name and Path rule.
      return e1.Equals(e2);
    }

    /// <summary>
    /// Operators the specified e1.
    /// </summary>
    /// <param name="e1">The e1.</param>
    /// <param name="e2">The e2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(ControllerFileEntry e1, ControllerFileEntry e2)
    {
      return !e1.Equals(e2);
    }
  }
}
