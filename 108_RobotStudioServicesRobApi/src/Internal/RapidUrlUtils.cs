namespace RobotStudio.Services.RobApi.Internal
{
    using RobotStudio.Services.RobApi;

    /// <summary>
    /// Contains helper methods for the RobApi 1 interfaces.
    /// </summary>
    public static class RapidUrlUtils
    {
        /// <summary>
        /// Returns a URL for accessing a specific module in RAPID.
        /// </summary>
        /// <param name="taskName">The name of the task to access.</param>
        /// <param name="moduleName">The name of the module to access.</param>
        /// <returns>A URL, e.g. /RAPID/T_ROB1/MyModule </returns>
        /// <remarks>No URL encoding occurs on the module name.</remarks>
        public static string ModuleUrl(string taskName, string moduleName)
        {
            // Neither name is escaped, so a '/' in either adds a path segment. A null name formats
            // as empty, e.g. "/RAPID/T_ROB1/".
            return string.Format("/RAPID/{0}/{1}", taskName, moduleName);
        }

        /// <summary>
        /// Returns a URL for accessing a specific task in RAPID.
        /// </summary>
        /// <param name="taskName">The name of the task to access.</param>
        /// <returns>A URL, e.g. /RAPID/T_ROB1 </returns>
        public static string TaskUrl(string taskName)
        {
            // The task name is not escaped either. TaskUrl("T_ROB1") gives "/RAPID/T_ROB1".
            return string.Format("/RAPID/{0}", taskName);
        }
    }
}
