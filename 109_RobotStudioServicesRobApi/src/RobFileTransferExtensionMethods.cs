/*
 * Provides thin overloads over IRobFileTransfer that fill in CancellationToken.None for the
 * delete, remove and list calls. It also adds a text upload whose encoding FileTransferHelper
 * chooses from the destination name and the controller's Unicode support.
 */
using System.Text;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using System.Threading;

namespace RobotStudio.Services.RobApi
{
    public static class RobFileTransferExtensionMethods
    {
        #region non-virtual methods
        /// <summary>
        /// Passes CancellationToken.None, so the recursive removal cannot be cancelled once
        /// started.
        /// </summary>
        public static Task RemoveDirectoryRecursive(this IRobFileTransfer thisObject, string remotePath)
        {
            return thisObject.RemoveDirectoryRecursive(remotePath, CancellationToken.None);
        }

        #endregion

        #region overloaded methods

        public static Task DeleteFile(this IRobFileTransfer robFileTransfer, string remoteFile)
        {
            return robFileTransfer.DeleteFile(remoteFile, CancellationToken.None);
        }
        
        public static Task RemoveDirectory(this IRobFileTransfer robFileTransfer, string remotePath)
        {
            return robFileTransfer.RemoveDirectory(remotePath, CancellationToken.None);
        }

        /// <summary>
        /// The search pattern goes in as the third argument, after the token.
        /// </summary>
        public static Task<RobFileInfo[]> ListDirectory(this IRobFileTransfer robFileTransfer, string remoteDir, string searchPattern)
        {
            return robFileTransfer.ListDirectory(remoteDir, CancellationToken.None, searchPattern);
        }

        public static Task PutTextWithDefaultEncoding(this IRobFileTransfer robFileTransfer, string remoteFile, string text, bool controllerHasUnicodeSupport)
        {
            // The same remoteFile can get a different encoding depending on
            // controllerHasUnicodeSupport, so callers must pass the controller's actual
            // capability.
            Encoding encoding = FileTransferHelper.GetEncoding(controllerHasUnicodeSupport, remoteFile);
            return robFileTransfer.PutText(remoteFile, text, encoding); // default write encoding based on desitination suffix and VWE setting
        }
        #endregion
    }
}
