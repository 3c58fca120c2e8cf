/*
 * Reads a configuration domain from the controller in three steps. IRobConfiguration saves it to a
 * temporary controller file, that file is downloaded as text or bytes, and it is then deleted.
 * Both public methods share ExecuteWithTempFile, which picks the temp name and does the cleanup.
 */
using RobotStudio.Services.RobApi.Retained;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    public static class CfgLoadHelper
    {
        public static Task<String> GetConfigDomain(IRobConfiguration robConf, String cfgDomain, RobCfgSaveMode mode)
        {
            return ExecuteWithTempFile<String>(robConf.Connection, async ctrlPath =>
            {
                await robConf
                    .SaveToController(cfgDomain, ctrlPath, mode)
                    .ConfigureAwait(continueOnCapturedContext: false);

                return await robConf.Connection.InternalFileTransfer
                    .GetText(ctrlPath)
                    .ConfigureAwait(continueOnCapturedContext: false);
            });
        }

        public static Task<Byte[]> GetConfigDomainBytes(IRobConfiguration robConf, String cfgDomain, RobCfgSaveMode mode)
        {
            return ExecuteWithTempFile<Byte[]>(robConf.Connection, async ctrlPath =>
            {
                await robConf
                    .SaveToController(cfgDomain, ctrlPath, mode)
                    .ConfigureAwait(continueOnCapturedContext: false);

                return await robConf.Connection.InternalFileTransfer
                       .GetBytes(ctrlPath)
                       .ConfigureAwait(continueOnCapturedContext: false);
            });
        }

        private static async Task<T> ExecuteWithTempFile<T>(RobControllerConnection conn,
            Func<String, Task<T>> op)
        {
            // Builds the name from the first 8 of the 32 hex digits of a new GUID, e.g.
            // "(TEMP$)/3f9a02bc.tmp", so concurrent reads use different files.
            var ctrlFileName = "(TEMP$)/" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".tmp";

            try
            {
                // Awaiting inside the try keeps the file until op has finished both the save and
                // the download.
                return await op(ctrlFileName).ConfigureAwait(false);
            }
            finally
            {
                // Delete errors are swallowed so that the caller gets op's result, or the
                // exception op threw.
                try
                {
                    await conn.FileTransfer.DeleteFile(ctrlFileName, CancellationToken.None)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
                catch {}
            }
        }
    }
}
