/*
 * Builds a unique .tmp path in the PCSDK temp folder, creating the folder first; no file is
 * created.
 */
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal static class TempFileNameHelper
    {
        public static string GetTempFileName()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PCSDK");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Guid.NewGuid().ToString("N") + ".tmp");
        }
    }
}
