/*
 * Lists installable packages from zip files in a local folder, for use through
 * IPackageInstallSource. Each file whose name without extension splits on '-' into exactly a title
 * and a parseable version becomes an entry. The package id and the title are both the part before
 * the dash, and the Url points at the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RobotStudio.API.Internal.ExtensionManagement
{
    public class PackageInstallInfo
    {
        public string PackageId;
        public Version Version;
        public string Url;
        public string Title;
    }


    /// <summary>
    /// The scan runs on the thread pool, and any error from listing the folder ends up in the
    /// returned task.
    /// </summary>
    public class FilePackageInstallSource : IPackageInstallSource
    {
        private string _rootPath;

        public FilePackageInstallSource(string rootPath)
        {
            _rootPath = rootPath;
        }

        public Task<IList<PackageInstallInfo>> GetAllPackages()
        {
            return Task.Run<IList<PackageInstallInfo>>(() =>
                    {
                        IList<PackageInstallInfo> res = new List<PackageInstallInfo>();
                        foreach (var file in Directory.GetFiles(_rootPath, "*.zip"))
                        {
                            // "Foo-1.2.zip" gives id "Foo" and version 1.2, while
                            // "My-Pack-1.0.zip" splits into three pieces and is skipped.
                            var split = Path.GetFileNameWithoutExtension(file).Split('-');
                            Version version;
                            if (split.Length == 2 && Version.TryParse(split[1], out version))
                            {
                                var info = new PackageInstallInfo() { Title = split[0], PackageId = split[0], Version = version, Url = "file:\\" + file };
                                res.Add(info);
                            }
                        }

                        return res;
                    });

        }
    }
}
