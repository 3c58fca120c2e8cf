/*
 * Writes exceptions to a per-process text log under the common application data folder, and
 * formats an exception chain into a StringBuilder. LogException names the file after the process
 * and its start time, so all exceptions of one run append to one file. It writes a header of
 * process facts only when that file does not exist yet. WriteException prints the message, stack
 * trace, Data entries and ArgumentException parameter name of the outer exception and then of each
 * inner one in turn.
 */
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using System;
using System.IO;
using System.Text;
using Microsoft.Licensing;
using System.Diagnostics;
using System.Globalization;

namespace DRAVEVIO.Robotics.RobotStudio
{
    public static class ExceptionHelper
    {
        public static void LogException(Exception ex)
        {
            // Any failure while logging, such as an unwritable folder or denied access to the main
            // module, is swallowed, so LogException never throws to its caller.
            try
            {
                var logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO Industrial IT\Robotics IT\RobotStudio\ErrorLogs");
                Directory.CreateDirectory(logDir);
                var process = Process.GetCurrentProcess();
                // The start time is formatted with the invariant culture, so every call in the
                // same run builds the same file name whatever the current locale.
                var logFile = Path.Combine(logDir, process.ProcessName + "-" + process.StartTime.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".rslog");

                var sb = new StringBuilder();
                if (!File.Exists(logFile))
                {
                    sb.AppendLine("----HEADER BEGIN----");
                    sb.AppendLine("AppArguments=" + process.StartInfo.Arguments);
                    sb.AppendLine("AppVersion=" + process.MainModule.FileVersionInfo.FileVersion);
                    sb.AppendLine("AppBitness=" + (Environment.Is64BitProcess ? "64" : "32"));
                    sb.AppendLine("AppLanguage=" + CultureInfo.CurrentUICulture.Name + "|" + CultureInfo.CurrentUICulture.EnglishName);
                    sb.AppendLine("----HEADER END----");
                    sb.AppendLine("----LOG BEGIN----");
                }
                // Each exception is framed by begin and end markers; the LOG BEGIN marker is
                // written only once, together with the header.
                sb.AppendLine("----EXCEPTION BEGIN----");
                sb.WriteException(ex);
                sb.AppendLine("----EXCEPTION END----");
                File.AppendAllText(logFile, sb.ToString());
            }
            catch
            {
            }
        }

        public static void WriteException(this StringBuilder sb, Exception ex)
        {
            sb.AppendLine(ex.Message);
            // The message is appended outside the try, so it is kept even when reading the stack
            // trace or the Data entries throws.
            try
            {
                sb.AppendLine(ex.StackTrace);
                AppendAdditionalExceptionData(sb, ex);
            }
            catch
            {
                // Stack trace is not always available
            }

            // Walks the InnerException chain to its end, labelling each level with its type name.
            ex = ex.InnerException;
            while (ex != null)
            {
                sb.AppendLine("Inner exception: " + ex.GetType().Name);
                sb.AppendLine(ex.Message);
                try
                {
                    sb.AppendLine(ex.StackTrace);
                    AppendAdditionalExceptionData(sb, ex);
                }
                catch
                {
                    // Stack trace is not always available
                }
                ex = ex.InnerException;
            }
        }

        private static void AppendAdditionalExceptionData(StringBuilder sb, Exception ex)
        {
            if (ex.Data != null)
            {
                foreach (var key in ex.Data.Keys)
                {
                    // Each Data entry becomes one "key:value" line.
                    sb.AppendLine(string.Format("{0}:{1}", key, ex.Data[key]));
                }
            }
            var argEx = ex as ArgumentException;
            if (argEx != null)
            {
                sb.AppendLine("ParamName:" + argEx.ParamName);
            }
        }
    }
}
