/*
 * Scans a distribution package's RobotStudio/Add-In folder for .rsaddin files and reports a match
 * as an add-in component named after the file without its extension.
 */
using System.Collections.Generic;
using System.IO;

namespace RobotStudio.API.Internal.ExtensionManagement
{
    class AddinPackageComponentScanner : PackageComponentScanner
    {
        public override string DisplayName
        {
            get { return "Add-In"; }
        }

        public override IEnumerable<PackageComponent> ScanPackage(DistributionPackage package)
        {
            var addinDirectory = Path.Combine(package.Directory, "RobotStudio", "Add-In");

            if (Directory.Exists(addinDirectory))
            {
                var addinFiles = Directory.GetFiles(addinDirectory, "*.rsaddin");
                // A component is produced only when exactly one .rsaddin file is present; zero or
                // several files yield nothing.
                if (addinFiles.Length == 1)
                {
                    yield return new PackageComponent(Path.GetFileNameWithoutExtension(addinFiles[0]), "", PackageComponentType.AddIn, "", addinFiles[0], package);
                }
            }
        }
    }
}
