/*
 * Builds a package record from a folder whose name ends in "-" plus a version, reading optional
 * metadata from a manifest.xml inside it. Load splits the folder name into id and version, fills
 * in title, description, information and documents from the manifest, and then asks each of the
 * manager's component scanners for the package's components. Malformed folder names come out as
 * PackageDirectoryMalformedException, and any failure while reading the manifest comes out as
 * PackageManifestMalformedException. Two packages are equal when their Directory strings match
 * exactly, and a "deleted" marker file in the folder flags a package for removal.
 */
namespace RobotStudio.API.Internal.ExtensionManagement
{
    using System.Xml.Linq;
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Collections.Generic;
    using System.IO.Compression;
    using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
    public class DistributionPackage : IEquatable<RobotStudio.API.Internal.ExtensionManagement.DistributionPackage>
    {
        /// <summary>
        /// Filled in last by Load, from every scanner in order; stays null on an instance built by
        /// the internal constructor until Load assigns it.
        /// </summary>
        public ReadOnlyCollection<PackageComponent> Components { get; private set; }

        public string Directory { get; private set; }

        public string PackageId { get; private set; }

        public Version Version { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string Information { get; private set; }

        public DistributionPackageDocument Manual
        {
            get
            {
                // Takes the first entry of that type. Resources read their type from the "type"
                // attribute and are stored in the same list, so they can also match here.
                return Documents.Where(d => d.DocumentType == "Manual").FirstOrDefault();
            }
        }

        public DistributionPackageDocument ReleaseNotes
        {
            get
            {
                return Documents.Where(d => d.DocumentType == "ReleaseNotes").FirstOrDefault();
            }
        }

        public IReadOnlyCollection<DistributionPackageDocument> Documents
        {
            get { return _docs; }
            set { _docs = value; }
        }
        /// <summary>
        /// Starts as an empty collection so that Manual and ReleaseNotes can search it before any
        /// documents are set.
        /// </summary>
        private IReadOnlyCollection<DistributionPackageDocument> _docs = new ReadOnlyCollection<DistributionPackageDocument>(new List<DistributionPackageDocument>());

        internal DistributionPackage()
        {
        }

        /// <summary>
        /// Documents stays empty and Information stays null here; only Load fills them from a
        /// manifest.
        /// </summary>
        public DistributionPackage(ReadOnlyCollection<PackageComponent> components,
            string directory,
            XDocument manifestXml,
            string packageId,
            Version version,
            string title,
            string description,
            bool sideBySide)
        {
            Components = components;
            Directory = directory;
            PackageId = packageId;
            Version = version;
            Title = title;
            Description = description;
        }

        internal static DistributionPackage Load(ExtensionManager mgr, string packageDirectory)
        {
            string packageDirName;

            // Parse directory name
            string packageId;
            Version version;
            try
            {
                packageDirName = Path.GetFileName(packageDirectory);

                // The last dash splits the name, so ids may contain dashes: "My-Pack-1.2.3" gives
                // id "My-Pack" and version "1.2.3". A result of -1 (no dash) or 0 (leading dash)
                // is rejected.
                int lastDash = packageDirName.LastIndexOf('-');
                // Dont allow ids and locations to start with a dash, also dont allow dashes to not exist
                if (lastDash <= 0)
                    throw new PackageDirectoryMalformedException(packageDirName);

                packageId = packageDirName.Substring(0, lastDash);
                var versionStr = packageDirName.Substring(lastDash + 1, packageDirName.Length - lastDash - 1);
                // A name ending in a dash leaves an empty version string, which fails to parse
                // here.
                if (!Version.TryParse(versionStr, out version))
                    throw new PackageDirectoryMalformedException(packageDirName);
            }
            catch (PackageDirectoryMalformedException)
            {
                // Rethrown as is, so the catch below wraps only unexpected errors, such as a path
                // that cannot be read.
                throw; // Rethrow
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex, false);
                throw new PackageDirectoryMalformedException(packageDirectory, ex);
            }

            // Parse package manifest
            try
            {
                var manifestFilename = Path.Combine(packageDirectory, "manifest.xml");
                XDocument doc;
                // Without a manifest, an empty root element is used, so every lookup below finds
                // nothing and the defaults apply: the folder name as title and "" as description.
                if (!File.Exists(manifestFilename))
                {
                    // If no manifest file found, create an empty document
                     doc = new XDocument(
                        new XElement("DistributionPackage"));
                }
                else
                {
                    doc = XDocument.Load(manifestFilename);
                }

                // Directory is set before any document is created, because document paths are
                // resolved against it.
                var pak = new DistributionPackage();
                pak.Directory = packageDirectory;
                pak.PackageId = packageId;
                pak.Version = version;

                var titleElement = doc.Root.Element("Title");
                if (titleElement != null)
                    pak.Title = titleElement.Value;
                else
                    pak.Title = packageDirName;

                XElement displayVersion = doc.Root.Element("DisplayVersion");
                // The display version is appended after a space, so a title of "Foo" with a
                // DisplayVersion of "2.0" becomes "Foo 2.0".
                if (displayVersion != null)
                    pak.Title += " " + displayVersion.Value;


                var descriptionElement = doc.Root.Element("Description");
                if (descriptionElement != null)
                    pak.Description = descriptionElement.Value;
                else
                    pak.Description = "";

                XElement informationElement = doc.Root.Element("Information");
                if (informationElement != null)
                {
                    // Throws FileNotFoundException when the path is neither a web URL nor an
                    // existing local file, and the outer catch turns that into a manifest error.
                    pak.Information = pak.ExtractandVerifyDocumentPath(informationElement.Value);
                }

                // Optional Documents element containing Documents
                // Documents - are "simple" and are all single files that are associated with the associated RsPak.
                // Resources - are grouped pak files for sample examples, sampleprograms etc and are linked as a resource available for offline.
                List<DistributionPackageDocument> docs = new List<DistributionPackageDocument>();
                XElement documentsElement = doc.Root.Element("Documents");
                if (documentsElement != null)
                {
                    var documentElements = documentsElement.Elements("Document");
                    foreach (var documentElement in documentElements)
                    {
                        // Each document's path is checked as it is built, so one missing file or a
                        // missing path attribute fails the whole package.
                        docs.Add(new DistributionPackageDocument(pak, documentElement.Attribute("path")?.Value, documentElement.Attribute("documentType")?.Value,
                        documentElement.Attribute("title")?.Value, documentElement.Attribute("description")?.Value));
                    }
                }
                XElement resourcesElement = doc.Root.Element("Resources");
                if (resourcesElement != null) {
                    var resourceElements = resourcesElement.Elements("Resource");
                    foreach (var resElement in resourceElements)
                    {
                        docs.Add(new DistributionPackageDocument(pak, resElement.Attribute("path")?.Value, resElement.Attribute("type")?.Value,
                        resElement.Attribute("title")?.Value, resElement.Attribute("description")?.Value));
                    }
                }

                if (docs.Any())
                {
                    // When the manifest lists nothing, the empty default collection is kept.
                    pak.Documents = new ReadOnlyCollection<DistributionPackageDocument>(docs);
                }
                // Parse package components
                List<PackageComponent> comps = mgr.ComponentTypes.
                    SelectMany(t => t.ScanPackage(pak)).ToList();

                // The scanners get the package before Components is assigned, so they must rely
                // only on Directory, PackageId, Version and the metadata.
                pak.Components = new ReadOnlyCollection<PackageComponent>(comps);

                return pak;
            }
            catch (Exception ex)
            {
                UsageLogger.LogError(new string[] {"ExtensionManagement", "Failed loading distribution package"});
                ApplicationLogger.LogException(ex, false);
                throw new PackageManifestMalformedException(packageDirectory, ex);
            }
        }

        public override string ToString()
        {
            return Title;
        }

        public bool IsDeleted
        {
            get
            {
                try
                {
                    // The marker file has no content; only its presence counts. Any exception, for
                    // example from permissions, is reported as not deleted.
                    return File.Exists(Path.Combine(Directory, "deleted"));
                }
                catch
                {
                    // In case of permissions issuses
                    return false;
                }
            }
        }

        /// <summary>
        /// Equality.
        /// </summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        public static bool operator ==(DistributionPackage lhs, DistributionPackage rhs)
        {
            // If both are null return true
            // Cast is needed to prevent recursion in overload func
            if ((object)lhs == null && (object)rhs == null)
                return true;
            // If either is null, return false (cast to prevent recursion)
            if ((object)lhs == null || (object)rhs == null)
                return false;
            // Reached only when neither side is null.
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Equality.
        /// </summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        public static bool operator !=(DistributionPackage lhs, DistributionPackage rhs)
        {
            return !(lhs == rhs) ;
        }

        /// <summary>
        /// Equality, only consider the directories as the unique part of a file.
        /// </summary>
        /// <param name="other">Distribution package to compare to.</param>
        public bool Equals(DistributionPackage other)
        {
            // Uses the != operator, which checks for null by reference and so does not call back
            // into this method. Directory strings are compared ordinally and case-sensitively.
            if (other != null)
                if (other.Directory == Directory)
                    return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Matches Equals, which looks only at Directory.
            return Directory.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var asPak = obj as DistributionPackage;
            if (asPak == null)
                return false;
            return Equals(asPak);
        }

        internal string ExtractandVerifyDocumentPath(string path)
        {
            // Check if path is an absolute web URL 
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri webpath)
                && (webpath.Scheme == Uri.UriSchemeHttp || webpath.Scheme == Uri.UriSchemeHttps)
                && numberOfBits(path.ToLower(), webpath.Scheme + "://") == 1)
            {
                return path;
            }

            // Check if local document.
            string fullpath = Path.Combine(Directory, path);
            if (File.Exists(fullpath))
            {
                return fullpath;
            }
            throw new FileNotFoundException(path, fullpath);
        }
        internal static int numberOfBits(string inputString, string bitToCheck)
        {
            return inputString.ToLower().Split(new string[] { bitToCheck.ToLower() },
                       StringSplitOptions.None).Length - 1;
        }
    }
}
