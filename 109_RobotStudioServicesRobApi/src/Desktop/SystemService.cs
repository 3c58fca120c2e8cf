using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace RobotStudio.Services.RobApi.Desktop
{
    /// <summary>
    /// System service used when making backups or online changes. 
    /// This makes it possible to do things that cannot be done with basic APIs
    /// when the system is located in Controller/TempUpdate.
    /// </summary>
    public abstract class SystemService
    {
        private static string _unpackLocation;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static SystemService Instance { get; set; }

        /// <summary>
        /// This path is the fallback when the registry holds no value or an empty one.
        /// </summary>
        public static string DefaultUnpackLocation => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DRAVEVIO\\RobotWare");

        public static string UnpackLocation
        {
            get
            {
                // The registry is read once and the result cached, so changes made to the registry
                // afterwards are not seen.
                if (_unpackLocation == null)
                {
                    // Read from the registry
                    using (var regKey = Registry.CurrentUser.OpenSubKey(UnpackLocationRegKey))
                    {
                        _unpackLocation = regKey?.GetValue(null) as string;
                    }
                    if (String.IsNullOrEmpty(_unpackLocation))
                        _unpackLocation = DefaultUnpackLocation;
                }
                return _unpackLocation;
            }
            set
            {
                // Write to the registry
                _unpackLocation = value;
                // Choosing the default removes the key instead of storing it, so the getter falls
                // back to the default. The comparison ignores case.
                if (String.Equals(value, DefaultUnpackLocation, StringComparison.OrdinalIgnoreCase))
                {
                    // Just delete the key for the default location
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(UnpackLocationRegKey, false);
                    }
                    catch
                    {
                        // Ignore errors deleting registry, the value will default to local appdata anyway.
                    }
                }
                else
                {
                    using (var regKey = Registry.CurrentUser.CreateSubKey(UnpackLocationRegKey))
                    {
                        // The location is stored as the key's default (unnamed) value, the same
                        // value the getter reads.
                        regKey.SetValue(null, value);
                    }
                }
            }
        }

        private static string UnpackLocationRegKey
        {
            get
            {
                // A 32-bit process uses the plain path, and a 64-bit process names Wow6432Node
                // directly, so both read the same registry location.
                if (!Environment.Is64BitProcess)
                    return @"Software\DRAVEVIO\Robotics IT\UnpackedDistributionPackages";
                else
                    return @"Software\Wow6432Node\DRAVEVIO\Robotics IT\UnpackedDistributionPackages";
            }
        }

        /// <summary>
        /// Ensure the system is not locked (in use) and move the system if located in Temp.
        /// </summary>
        public abstract Task EnsureUsedMedia(string systemPath);

        /// <summary>
        /// Hook for additional backup actions in a Pack&Go VC backup.
        /// </summary>
        public abstract void AfterProjectVcBackup(string systemPath, string backupPath);

        /// <summary>
        /// Recreate a system from a (VC)backup, as new system name and location.
        /// </summary>
        public abstract Task CreateSystemFromBackup(string backupPath, string systemPath, bool restoreBackup, bool includeSafetySettings);

        /// <summary>
        /// Update the system id of a warm restart system. 
        /// </summary>
        public abstract void SetSystemId(string systemPath, string systemId);

        /// <summary>
        /// Get VC log options. Required for tools to ensure correct log file is passed to attach VC debugger.
        /// </summary>
        public abstract VcLogOptions GetLogOptions();

        /// <summary>
        /// Get the RobotWare version based on the system path.
        /// </summary>
        public abstract RobMediaVersion GetRobotWareVersion(string systemPath);

        /// <summary>
        /// Log exceptions from RobAPI internal functionality
        /// </summary>
        public abstract void LogRobApiException(string command, bool vc, RobApiException ex);
    }
}
