using System;
using System.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Helpers for the RWS subsystems: reading flags from responses, turning errors into
    /// exceptions and writing controller paths the way RWS expects them.
    /// </summary>
    internal static class RwsHelper
    {
        /// <summary>
        /// RWS writes flags as "TRUE"/"FALSE", "true"/"false" or "1"/"0".
        /// </summary>
        internal static bool IsTrue(string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || value == "1";
        }

        /// <summary>
        /// Throws a RobApiException for an error, unless it is null or its code is one of
        /// ignoreErrors.
        /// </summary>
        internal static void ThrowOnError(IRwsError error, string url, string payload = null, params RobHResult[] ignoreErrors)
        {
            if (error == null)
                return;
            if (ignoreErrors != null && ignoreErrors.Contains(error.ErrorCode))
                return;
            string msg = "Url:" + url + (payload != null ? "  Payload:" + payload : "") + "  Http:" + (int)error.HttpStatusCode;
            throw new RobApiException(error.ErrorCode, msg, error.Message);
        }

        /// <summary>
        /// Controller paths in the RWS form: "ctrl:" is dropped, backslashes become slashes,
        /// "(HOME$)" and "(HOME)$" become "$HOME", and a relative path is taken relative to
        /// $HOME. With addFileservice the path is given the "/fileservice/" prefix.
        /// </summary>
        internal static string FixPath(string path, bool addFileservice = false)
        {
            path = FixEnvironmentVariables(path);
            if (path.StartsWith("/fileservice/", StringComparison.OrdinalIgnoreCase))
                path = path.Substring("/fileservice/".Length);
            if (!path.StartsWith("$") && !path.StartsWith("/"))
                path = "$HOME/" + path;
            path = path.TrimStart('/');
            return addFileservice ? "/fileservice/" + path : path;
        }

        /// <summary>
        /// "ctrl:" is dropped, backslashes become slashes and "(NAME$)" or "(NAME)$" becomes
        /// "$NAME"; anything else is left as it is.
        /// </summary>
        internal static string FixEnvironmentVariables(string path)
        {
            if (path.StartsWith("ctrl:", StringComparison.OrdinalIgnoreCase))
                path = path.Substring(5);
            path = path.Replace('\\', '/');
            if (path.StartsWith("("))
            {
                int end = path.IndexOf(')');
                if (end > 1)
                {
                    string name = path.Substring(1, end - 1).TrimEnd('$');
                    string rest = path.Substring(end + 1).TrimStart('$');
                    path = "$" + name + rest;
                }
            }
            return path;
        }
    }
}
