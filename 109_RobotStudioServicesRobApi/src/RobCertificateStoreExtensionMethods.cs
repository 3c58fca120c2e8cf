/*
 * Adds a certificate from a local file. The file is uploaded through
 * RobFileServices.ExecuteWithUpload, and AddCertificateFromController is then called with the
 * controller path that the callback receives.
 */
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    public static class RobCertificateStoreExtensionMethods
    {
        public static Task AddCertificateFromFile(this IRobCertificateStore certStore, string group, string store, string filePath)
        {
            return RobFileServices.ExecuteWithUpload<object>(
                certStore.Connection,
                filePath,
                async ctrlPath =>
                          {
                              await certStore.AddCertificateFromController(group, store, ctrlPath).ConfigureAwait(false);
                              // The callback has nothing to return, so it returns null for the
                              // object type argument.
                              return null;
                          },
                true);
        }
    }
}
