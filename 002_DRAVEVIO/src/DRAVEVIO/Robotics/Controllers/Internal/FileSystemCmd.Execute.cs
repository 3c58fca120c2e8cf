namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Class for representing a FileSystem Command.
    /// </summary>
    abstract partial class FileSystemCmd
    {
        /// <summary>
        /// Runs this command against the given file system; each subclass expands its own paths
        /// before use.
        /// </summary>
        public abstract void Execute(FileSystem filesystem);
    }
}
