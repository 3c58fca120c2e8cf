using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Class defining extension methods for IRobConfiguration interface.
    /// Created by manual editing (not overwritten by generator)
    /// </summary>
    public static class RobConfigurationDesktopExtensionMethods
    {
        /// <summary>
        /// The SaveCfgDomain method is slightly changed.
        /// First parameter is destFile instead of ctrlFile. This changes the behaviour of this shortcut method in VC.
        /// Here a local file is saved, and not on the controller.
        /// </summary>
        /// <param name="thisObject">configuration to save from</param>
        /// <param name="domain">configuration domain to save</param>
        /// <param name="destFile">local destination file</param>
        public static async Task SaveCfgDomain(this IRobConfiguration thisObject, string domain, string destFile)
        {
            // The domain is saved to a controller path and then downloaded to destFile. The final
            // false appears to mark destFile as a file; SaveControllerSystemFiles passes true for
            // a directory.
            await RobFileServices.ExecuteWithDownload<object>(thisObject.Connection, destFile, async (ctrlPath) =>
            {
                await thisObject.SaveToController(domain, ctrlPath, RobCfgSaveMode.Normal).ConfigureAwait(false);
                return null;
            }, true, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the passed local file into the configuration.
        /// </summary>
        /// <param name="robConf">configuration to load into</param>
        /// <param name="fileName">local file to load</param>
        /// <param name="loadMode">load mode</param>
        public static Task Load(this IRobConfiguration robConf, string fileName, RobCfgLoadMode loadMode)
        {
            // The file is uploaded first, so the configuration is always loaded from a controller
            // path.
            return RobFileServices.ExecuteWithUpload<object>(robConf.Connection, fileName, async (ctrlPath) =>
            {
                await robConf.LoadFromController(ctrlPath, loadMode).ConfigureAwait(false);
                return null;
            });
        }

        /// <summary>
        /// Extended method of ValidateFileOnController, throws RobApiException if the file has been saved with a UTF-8, UTF-16 or UTF-32 encoding
        /// </summary>
        /// <param name="robConf">configuration to validate against</param>
        /// <param name="fileName">file to validate</param>
        /// <param name="loadMode">load mode</param>
        /// <returns>the validation result</returns>
        public static Task<string> ValidateFile(this IRobConfiguration robConf, string fileName, RobCfgLoadMode loadMode)
        {
            // Paths that start with "ctrl:" are already on the controller and cannot be opened
            // locally, so the encoding check is skipped for them.
            if (!fileName.StartsWith("ctrl:"))
            {
                CheckEncodingNotUTF(fileName);
            }
            return RobFileServices.ExecuteWithUpload(robConf.Connection, fileName, async (ctrlPath) =>
            {
                return await robConf.ValidateFileOnController(ctrlPath, loadMode).ConfigureAwait(false);
            });
        }

        private static void CheckEncodingNotUTF(string fileName)
        {
            using (var fs = System.IO.File.OpenRead(fileName))
            {
                var bom = new byte[4];
                // Files shorter than four bytes leave the unread bytes as zero, so the comparisons
                // below still run on a full buffer.
                fs.Read(bom, 0, 4);

                // Analyze the BOM
                var utf8BOM = new byte[] { 0xef, 0xbb, 0xbf };// utf-8
                var utf16BEBOM = new byte[] { 0xFE, 0xFF };//utf-16be
                var utf16LEBOM = new byte[] { 0xFF, 0xFE };//utf-16le
                var utf32BEBOM = new byte[] { 0x00, 0x00, 0xFE, 0xFF };//utf-32be
                var utf32LEBOM = new byte[] { 0xFF, 0xFE, 0x00, 0x00 };//utf-32le
                
                // The 4-byte UTF-32 marks are checked first; a UTF-32LE mark also starts with the
                // UTF-16LE mark, and either way the file is rejected.
                if (bom.SequenceEqual(utf32BEBOM) || bom.SequenceEqual(utf32LEBOM) || utf8BOM.SequenceEqual(new[] { bom[0], bom[1], bom[2] }) || utf16LEBOM.SequenceEqual(new[] { bom[0], bom[1] }) || utf16BEBOM.SequenceEqual(new[] { bom[0], bom[1] })) {

                    throw new RobApiException(RobHResult.ROB_E_INVALIDENCODING, "Invalid encoding.");
                }
            }
        }
    }
}
