/*
 * Resolves controller file paths and chooses how files are moved to and from a controller.
 * ExpandEnvironmentVariables replaces device placeholders with directories taken from the
 * connection's retained environment variables. GetEncoding picks the text encoding from controller
 * Unicode support and the file extension. CreateFileTransfer picks a local, FTP, legacy RWS or RWS
 * implementation from the controller location and version. GetRegistryUrl and GetVirtualUrl both
 * split a legacy "ctrl:" path through CleanAndSplitPath and return null whenever no RWS registry
 * resource or virtual-root path applies.
 */
using Google.Protobuf;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RobApi1;
using RobotStudio.Services.RobApi.Retained;
using RobotStudio.Services.RobApi.RWS;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using RobotStudio.Services.RobApi.Transport.RWS;
using System;
using System.Net;
using System.Text;

namespace RobotStudio.Services.RobApi.Transport.FileTransfer
{
    internal static class FileTransferHelper
    {
        /// <summary>
        /// Three spellings per device are replaced, in the order "(X$)", "(X)$" and "$X", using
        /// ordinal, case-sensitive matching. For example, "(HOME$)/prog/a.mod" becomes vars.Home +
        /// "/prog/a.mod", and text with no placeholder is returned unchanged.
        /// </summary>
        internal static string ExpandEnvironmentVariables(RobControllerConnection conn, string path)
        {
            // Result blocks the calling thread until the retained environment variables are
            // available.
            var vars = conn.GetRetained().EnvironmentVars.Result;

            path = path.Replace("(TEMP$)", vars.Temp);
            path = path.Replace("(INTERNAL$)", vars.Internal);
            path = path.Replace("(HOME$)", vars.Home);
            path = path.Replace("(BACKUP$)", vars.Backup);
            path = path.Replace("(RELEASE$)", vars.Release);
            path = path.Replace("(PRODUCTS$)", vars.Products);

            path = path.Replace("(TEMP)$", vars.Temp);
            path = path.Replace("(INTERNAL)$", vars.Internal);
            path = path.Replace("(HOME)$", vars.Home);
            path = path.Replace("(BACKUP)$", vars.Backup);
            path = path.Replace("(RELEASE)$", vars.Release);
            path = path.Replace("(PRODUCTS)$", vars.Products);

            path = path.Replace("$TEMP", vars.Temp);
            path = path.Replace("$INTERNAL", vars.Internal);
            path = path.Replace("$HOME", vars.Home);
            path = path.Replace("$BACKUP", vars.Backup);
            path = path.Replace("$RELEASE", vars.Release);
            path = path.Replace("$PRODUCTS", vars.Products);

            return path;
        }

        private static Encoding _encodingLatin1 = Encoding.GetEncoding("iso-8859-1");
        /// <summary>
        /// Passing false means this encoding emits no UTF-8 byte-order mark.
        /// </summary>
        private static Encoding _encodingUtf8 = new UTF8Encoding(false);

        /// <summary>
        /// UTF-8 is chosen only when the controller supports Unicode and the name ends in ".modx"
        /// or ".sysx", in any case. For example, "Main.MODX" on a Unicode controller gets UTF-8,
        /// while "Main.mod" on the same controller, or any file on a controller without Unicode
        /// support, gets Latin-1.
        /// </summary>
        internal static Encoding GetEncoding(bool controllerHasUnicodeSupport, string fileName)
        {
            if (!controllerHasUnicodeSupport)
            {
                return _encodingLatin1;
            }

            if (!(fileName.EndsWith(".modx", StringComparison.InvariantCultureIgnoreCase) ||
                fileName.EndsWith(".sysx", StringComparison.InvariantCultureIgnoreCase)))
            {
                return _encodingLatin1;
            }

            return _encodingUtf8;
        }

        /// <summary>
        /// The checks run in a fixed order. A local controller always gets the local VC transfer,
        /// whatever its version. When CheckVersion(6,3,0) fails, FTP is used, and that requires a
        /// RobApi1 connection. A RobApi1 connection that fails CheckVersion(7,0,0) gets legacy RWS.
        /// Anything else needs an RWS client and a passing 7.0.0 check.
        /// </summary>
        internal static IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal)
        {
            if (conn.ControllerInfo.LocationType == RobCtrlLocation.Local)
            {
                return new RobFileTransferLocalVC(conn);
            }
            else
            {
                var robApi1Conn = conn as RobControllerConnectionRobApi1;

                if (!conn.CheckVersion(6,3,0))
                {
                    if (robApi1Conn == null) throw new InvalidOperationException();
                    return new RobFileTransferFTP(robApi1Conn, creds);
                }
                else if (robApi1Conn != null && !conn.CheckVersion(7,0,0))
                {
                    return new RobFileTransferLegacyRWS(conn, creds);
                }

                // The lookup tries the connection itself, then the RwsConnection of a RobApi1
                // connection, then ParentRwsConnection.
                var rwsConn = conn as RobControllerConnectionRWS ??
                              (conn as RobControllerConnectionRobApi1)?.RwsConnection ??
                              conn.ParentRwsConnection;

                // A connection that is not RobApi1 and passes the 6.3.0 check but not the 7.0.0
                // check ends up here and reaches the throw.
                if (rwsConn != null && conn.CheckVersion(7, 0, 0)) // RW7.0 or later
                {
                    return new RobFileTransferRWS(rwsConn.RwsClient, conn.VirtualRoot);
                }
                else
                {
                    throw new NotSupportedException("Could not initialize file transfer");
                }
            }
        }

        /// <summary>
        /// For example, "ctrl:(INTERNAL$)/SYSTEM/option_registry.xml" splits into "(INTERNAL$)" and
        /// "SYSTEM/option_registry.xml". The device trims to INTERNAL, and the name lower-cases to
        /// "system/option_registry.xml" and loses the prefix, giving "/ctrl/registry/option". Names
        /// not in the switch return null.
        /// </summary>
        internal static string GetRegistryUrl(string legacyPath, bool virtualRoot)
        {
            if (virtualRoot)
            {
                var values = CleanAndSplitPath(legacyPath);
                // A path without a separator, such as "(INTERNAL$)", gives one element and so has
                // no file part.
                if (values.Length < 2)
                {
                    return null;
                }

                if (String.Equals(values[0].Trim('(', ')', '$'), "INTERNAL", StringComparison.OrdinalIgnoreCase))
                {
                    var regName = values[1].ToLowerInvariant();
                    if (regName.StartsWith("system/"))
                    {
                        // 7 is the length of "system/".
                        regName = regName.Substring(7);
                    }

                    switch (regName)
                    {
                        case "cfgrules_registry.xml":
                            return "/ctrl/registry/cfgrules";
                        case "cfgtext_registry.xml":
                            return "/ctrl/registry/cfgtext";
                        case "devices_registry.xml":
                            return "/ctrl/registry/devices";
                        case "elogtext_registry.xml":
                            return "/ctrl/registry/elogtext";
                        case "elogrules_registry.xml":
                            return "/ctrl/registry/elogrules";
                        case "hw_compatibility_registry.xml":
                            return "/ctrl/registry/hw-compatibility";
                        case "option_registry.xml":
                            return "/ctrl/registry/option";
                        case "rapid_metadata_registry.xml":
                            return "/ctrl/registry/rapid-metadata";
                        case "rapid_text_registry.xml":
                            return "/ctrl/registry/rapid-text";
                        case "rw_services_registry.xml":
                            return "/ctrl/registry/rw-services";
                        case "uastext_registry.xml":
                            return "/ctrl/registry/uastext";
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The second segment is returned unchanged only in the allowed areas: under INTERNAL it
        /// must start with "OPTIONS/SC", and under USER it must start with HOME, TEMP or BACKUP, in
        /// any case. For example, "ctrl:USER/HOME/a.mod" yields "HOME/a.mod", while
        /// "ctrl:USER/DATA/a.mod" yields null.
        /// </summary>
        internal static string GetVirtualUrl(string legacyPath, bool virtualRoot)
        {
            if (virtualRoot)
            {
                var values = CleanAndSplitPath(legacyPath);
                if (values.Length < 2)
                {
                    return null;
                }

                // Trimming makes "(INTERNAL$)", "INTERNAL$" and "INTERNAL" all compare equal here.
                var device = values[0].Trim('(', ')', '$').ToUpperInvariant();
                var fsObject = values[1];

                if (device == "INTERNAL")
                {
                    if (fsObject.StartsWith("OPTIONS/SC", StringComparison.OrdinalIgnoreCase))
                    {
                        return fsObject;
                    }
                }
                else if (device == "USER")
                {
                    if (fsObject.StartsWith("HOME", StringComparison.OrdinalIgnoreCase) ||
                        fsObject.StartsWith("TEMP", StringComparison.OrdinalIgnoreCase) ||
                        fsObject.StartsWith("BACKUP", StringComparison.OrdinalIgnoreCase))
                    {
                        return fsObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The "ctrl:" prefix is removed only in that exact case. The split happens at the first
        /// '/' or '\' only and returns at most two elements, so the second element keeps any deeper
        /// separators.
        /// </summary>
        private static string[] CleanAndSplitPath(string path)
        {
            if (path.StartsWith("ctrl:"))
            {
                path = path.Substring(5);
            }

            return path.Split(new[] { '/', '\\' }, 2, StringSplitOptions.RemoveEmptyEntries);
        }

    }
}
