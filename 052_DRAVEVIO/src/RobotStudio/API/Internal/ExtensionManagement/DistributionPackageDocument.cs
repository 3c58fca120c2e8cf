namespace RobotStudio.API.Internal.ExtensionManagement
{
    using System.IO;
    using System;

    /// <summary>
    /// A single file or web link listed under Documents or Resources in a manifest.
    /// </summary>
    public class DistributionPackageDocument
    {
        public DistributionPackageDocument(DistributionPackage package, string path, string type, string title, string description)
        {
            Package = package;
            // The constructor throws for a local file that does not exist, so Path is always
            // either a URL or an existing full path.
            Path = Package.ExtractandVerifyDocumentPath(path);
            DocumentType = type;
            _title = title;
            Description = description;
        }

        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(_title))
                {
                    // If there is no sensible title, we should return a title even so
                    // Decompose the path to filename only
                    // Handle if this is a Web URL and return the URL instead
                    if (!Path.StartsWith("http://"))
                    {
                        return System.IO.Path.GetFileName(Path);
                    }
                    else
                    {
                        return Path;
                    }
                }
                else
                {
                    return _title;
                }

            }
            private set
            {
                _title = value;
            }
        }

        public DistributionPackage Package { get; private set; }

        public string Description { get; private set; }

        public string Path { get; private set; }

        public string DocumentType { get; private set; }

        private string _title = "";
    }
}
