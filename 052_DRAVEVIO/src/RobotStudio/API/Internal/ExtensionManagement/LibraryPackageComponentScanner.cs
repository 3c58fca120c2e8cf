/*
 * Reports a package's RobotStudio/LibraryComponents folder, when it exists, as one component
 * library component whose path is the folder itself. The files inside are not enumerated or
 * checked here.
 */
using System.Collections.Generic;
using System.IO;

namespace RobotStudio.API.Internal.ExtensionManagement
{
    class LibraryPackageComponentScanner : PackageComponentScanner
    {
        public override string DisplayName
        {
            get { return "Component Library"; }
        }

        public override IEnumerable<PackageComponent> ScanPackage(DistributionPackage package)
        {
            var libraryDirectory = Path.Combine(package.Directory, "RobotStudio", "LibraryComponents");
            if (Directory.Exists(libraryDirectory))
            {
                yield return new PackageComponent("LibraryComponents", "", PackageComponentType.ComponentLibrary, "", libraryDirectory, package);
            }
        }
    }
}
