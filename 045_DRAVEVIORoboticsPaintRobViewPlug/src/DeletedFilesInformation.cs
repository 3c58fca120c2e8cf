namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    /// <summary>
    /// Information about files deleted in the history
    /// </summary>
    class DeletedFilesInformation
    {
        /// <summary>
        /// Create a new instance of DeletedFilesInformation
        /// </summary>
        /// <param name="firstSHA"></param>
        /// <param name="path"></param>
        internal DeletedFilesInformation(string firstSHA, string path)
        {
            // The first SHA pairs with the path so a deleted file can be found in the history.
            FirstSHA = firstSHA;
            Path = path;
        }
        #region Properties
        internal string FirstSHA { get; set; }
        internal string Path { get; set; }
        #endregion
    }
}
