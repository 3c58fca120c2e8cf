/*
 * Static string helpers for controller paths, which use a "ctrl:" prefix and forward slashes.
 * Split results keep the character they split on, so GetDirectoryPath ends with "/",
 * GetNameFromPath starts with "/", and GetExtensionFromPath starts with ".".
 */
namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    using System;

    public abstract class FileSystemPath
    {
        protected FileSystemPath()
        {
        }

        /// <summary>
        /// Adds a slash only when neither side has one at the joint, so "ctrl:/a" and "b" give
        /// "ctrl:/a/b", while "a/" and "/b" give "a//b". A path2 that starts with the prefix is
        /// rejected.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            if (path1 == null)
            {
                throw new ArgumentNullException("path1");
            }
            if (path2 == null)
            {
                throw new ArgumentNullException("path2");
            }
            if (path1.Length == 0)
            {
                return path2;
            }
            if (path2.Length == 0)
            {
                return path1;
            }
            if (path2.StartsWith(Prefix))
            {
                throw new ArgumentException(string.Empty, "path2");
            }
            if (path2.StartsWith(SeparatorString) || path1.EndsWith(SeparatorString))
            {
                return (path1 + path2);
            }
            return (path1 + @"/" + path2);
        }

        /// <summary>
        /// Joins path2 and path3 first, then combines path1 with that result.
        /// </summary>
        public static string Combine(string path1, string path2, string path3)
        {
            return Combine(path1, Combine(path2, path3));
        }

        public static string GetDirectoryPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return SubstringToLast(path, Separator);
        }

        /// <summary>
        /// The prefix check is case-sensitive and runs before backslashes are replaced; for
        /// example, "\home\x" becomes "ctrl:/home/x".
        /// </summary>
        public static string EnsureCtrlPathFormat(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (!path.StartsWith(Prefix))
            {
                path = Prefix + path;
            }
            return path.Replace(Backslash, Separator);
        }

        /// <summary>
        /// When there is no dot, or the last dot comes before the last slash, the whole path comes
        /// back: "a.d/b" stays "a.d/b", while "dir/b.txt" gives ".txt".
        /// </summary>
        public static string GetExtensionFromPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (path.LastIndexOf(ExtensionSeparator) < path.LastIndexOf(Separator))
            {
                return path;
            }
            return SubstringFromLast(path, ExtensionSeparator);
        }

        /// <summary>
        /// For example, "ctrl:/a/b" gives "/b", and a path with no slash comes back whole.
        /// </summary>
        public static string GetNameFromPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return SubstringFromLast(path, Separator);
        }

        private static string SubstringToLast(string path, char c)
        {
            int index = path.LastIndexOf(c);
            if (index < 0)
            {
                return path;
            }
            return path.Substring(0, index + 1);
        }

        private static string SubstringFromLast(string path, char c)
        {
            int index = path.LastIndexOf(c);
            if (index < 0)
            {
                return path;
            }
            return path.Substring(index);
        }

        public const string Prefix = "ctrl:";
        public const char Separator = '/';
        public const char Backslash = '\\';
        public const char ExtensionSeparator = '.';
        public static readonly string SeparatorString = Separator.ToString();
        public static readonly string PrefixedSeparator = Prefix + SeparatorString;
    }
}
