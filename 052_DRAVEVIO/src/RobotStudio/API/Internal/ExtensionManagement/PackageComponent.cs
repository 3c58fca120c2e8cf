/*
 * Describes one component found inside a distribution package, such as an add-in, a library or a
 * RobotWare item. Subclasses of the abstract scanner each inspect a package and return the
 * components of their kind, and package loading concatenates all scanners' results.
 */
using System;
using System.IO;

namespace RobotStudio.API.Internal.ExtensionManagement
{
    public class PackageComponent
    {
        public string Name { get; private set; }
        public string Version { get; private set; }
        public PackageComponentType ComponentType { get; private set; }
        public string ComponentSubType { get; private set; }
        public DistributionPackage Package { get; private set; }
        public string Path { get; private set; }
        /// <summary>
        /// Combines the package folder with the relative path when the component is built, so a
        /// package whose Directory is null cannot take components.
        /// </summary>
        public string FullPath { get; private set; }

        public PackageComponent(string name, string version, PackageComponentType type, string subType, string path, DistributionPackage package)
        {
            Name = name;
            Version = version;
            ComponentType = type;
            ComponentSubType = subType;
            Path = path;
            FullPath = System.IO.Path.Combine(package.Directory, path);
            Package = package;
        }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }

    public abstract class PackageComponentScanner
    {
        public abstract string DisplayName { get; }

        protected PackageComponentScanner() { }

        /// <summary>
        /// Called while the package is still loading, before its Components collection is set.
        /// </summary>
        public abstract System.Collections.Generic.IEnumerable<PackageComponent> ScanPackage(DistributionPackage package);
    }
}
