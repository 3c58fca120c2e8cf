namespace RobotStudio.API.Internal.ExtensionManagement
{
    using DRAVEVIO.Robotics.RobotStudio;
    using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Linq;

    /// <summary>
    /// RobotStudio API compliant services for Extension Environment
    /// Each extension consist of a manifest and package files where the package is stored 
    /// in distribution folder. When opened, Robot Studio and SDK needs to search for those
    /// manifests to detect what layers are available to be loaded
    /// </summary>
    public class ExtensionManager
    {
        /// <summary>
        /// Rebuilt by UpdatePackages. Readers get copies through Packages.
        /// </summary>
        private List<DistributionPackage> _packages;

        /// <summary>
        /// Only UpdatePackagesAsync takes this, one update at a time.
        /// </summary>
        private SemaphoreSlim _updatingPackages = new SemaphoreSlim(1);

        /// <summary>
        /// Where to search for distribution packages.
        /// </summary>
        public Collection<string> SearchLocations { get; private set; }

        public Collection<PackageComponentScanner> ComponentTypes { get; private set; }

        /// <summary>
        /// Packages found in SearchLocations.
        /// </summary>
        public ReadOnlyCollection<DistributionPackage> Packages
        {
            // A snapshot copy, so callers can enumerate while the list is rebuilt.
            get { return new ReadOnlyCollection<DistributionPackage>(_packages.ToList()); }
        }

        /// <summary>
        /// The latest version of the packages found in SearchLocations.
        /// </summary>
        public ReadOnlyCollection<DistributionPackage> PackagesLatestVersion
        {
            get
            {
                // Groups by PackageId, case-sensitive, and keeps the highest Version. Tools 1.9
                // and 1.10 give 1.10, because Version compares numerically.
                var group = Packages.GroupBy(package => package.PackageId).Select(newGroup => newGroup);
                var latestVersions = group.Select(grp => grp.OrderBy(p => p.Version).Last());
                return new ReadOnlyCollection<DistributionPackage>(latestVersions.ToList());
            }
        }

        internal string PerUserDefaultLocation { get; private set; }

        /// <summary>
        /// Packages are not scanned here. The list stays empty until UpdatePackages runs.
        /// </summary>
        internal ExtensionManager()
        {
            SearchLocations = new Collection<string>();
            _packages = new List<DistributionPackage>();
            ComponentTypes = new Collection<PackageComponentScanner>();
            // Scanner order sets component order within each package.
            ComponentTypes.Add(new RobotwarePackageComponentScanner());
            ComponentTypes.Add(new AddinPackageComponentScanner());
            ComponentTypes.Add(new LibraryPackageComponentScanner());
        }

        /// <summary>
        /// Static cclass instance. This class is a singleton.
        /// </summary>
        public static ExtensionManager Instance
        {
            get
            {
                // Created on first access, and search locations are built at the same time.
                if (_instance == null)
                {
                    _instance = new ExtensionManager();
                    _instance.InitializeSearchLocations();
                }
                return _instance;
            }
        }
        private static ExtensionManager _instance = null;


        /// <summary>
        /// Gets the path to the default per-machine location.
        /// </summary>
        public string PerMachineLocation { get; private set; }

        /// <summary>
        /// Initializes package search location from Robot Studio default locations
        /// </summary>
        private void InitializeSearchLocations()
        {
            // Order is per-user, per-machine, then custom. ScanForPackages visits them in this
            // order.
            var folders = new List<string>();

            // Add per-user package install folder 
            PerUserDefaultLocation = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"DRAVEVIO Industrial IT",
                @"Robotics IT",
                @"DistributionPackages");
            folders.Add(PerUserDefaultLocation);

            // Add per-machine package install folder 
            PerMachineLocation = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"DRAVEVIO Industrial IT",
                @"Robotics IT",
                @"DistributionPackages");
            folders.Add(PerMachineLocation);

            // Add custom package source folder specified in registry
            var customPackageLocation = GetCustomPackageLocation();
            if (customPackageLocation != null)
            {
                folders.Add(customPackageLocation);
            }

            SearchLocations.Clear();

            // Only add distinct paths as when debugging
            foreach (var folder in folders.Distinct())
            {
                SearchLocations.Add(folder);
            }
        }

        /// <summary>
        /// Reads the key's default value under the current user. Returns null when the key or value
        /// is missing or empty.
        /// </summary>
        public string GetCustomPackageLocation()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"Software\DRAVEVIO\Robotics IT\DistributionPackages");
            if (key != null)
            {
                var location = key.GetValue(null) as string;

                if (!string.IsNullOrEmpty(location))
                {
                    return location;
                }
                else
                {
                    key.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Set the path to the new distribution packages.
        /// </summary>
        /// <param name="path">The path. Should point to a directory.</param>
        public async Task SetCustomPackageLocationAsync(string path)
        {
            // Written before reinitializing so InitializeSearchLocations picks up the new path. A
            // location that does not exist is skipped during scanning.
            var key = Registry.CurrentUser.CreateSubKey(@"Software\DRAVEVIO\Robotics IT\DistributionPackages");
            key.SetValue(null, path);

            InitializeSearchLocations();

            await UpdatePackagesAsync();
        }

        public async Task ClearCustomPackageLocationAsync()
        {
            try
            {
                // false: a missing key is not an error.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\DRAVEVIO\Robotics IT\DistributionPackages", false);
            }
            catch
            {
            }

            InitializeSearchLocations();

            await UpdatePackagesAsync();
        }

        /// <summary>
        /// An event issued when a new package is installed or an old package has been uninstalled.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Update local list of packages.
        /// </summary>
        public async Task UpdatePackagesAsync()
        {
            // Awaited before the try, so a wait that never succeeds never releases.
            await _updatingPackages.WaitAsync();

            try
            {
                // The scan runs on a worker thread. UpdatePackages runs after the await, so
                // Updated fires on the caller's context.
                var paks = await Task.Run(() => ScanForPackages().ToList());

                UpdatePackages(paks);
            }
            finally
            {
                _updatingPackages.Release();
            }
        }

        /// <summary>
        /// Update local list of packages.
        /// </summary>
        public void UpdatePackages()
        {
            var paks = ScanForPackages().ToList();

            UpdatePackages(paks);
        }

        private void UpdatePackages(List<DistributionPackage> paks)
        {
            // Taken before clearing, to detect the list shrinking.
            var lastCount = Packages.Count;
            _packages.Clear();

            // Marked folders are deleted now. If deletion fails the package is still dropped, and
            // because the marker stays, the next scan retries.
            var deletedPackages = paks.Where(pak => pak.IsDeleted).ToArray();
            foreach (var pak in deletedPackages)
            {
                try
                {
                    Directory.Delete(pak.Directory, true);
                }
                catch (Exception ex)
                {
                    ApplicationLogger.LogException(ex);
                }
                paks.Remove(pak);
            }

            foreach (var pak in paks)
            {
                _packages.Add(pak);
            }

            // Fires whenever any package exists, or when the list just became empty. It does not
            // fire when the list was empty before and after.
            if (Packages.Any() || lastCount != Packages.Count)
            {
                if (Updated != null)
                    Updated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Lazy. Malformed folders are logged and skipped so one bad package does not stop the
        /// scan. Any other exception ends the enumeration.
        /// </summary>
        private IEnumerable<DistributionPackage> ScanForPackages()
        {
            foreach (var searchLoc in SearchLocations)
            {
                if (Directory.Exists(searchLoc))
                {
                    var paks = Directory.GetDirectories(searchLoc);
                    foreach (var pak in paks)
                    {
                        DistributionPackage parsedPak = null;

                        try
                        {
                            parsedPak = DistributionPackage.Load(this, pak);
                        }
                        catch (PackageManifestMalformedException ex)
                        {
                            Logger.AddMessage(new ExceptionLogMessage(string.Format(RobotStudio.Resources.Strings.DistributionPackageMalformedDirectoryContent, Path.Combine(searchLoc, pak)), "DistriubtionPackage", ex));
                        }
                        catch (PackageDirectoryMalformedException)
                        {
                            Logger.AddMessage(new LogMessage(string.Format(RobotStudio.Resources.Strings.DistributionPackageMalformedDirectoryName, Path.Combine(searchLoc, pak))));
                        }

                        if (parsedPak != null)
                            yield return parsedPak;
                    }
                }
            }
        }

        public static string GetRspakFileName(DistributionPackage distributionPackage)
        {
            // "Tools-1.2" gives "Tools-1.2.rspak".
            return (new DirectoryInfo(distributionPackage.Directory).Name + ".rspak");
        }

        /// <summary>
        /// Create an RsPak for a distribution package.
        /// The output file will overwrite any existing file.
        /// </summary>
        /// <param name="distributionPackage">Package to create an RsPak from.</param>
        /// <param name="targetDirectory">Target directory in which to place the RsPak.</param>
        public static async Task CreateRspakAsync(DistributionPackage distributionPackage, string targetDirectory)
        {
            var targetFileName = GetRspakFileName(distributionPackage);
            var targetFile = Path.Combine(targetDirectory, targetFileName);
            await Task.Factory.StartNew(() => CreateRspak(distributionPackage, targetFile));
        }

        /// <summary>
        /// Create an RsPak for a distribution package.
        /// </summary>
        /// <param name="distributionPackage">Package to create an RsPak from.</param>
        /// <param name="targetFile">File to output to.</param>
        private static void CreateRspak(DistributionPackage distributionPackage, string targetFile)
        {
            // true puts the folder name at the start of every entry, the single-root layout
            // InstallPackage expects.
            ZipFile.CreateFromDirectory(distributionPackage.Directory, targetFile, CompressionLevel.Fastest, true);
        }

        /// <summary>
        /// Install a package from a valid Url.
        /// </summary>
        /// <param name="url">Url pointint to a Robot Studio Distribution Package File.</param>
        /// <returns>What happened during install.</returns>
        public async Task<PackageInstallationResult> InstallPackage(string url, CancellationToken ct, Action<long> progress)
        {
            var tmpFile = Path.GetTempFileName();
            
            // Overridden only when the custom-location option is on and that folder exists.
            var targetDir = PerMachineLocation; // Default target dir for package install, per machine
            var useCustomLocation = (bool)Options.GetValue("RobotStudio", "Directories.DownloadPacksToCustomLocation");
            if (useCustomLocation)
            {
                // Custom location selected, if it exists lets use it
                var location = GetCustomPackageLocation();
                if (Directory.Exists(location))
                {
                    targetDir = location;
                }
            }

            // Captured on the calling thread so progress is posted back there. When it is null,
            // progress runs on the worker thread.
            var ctx = SynchronizationContext.Current; // Store UI thread sync-context as we cant access it from another thread later

            string packageName = null;
            var result = await Task.Factory.StartNew(() =>
            {
                try
                {
                    // If we are installing from a file path there is no need to copy it
                    if (url.StartsWith("file://"))
                    {
                        tmpFile = null;
                    }
                    else
                    {
                        var webRequest = WebHelper.CreateWebRequest(url);
                        var src = webRequest.GetResponse().GetResponseStream();

                        using (var dst = File.Create(tmpFile))
                        {
                            CopyStream(src, dst, ct, progress, ctx);
                        }

                        // As we have downloaded stuff from DRAVEVIO lets report this;
                        Task.Run(() =>
                        {
                            try
                            {
                                // URL bytes as hex without dashes: "ab" gives "6162".
                                var asBase64 = BitConverter.ToString(Encoding.UTF8.GetBytes(url)).Replace("-","");
                                var notifyRequest = WebHelper.CreateWebRequest(WebHelper.Url.Services + "/Document/NotifyDownload?url=" + asBase64);
                                notifyRequest.Method = "POST";
                                notifyRequest.ContentLength = 0;
                                using (notifyRequest.GetResponse().GetResponseStream()) { }
                            }
                            catch { }
                        });
                    }
                    
                    // CopyStream stops silently on cancel, so a partial file must not be opened.
                    if (ct.IsCancellationRequested)
                    {
                        return PackageInstallationResult.Cancelled;
                    }

                    using (var zip = ZipFile.OpenRead(tmpFile ?? url.Substring("file://".Length)))
                    {
                        // The archive needs one top-level folder, and that folder's name becomes
                        // the installed folder name.
                        packageName = GetRootDirectoryFromPackageZip(zip);
                        if (string.IsNullOrEmpty(packageName))
                            return PackageInstallationResult.NotValidPackage;

                        var resultDir = Path.Combine(targetDir, packageName);
                        // Checked against the last scanned list, comparing full directory paths
                        // while ignoring case.
                        if (Packages.Any(p => string.Equals(p.Directory, resultDir, StringComparison.OrdinalIgnoreCase)))
                            return PackageInstallationResult.AlreadyInstalled;

                        // Existing files are overwritten.
                        ExtractZip(zip, targetDir);
                    }

                    return PackageInstallationResult.Success;
                }
                catch (WebException ex)
                {
                    ApplicationLogger.LogException(ex, false);
                    return PackageInstallationResult.FailedContactServer;
                }
                catch (Exception ex)
                {
                    ApplicationLogger.LogException(ex, false);
                    return PackageInstallationResult.UnspecifiedError;
                }
                finally
                {
                    // Remove temp file
                    // use if since it may be null
                    try
                    {
                        if (tmpFile != null)
                            if (File.Exists(tmpFile))
                                File.Delete(tmpFile);
                    }
                    catch { }
                }
            });

            // Only a successful install triggers a rescan.
            if (result != PackageInstallationResult.Success)
                return result;

            // Update list of packages to reflect changes
            await UpdatePackagesAsync();

            return result;
        }

        /// <summary>
        /// Gets the string that all paths starts with.
        /// </summary>
        /// <param name="zip">The zip to expect the file paths to be in.</param>
        /// <returns>Null, if the files in the zip does not all start with the returned string.</returns>
        private string GetRootDirectoryFromPackageZip(ZipArchive zip)
        {
            // An empty archive has no root and counts as not a valid package.
            if (zip.Entries.Count == 0)
                return null;

            // The first path segment of the first entry: "Tools-1.2/manifest.xml" gives
            // "Tools-1.2".
            string root = zip.Entries[0].FullName.Split(new[] { '/', '\\' })[0];
            if (zip.Entries.Any(e => !e.FullName.StartsWith(root)))
                return null;

            return root;
        }

        private void ExtractZip(ZipArchive zip, string targetDir)
        {
            var baseDir = Path.GetFullPath(targetDir);
            // The trailing separator stops a sibling such as "...PackagesX" from passing the
            // prefix check.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            foreach (var entry in zip.Entries)
            {
                var target = Path.GetFullPath(Path.Combine(targetDir, entry.FullName));
                // Directory entries have an empty Name. Folders are created from file paths
                // instead.
                if (entry.Name != "")
                {
                    // An entry resolving outside the target throws, and the install reports
                    // UnspecifiedError. Files extracted before it stay on disk.
                    if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Package entry is outside the target directory: " + entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>
        /// Simple utility function to copy a stream from a to b.
        /// </summary>
        /// <param name="src">Source stream</param>
        /// <param name="dst">Destination stream</param>
        ///<param name="ct">CancellationToken</param>
        ///<param name="progress">Progress report from byte transfer</param>
        ///<param name="ctx">SyncronizationContext for the progress report</param>
        private static void CopyStream(Stream src, Stream dst, CancellationToken ct, Action<long> progress, SynchronizationContext ctx)
        {
            // 4 KB per read.
            byte[] buf = new byte[1024 * 4];
            long total = 0;

            int cnt;
            // Cancellation is checked before each read. The loop ends without throwing.
            while (!ct.IsCancellationRequested && (cnt = src.Read(buf, 0, buf.Length)) != 0)
            {
                dst.Write(buf, 0, cnt);

                if (progress != null)
                {
                    // A running total, accumulated only when there is a progress callback.
                    total += (long)cnt;
                    if (ctx != null)
                    {
                        // The posted closure reads total when it runs, so it may report a later
                        // count than at posting time.
                        ctx.Post(_ => progress(total), null);
                    }
                    else
                    {
                        progress(total);
                    }
                }
            }
        }

        public PackageUninstallationResult UninstallPackage(DistributionPackage dp)
        {
            try
            {
                // A package with an add-in gets a "deleted" marker, and its folder is removed on
                // the next UpdatePackages. Other packages are deleted at once.
                if (dp.Components.Any(c => c.ComponentType == PackageComponentType.AddIn))
                {
                    File.WriteAllText(Path.Combine(dp.Directory, "deleted"), "");
                    if (Updated != null)
                        Updated(this, new EventArgs());
                    return PackageUninstallationResult.Delayed;
                }
                else
                {
                    Cursor.Current = Cursors.WaitCursor;
                    Directory.Delete(dp.Directory, true);
                    // Removes by Equals, i.e. by Directory.
                    _packages.Remove(dp);
                    Cursor.Current = Cursors.Default;
                    if (Updated != null)
                        Updated(this, new EventArgs());
                    return PackageUninstallationResult.Success;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
                return PackageUninstallationResult.Failure;
            }
        }

        public IEnumerable<PackageComponent> GetComponentsByType(PackageComponentType type)
        {
            return Packages.SelectMany(p => p.Components).Where(c => c.ComponentType == type);
        }

        public IEnumerable<PackageComponent> GetComponentsByType(PackageComponentType type, string subType)
        {
            // Subtype compared ignoring case.
            return Packages.SelectMany(p => p.Components).Where(c => c.ComponentType == type && c.ComponentSubType.Equals(subType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
