/*
 * Lists robot package media in a distribution package. Each .rmf file inside an immediate
 * subfolder of RobotPackages becomes one robot package component, named after the file without its
 * extension.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RobotStudio.API.Internal.ExtensionManagement
{
    public class RobotwarePackageComponentScanner : PackageComponentScanner
    {
        public static string GetRobotPackageDirectory(string distributionPackageDirectory)
        {
            return Path.Combine(distributionPackageDirectory, "RobotPackages");
        }

        public override string DisplayName
        {
            get { return "Robotware Media"; }
        }

        public override IEnumerable<PackageComponent> ScanPackage(DistributionPackage package)
        {
            var robotPackageDirectory = GetRobotPackageDirectory(package.Directory);

            if (Directory.Exists(robotPackageDirectory))
            {
                foreach (var robotDirectory in Directory.GetDirectories(robotPackageDirectory))
                {
                    // Only files one level below RobotPackages are read, so .rmf files lying
                    // directly in RobotPackages, or nested deeper, are ignored.
                    foreach (var robotPackageFile in Directory.GetFiles(robotDirectory, "*.rmf"))
                    {
                        var name = Path.GetFileNameWithoutExtension(robotPackageFile);
                        var splitName = name.Split(new char[] { '_' });

                        // The fourth argument is the name text before the first underscore. For
                        // example, "Foo_6.10.rmf" gives "Foo", and a name with no underscore
                        // passes through whole.
                        yield return new PackageComponent(Path.GetFileNameWithoutExtension(robotPackageFile), "", PackageComponentType.RobotPackage, splitName[0], robotPackageFile, package);
                    }
                }
            }
        }
    }
}
