/*
 * Defines the exception type for controller filesystem errors, built on BaseException, with the
 * message and inner exception passed straight to the base. The protected constructor and the
 * GetObjectData override forward to the base so the type can pass through runtime serialization.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
  /// <summary>
  /// Exception class for exceptions thrown by the filesystem.
  /// </summary>
  [Serializable()]
  [System.Security.Permissions.SecurityPermissionAttribute(
    System.Security.Permissions.SecurityAction.Demand,
    SerializationFormatter = true)]
  public class FileSystemException : BaseException
  {
    public FileSystemException(string message, Exception innerException,
                               string localPath, string remotePath)      
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Serialization constructor; the class declares no fields, so the base restores everything.
    /// </summary>
    protected FileSystemException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
    }

    public override void GetObjectData(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
