/*
 * Verifies that the license storage is installed and reports the result as a bool. A
 * LicenseInstaller is created, asked to verify, then disposed. A StorageInaccessibleException is
 * shown to the user in a message box and yields false.
 */
using System.Windows.Forms;
using Microsoft.Licensing;
using Slps.Licensing.Installation;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView.License
{
    public class LicenseCheck
    {
        static public bool VerifyInstalledStatic()
        {
            try
            {
                using (LicenseInstaller LicInstaller = new LicenseInstaller())
                {
                    LicInstaller.VerifyInstalled();
                }
                return true;
            }
            catch (Microsoft.Licensing.StorageInaccessibleException Ex)
            {
                // Only StorageInaccessibleException is caught; any other exception from
                // construction or verification reaches the caller.
                MessageBox.Show(Ex.Message, "Licensing installation issue", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }
    }

    /// <summary>
    /// RunInstaller(true) lets installer tooling discover and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class LicenseInstaller : PermutationInstallerBase
    {
        public LicenseInstaller()
            : base("6e3db", RuntimeInstaller.OptionsEnum.AddinPermit)
        {
        }
    }
}
