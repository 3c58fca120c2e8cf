/*
 * Internal utilities. SafeCallback runs a delegate and reports any exception instead of letting it
 * escape, and HideUserInfo masks logon credentials in command arguments.
 */
using System;
using System.Text.RegularExpressions;

namespace RobotStudio.Services.RobApi.Internal
{
    internal static class Helper
    {
        internal static void SafeCallback(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex)
            {
                // The bug report is skipped unless the exception's Source is "RobApi".
                var skipBugReport = true;

                if (ex.Source == "RobApi")
                    skipBugReport = false;

                RobHostServices.OnInternalException(ex, skipBugReport);
            }
        }

        internal static String HideUserInfo(String prop, String args)
        {
            if (prop == "LogonUser" && args != null)
            {
                // hide the user and pwd arguments

                args = Regex.Replace(args, "(-name|-pwd)\\s+\"[^\"]+\"",
                    m => m.Groups[1].Value + " <hidden>");
            }

            return args ?? "<empty>";
        }
    }
}
