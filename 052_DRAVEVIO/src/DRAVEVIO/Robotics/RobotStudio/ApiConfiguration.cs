/*
 * Supplies process-wide paths and build facts for the product: data, library, bin and 32-bit bin
 * folders, per-user and all-users application data folders, localized file lookup and the native
 * interop folder. The static constructor computes the application data roots, the 32-bit bin
 * folder and the build time once, before any member is first used. The application data getters
 * then create their folder on demand through EnsureDirectory. SetInteropPath rewrites the process
 * PATH so that the folder found by GetInteropPath is searched, and it clears a set of other
 * environment variables.
 */
using System;
using System.Reflection;
using System.Configuration;
using System.IO;
using System.Reflection.Emit;
using System.Security.AccessControl;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
    public static class ApiConfiguration
    {
        /// <summary>
        /// Appended to both the local and the common application data folders, so both roots end in
        /// the same product subfolder path.
        /// </summary>
        const string _relativeLocation = @"DRAVEVIO Industrial IT\Robotics IT\RobotStudio\";


        /// <summary>
        /// Major version of the current product
        /// </summary>
        public static string MajorVersion
        {
            get
            {
                return "6.05";
            }
        }

        /// <summary>
        /// Read from the BuildTag key in the application config appSettings, and null when the key
        /// is absent. InternalLogger compares it with "Developer" to decide whether developer
        /// messages are logged.
        /// </summary>
        public static string BuildTag
        {
            get
            {
                return ConfigurationManager.AppSettings["BuildTag"];
            }
        }

        /// <summary>
        /// Data directory for the current product installation
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                return RobotStudioAPI.DataDirectory;
            }
        }

        /// <summary>
        /// Built from DataDirectory, so it follows whatever RobotStudioAPI.DataDirectory returns.
        /// </summary>
        public static string DRAVEVIOLibraryDirectory
        {
            get
            {
                return Path.Combine(DataDirectory, "DRAVEVIO Library");
            }
        }

        public static string BinDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        static string _bin32Directory;
        /// <summary>
        /// Set once in the static constructor; in a 32-bit process it equals BinDirectory.
        /// </summary>
        public static string Bin32Directory { get { return _bin32Directory; } }

        static DateTime _buildDateUtc = DateTime.MinValue;
        public static DateTime BuildDateUtc { get { return _buildDateUtc; } }

        /// <summary>
        /// Neither set nor read in this class, so it stays null until some caller assigns it.
        /// </summary>
        public static Predicate<string> IsValidSolutionFolder { get; set; }

        static string _productLocalAppData;
        /// <summary>
        /// Each read calls EnsureDirectory, so the folder is created on first use if it is missing.
        /// A failure to create it is swallowed and the path is still returned.
        /// </summary>
        public static string LocalAppDataDirectory
        {
            get
            {
                EnsureDirectory(_productLocalAppData, false);
                return _productLocalAppData;
            }
        }

        static string _productCommonAppData;
        /// <summary>
        /// Works like LocalAppDataDirectory, but a newly created folder also gets an access rule
        /// for the users group, so every local user can write to it.
        /// </summary>
        public static string CommonAppDataDirectory
        {
            get
            {
                EnsureDirectory(_productCommonAppData, true);
                return _productCommonAppData;
            }
        }

        static ApiConfiguration()
        {
            string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            _productLocalAppData = Path.Combine(specialFolder, _relativeLocation);

            specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _productCommonAppData = Path.Combine(specialFolder, _relativeLocation);

            _bin32Directory = AppDomain.CurrentDomain.BaseDirectory;
            // In a 64-bit process the 32-bit binaries are looked for in a sibling Bin folder, and
            // otherwise under x86\Release two levels above that candidate. For example, a base of
            // C:\p\x64\Release\ gives C:\p\x64\Bin, and if that folder is missing,
            // C:\p\x86\Release. The second candidate is not checked for existence.
            if (Environment.Is64BitProcess)
            {
                _bin32Directory = Path.GetFullPath(Path.Combine(_bin32Directory, @"..\Bin"));
                if (!Directory.Exists(_bin32Directory))
                    _bin32Directory = Path.GetFullPath(Path.Combine(_bin32Directory, @"..\..\x86\Release"));
            }

            // Read from the PE header of the assembly file; see RetrieveLinkerTimestampUtc.
            _buildDateUtc = RetrieveLinkerTimestampUtc();
        }

        /// <summary>
        /// Returns at once when the folder already exists, so an existing folder never gets the
        /// extra access rule. Every exception, such as access denied or an invalid path, is caught
        /// and ignored, so callers cannot tell whether the folder exists afterwards.
        /// </summary>
        public static void EnsureDirectory(string path, bool allowAllUserAccess)
        {
            try
            {
                if (Directory.Exists(path))
                    return;
                Directory.CreateDirectory(path);
                if (allowAllUserAccess)
                {
                    var ds = Directory.GetAccessControl(path);

                    // The rule is granted to the account named "users". It covers reading,
                    // writing, appending, deleting and attribute access, but not changing
                    // permissions or taking ownership.
                    var accessRule = new FileSystemAccessRule("users",
                            FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions,
                            AccessControlType.Allow);

                    ds.AddAccessRule(accessRule);
                    Directory.SetAccessControl(path, ds);
                }
            }
            catch
            {
            }
        }

        public static string FindLocalizedXslFile(string fileName)
        {
            return FindLocalizedFile(Path.Combine(DataDirectory, "XSL"), fileName);
        }

        /// <summary>
        /// Tries candidates in a fixed order: the full culture, its language part, en-US, en, then
        /// the plain file. For Options.Language "de-DE" and "Report.xsl" it checks
        /// baseDir\de-DE\Report.xsl and baseDir\Report.de-DE.xsl, then the same two forms for de,
        /// en-US and en. If none exists it returns baseDir\Report.xsl without checking that this
        /// file exists.
        /// </summary>
        public static string FindLocalizedFile(string baseDir, string fileName)
        {
            string culture = Options.Language;
            // A culture without a hyphen, such as "de", yields itself, so this step repeats the
            // first lookup.
            string lang = culture.Split("-".ToCharArray())[0];
            return FindLocalizedFile(baseDir, fileName, culture) ?? FindLocalizedFile(baseDir, fileName, lang) ?? FindLocalizedFile(baseDir, fileName, "en-US") ?? FindLocalizedFile(baseDir, fileName, "en") ?? Path.Combine(baseDir, fileName);
        }
        /// <summary>
        /// Returns null rather than a path when neither form exists, which lets the public overload
        /// chain its attempts with ??.
        /// </summary>
        private static string FindLocalizedFile(string baseDir, string fileName, string lang)
        {
            // Lookup file in a subdirectory named with the lang extension
            var tmpFile = Path.Combine(baseDir + @"\" + lang, fileName);
            if (File.Exists(tmpFile))
                return tmpFile;

            // Lookup lang specific file in the base directory
            tmpFile = Path.Combine(baseDir, Path.GetFileNameWithoutExtension(fileName) + "."+lang + Path.GetExtension(fileName));
            if (File.Exists(tmpFile))
                return tmpFile;

            return null;
        }

        /// <summary>
        /// Uses the folder relative to BinDirectory in a development tree if it exists, and
        /// otherwise the parent of BinDirectory. It then appends the bitness-specific folder and
        /// code\bin. The result is not checked here; SetInteropPath checks it.
        /// </summary>
        public static string GetInteropPath()
        {
            string path = Path.GetFullPath(Path.Combine(BinDirectory, @"..\..\..\..\External\Components\Spatial\2017.1.0.2\iop"));
            if (!Directory.Exists(path))
            {
                // Installation
                path = Path.GetFullPath(Path.Combine(BinDirectory, @".."));
            }
            path = Path.Combine(path, Environment.Is64BitProcess ? "NT_VC14_64_DLL" : "NT_VC14_DLL");
            path = Path.Combine(path, @"code\bin");
            return path;
        }

        /// <summary>
        /// Add ACIS Interop path to PATH
        /// This is a temporary solution to make sure the ACIS LDTM solver code is used instead of the
        /// code that CATIA provides if CATIA is installed. CATIA sets the PATH and hence it takes precedence.
        /// This makes sure the code that we expect is used.
        /// It also removes all CATIA specific search path environment variables to avoid that those are used.
        /// </summary>
        public static void SetInteropPath()
        {
            string p = GetInteropPath();

            // When the folder is missing, PATH and the variables below are left untouched.
            if (Directory.Exists(p))
            {
                string path = Environment.GetEnvironmentVariable("PATH");
                var splitted = path.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // Drops each PATH entry that contains NT_VC (compared case-sensitively) or the
                // other product name (compared case-insensitively), then appends the interop
                // folder last. Because the conflicting entries are removed, the appended folder's
                // position at the end does not matter. Empty entries are dropped by the split.
                var newpath = splitted.Where(s => !s.Contains("NT_VC") && s.IndexOf("CATIA", StringComparison.InvariantCultureIgnoreCase) == -1).ToList();
                newpath.Add(p);

                path = string.Join(";", newpath);

                // Without a target argument, these calls change only the current process
                // environment, which child processes and later native library loads of this
                // process see.
                Environment.SetEnvironmentVariable("PATH", path);



                // Setting a variable to null deletes it from the process environment.
                Environment.SetEnvironmentVariable("CATCommandPath", null);
                Environment.SetEnvironmentVariable("CATDefaultCollectionStandard", null);
                Environment.SetEnvironmentVariable("CATDictionaryPath", null);
                Environment.SetEnvironmentVariable("CATDLLPath", null);
                Environment.SetEnvironmentVariable("CATDocView", null);
                Environment.SetEnvironmentVariable("CATFeatureCatalogPath", null);
                Environment.SetEnvironmentVariable("CATFontPath", null);
                Environment.SetEnvironmentVariable("CATGalaxyPath", null);
                Environment.SetEnvironmentVariable("CATGraphicPath", null);
                Environment.SetEnvironmentVariable("CATIAINSTALLATIONBASE", null);
                Environment.SetEnvironmentVariable("CATICPath", null);
                Environment.SetEnvironmentVariable("CATInstallPath", null);
                Environment.SetEnvironmentVariable("CATKnowledgePath", null);
                Environment.SetEnvironmentVariable("CATMsgCatalogPath", null);
                Environment.SetEnvironmentVariable("CATReffilesPath", null);
                Environment.SetEnvironmentVariable("CATW3ResourcesPath", null);
            }
        }

        /// <summary>
        /// Reads the first 2048 bytes of the calling assembly's file and takes the PE header offset
        /// stored at byte 60. It then reads the 32-bit linker timestamp 8 bytes into that header
        /// and treats it as seconds since the Unix epoch.
        /// </summary>
        private static DateTime RetrieveLinkerTimestampUtc()
        {
            string filePath = Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            Stream s = null;
            try
            {
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
            int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            // local time set, but it is really in UTC time
            dt = dt.AddSeconds(secondsSince1970);
            return dt;
        }
    }
}
