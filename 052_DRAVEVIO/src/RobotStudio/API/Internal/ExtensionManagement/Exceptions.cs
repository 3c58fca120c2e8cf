/*
 * Defines the exceptions that package loading throws. The abstract base holds the offending
 * package path next to the message and the optional inner exception. One subclass is used for
 * folder names that cannot be split into id and version, and the other wraps any failure while
 * reading a package's manifest or contents.
 */
namespace RobotStudio.API.Internal.ExtensionManagement
{
    using System;

    /// <summary>
    /// Callers can catch this base type to handle both kinds of malformed package together.
    /// </summary>
    internal abstract class PackageMalformedException : Exception
    {
        protected string _packagePath;

        public string PackagePath { get { return _packagePath; } }

        protected PackageMalformedException(string message, string packagePath, Exception e)
            : base(message, e)
        {
            _packagePath = packagePath;
        }

        protected PackageMalformedException(string message, string packagePath) : base(message)
        {
            _packagePath = packagePath;
        }
    }

    /// <summary>
    /// Has a form without an inner exception for names that fail a check, and a form that wraps an
    /// unexpected error.
    /// </summary>
    internal class PackageDirectoryMalformedException : PackageMalformedException
    {
        private const string malformedMessage = "Package directory name malformed.";

        public PackageDirectoryMalformedException(string packagePath) : base(malformedMessage, packagePath)
        {
        }

        public PackageDirectoryMalformedException(string packagePath, Exception inner) : base(malformedMessage, packagePath, inner)
        {
        }
    }

    /// <summary>
    /// Always wraps the exception that made loading fail.
    /// </summary>
    internal class PackageManifestMalformedException : PackageMalformedException
    {
        private const string malformedMessage = "Packages Manifest.xml file malformed ";


        public PackageManifestMalformedException(string packagePath, Exception inner) : base(malformedMessage, packagePath, inner)
        {
        }
    }
}
