/*
 * Default shares PreferRelativePath's value 1, so they compare equal.
 */
namespace RobotStudio.API.Persistence
{
    public enum LibraryLoadPolicy
    {
        PreferAbsolutePath,
        PreferRelativePath,
        Default = PreferRelativePath
    }
}
