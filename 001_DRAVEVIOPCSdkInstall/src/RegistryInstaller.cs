using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace DRAVEVIO.PCSdk.Install
{
    /// <summary>
    /// An installer that writes values to the Windows registry.
    /// </summary>
    [RunInstaller(true)]
    public class RegistryInstaller  : Installer
    {
        // HKEY_LOCAL_MACHINE registry key path
        private string _path  = "SOFTWARE\\DRAVEVIO\\Robotics IT\\Applications\\Robot Application Builder";
        private string _value = "EnableLocalCounters";

        /// <summary>
        /// When overridden in a derived class, performs the installation.
        /// </summary>
        /// <param name="stateSaver">An <see cref="IDictionary"/> used to save any information needed to perform a commit, rollback, or uninstall operation.</param>
        public override void Install(IDictionary stateSaver)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(_path, true);
            if (key == null)
            {
                key = Registry.LocalMachine.CreateSubKey(_path);
            }

            // A value that already exists is kept, so a reinstall doesn't reset a user's setting.
            if (ContainsValue(key, _value) == false)
            {
                key.SetValue(_value, "False", RegistryValueKind.String);
            }

            bool value = false;
            // A value that is missing, not a string, or not "True"/"False" in any letter case is
            // overwritten with "False".
            if (!Boolean.TryParse(key.GetValue(_value) as string, out value))
            {
                // With no kind given, a string argument is stored as a string value.
                key.SetValue(_value, "False");
            }

            base.Install(stateSaver);
        }

        /// <summary>
        /// When overridden in a derived class, removes the installation.
        /// </summary>
        /// <param name="savedState">An <see cref="IDictionary"/> that contains the contextual information associated with the installation. This <see cref="IDictionary"/> is shared among each <see cref="Installer"/> in the <see cref="Installers"/> collection, including custom actions.</param>
        public override void Uninstall(IDictionary savedState)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(_path, true);
            if (key != null)
            {
                // This deletes the whole key, along with any values or subkeys added after
                // install, not only the value written here.
                Registry.LocalMachine.DeleteSubKeyTree(_path);
            }

            base.Uninstall(savedState);
        }

        private static bool ContainsValue(RegistryKey key, string find)
        {
            string[] names = key.GetValueNames();

            // Names are compared with a case-sensitive ==, while registry value names are
            // case-insensitive. A value stored as "enablelocalcounters" doesn't match here.
            return Array.Find(names, current => current == find) != null;
        }
    }
}
