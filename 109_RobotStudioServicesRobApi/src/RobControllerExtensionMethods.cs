using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Class defining extension methods for IRobController interface.
    /// Created by manual editing (not overwritten by generator)
    /// </summary>
    public static class RobControllerExtensionMethods
    {
        /// <summary>
        /// Saves the controller diagnostics information to a local file.
        /// </summary>
        /// <param name="robCtrl">controller to save from</param>
        /// <param name="destFile">local destination file</param>
        public static async Task SaveDiagnosticsInfoEx(this IRobController robCtrl, string destFile)
        {
            // The controller writes its diagnostics to a controller file, which is then downloaded
            // to destFile.
            await RobFileServices.ExecuteWithDownload<object>(robCtrl.Connection, destFile, async ctrlFile =>
            {
                await robCtrl.Connection.Controller.SaveDiagnosticsInfoToController(ctrlFile).ConfigureAwait(false);
                return null;
            }, true, false).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Saves the controller system files to a local directory.
        /// </summary>
        /// <param name="robCtrl">controller to save from</param>
        /// <param name="destDir">local destination directory</param>
        public static async Task SaveControllerSystemFiles(this IRobController robCtrl, string destDir)
        {
            // The final true downloads a whole directory, because the system files are written as
            // a folder tree.
            await RobFileServices.ExecuteWithDownload<object>(robCtrl.Connection, destDir, async ctrlFile =>
            {
                await robCtrl.Connection.Controller.SaveSystemFilesToController(ctrlFile).ConfigureAwait(false);
                return null;
            }, true, true).ConfigureAwait(false);
        }
    }
}
