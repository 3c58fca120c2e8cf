namespace DRAVEVIO.Robotics.RobotStudio
{
  using System;
  using System.IO;
  using System.Linq;
  using global::RobotStudio.API.Internal;

  /// <summary>
  /// RobotStudio Solution.
  /// </summary>
  public class Solution
  {
    private static Project _activeProject;

    static Solution()
    {
      // Static subscription lasts for the life of the process.
      Project.ActiveProjectChanged += new EventHandler(Project_ActiveProjectChanged);
    }

    private static void Project_ActiveProjectChanged(object sender, EventArgs e)
    {
      // Unhooked from the previous project so Saved events from it no longer raise the folder
      // change.
      if (_activeProject != null)
        _activeProject.Saved -= activeProject_Saved;

      _activeProject = Project.ActiveProject;

      if (_activeProject != null)
        _activeProject.Saved += activeProject_Saved;

      RaiseActiveSolutionFolderChanged();
    }

    private static void activeProject_Saved(object sender, EventArgs e)
    {
      // Saving can give the project a file path, which changes the solution folder.
      RaiseActiveSolutionFolderChanged();
    }

    private Solution()
    {
    }

    /// <summary>
    /// Gets the path to the Solution folder of the active (open) project.
    /// </summary>
    public static string ActiveSolutionFolder
    {
      get
      {
        string solPath = ActiveSolutionPath;

        return (solPath != null) ? Path.GetDirectoryName(solPath) : null;
      }
    }

    /// <summary>
    /// Event that is raised when the active solution folder changes.
    /// </summary>
    public static event EventHandler ActiveSolutionFolderChanged;

    private static void RaiseActiveSolutionFolderChanged()
    {
      if (ActiveSolutionFolderChanged != null)
        ActiveSolutionFolderChanged(null, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the path to the SolutionInfo (.rssln) file associated with the active (open) project.
    /// </summary>
    public static string ActiveSolutionPath
    {
      get
      {
        if (Project.ActiveProject != null &&
            Project.ActiveProject.FileInfo != null)
        {

          return ContainingSolutionPath(Project.ActiveProject.FileInfo.FullName);
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Gets the path to the SolutionInfo (.rssln) file associated with the project in the specified path.
    /// </summary>
    /// <param name="projectPath">The <see cref="DRAVEVIO.Robotics.RobotStudio.Project"/> file to query.</param>
    /// <returns>The path to the SolutionInfo (.rssln) file or <c>null</c> if none is found.</returns>
    public static string ContainingSolutionPath(string projectPath)
    {
      try
      {
        // The solution folder is two levels above the project file, for example
        // C:\Sol\Stations\A.rsstn gives C:\Sol.
        string solFolder = Path.GetDirectoryName(Path.GetDirectoryName(projectPath));
        if (!string.IsNullOrEmpty(solFolder) && Solution.CheckValidSolutionFolder(solFolder))
          return Directory.GetFiles(solFolder, "*.rssln").FirstOrDefault();

        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Creates a new, empty, <see cref="Solution"/>.
    /// </summary>
    /// <param name="folder">The path to a file system folder where the solution should be created.</param>
    /// <param name="name">The name of the new solution.</param>
    /// <exception cref="ArgumentException">folder already exists</exception>
    public static void Create(string folder, string name)
    {
      // A folder that exists with at most one entry is still accepted.
      if (Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length > 1)
        throw new ArgumentException("folder already exists");

      Directory.CreateDirectory(folder);

      Directory.CreateDirectory(Path.Combine(folder, "Stations"));
      Directory.CreateDirectory(Path.Combine(folder, "Libraries"));

      // Dispose releases the handle straight away so the empty file is not kept locked.
      File.Create(Path.Combine(folder, name + ".rssln")).Dispose();
    }

    /// <summary>
    /// Checks to see if a folder is a Solution folder.
    /// </summary>
    /// <param name="folder">The path to a file system folder to query.</param>
    /// <returns><c>true</c> if the folder is a Solution folder; otherwise <c>false</c>.</returns>
    public static bool IsSolutionFolder(string folder)
    {
      return Directory.Exists(folder) && Solution.CheckValidSolutionFolder(folder) && Directory.GetFiles(folder, "*.rssln").Length > 0;
    }

    /// <summary>
    /// Check if the given solution folder shall be accepted as RobotStudio solution
    /// </summary>
    /// <param name="folder"></param>
    /// <returns></returns>
    internal static bool CheckValidSolutionFolder(string folder)
    {
      // When no hook is configured, every folder is accepted.
      if (ApiConfiguration.IsValidSolutionFolder != null)
        return ApiConfiguration.IsValidSolutionFolder(folder);

      return true;
    }
  }
}
