using System;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobotStudio {
  /// <summary>
  /// Event Argument class used for the <see cref="RobotStudioAPI.ReferencedProjectFileNotFound"/> event.
  /// </summary>
  public class ReferencedProjectFileNotFoundEventArgs : EventArgs {
    /// <summary>
    /// Create a new instance of the ReferencedProjectFileNotFoundEventArgs class.
    /// </summary>
    /// <param name="containingType">The type of project containing the reference.</param>
    /// <param name="fileName">The full path for the referenced file that is missing.</param>
    public ReferencedProjectFileNotFoundEventArgs(ProjectType containingType, string fileName) {
      ContainingProjectType = containingType;
      FileName = fileName;
    }

    /// <summary>
    /// Gets or sets the filename that will be used instead of the original reference.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// Gets the type of project that contains the reference.
    /// </summary>
    public ProjectType ContainingProjectType { get; private set; }

    /// <summary>
    /// Gets or sets whether the whole project open operation should be cancelled.
    /// </summary>
    public bool Cancel { get; set; }
    
    /// <summary>
    /// Optionally set a task that indicates when it's done resolving this reference.
    /// Either by modifying the <see cref="FileName"/> or setting <see cref="Cancel"/> to <c>true</c>.
    /// If no task is set, the API will continue execution right after the event returns.
    /// </summary>
    /// <remarks>By using this property, you can handle the resolving of missing files asynchronously.</remarks>
    public Task CompletionTask { get; set; }
  }
}
