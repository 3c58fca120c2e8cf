/*
 * Tracks open documents through weak references under one lock and resolves the files that a
 * document references. A reference is matched first against open documents and then searched on
 * disk, in an order set by LibraryLoadPolicy. After that come a remembered folder and the sibling
 * folder, and last a project event. Path mappings turn keys into folders when resolving
 * references, and ApplyPathMappings turns folders back into keys.
 */
using DRAVEVIO.Robotics.RobotStudio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.API.Persistence
{
    public static class PimDocumentManager
    {
        #region static members
        /// <summary>
        /// Weak references, so this list does not keep documents alive. Dead entries are pruned
        /// during lookups.
        /// </summary>
        private static List<WeakReference> _pimDocuments = new List<WeakReference>();
        private static string _refDocSearchPath;
        /// <summary>
        /// Maps a key to a full folder path. ExpandPathMappings replaces the key text wherever it
        /// occurs in a name.
        /// </summary>
        private static Dictionary<string, string> _pathMappings = new Dictionary<string, string>();
        private static object _lock = new object();

        public static LibraryLoadPolicy LibraryLoadPolicy;

        static PimDocumentManager()
        {
            LibraryLoadPolicy = LibraryLoadPolicy.PreferRelativePath;
        }

        public static void AddPathMapping(string mapping, string path)
        {
            // Stores the full path so ApplyPathMappings can match it inside full paths. Adding the
            // same key twice throws ArgumentException.
            _pathMappings.Add(mapping, System.IO.Path.GetFullPath(path));
        }

        internal static void AddDocument(PimDocument doc)
        {
            lock (_lock)
            {
                _pimDocuments.Add(new WeakReference(doc));
            }
        }

        internal static void RemoveDocument(PimDocument pimDocument)
        {
            lock (_lock)
            {
                // Removes by reference identity, including any duplicate entries for the same
                // document.
                _pimDocuments.RemoveAll((WeakReference wr) => wr.Target == pimDocument);
            }
        }


        internal static IEnumerable<PimDocument> EnumOpenDocuments()
        {
            lock (_lock)
            {
                // Returns a snapshot array so callers enumerate outside the lock, and skips
                // documents that have been collected.
                var docs = _pimDocuments.Where(wr => wr.Target is PimDocument).Select(wr => (PimDocument)wr.Target).ToArray(); ;
                return docs;
            }
        }


        internal static async Task<RefDocResult> FindReferencedDocumentAsync(PimDocument referencingDoc, string fileName, string relFileName, string docType)
        {
            string parentPath = System.IO.Path.GetDirectoryName(referencingDoc.FileName);
            RefDocResult result = new RefDocResult();
            result.FileSize = 0;
            result.AlreadyLoadedDoc = null;

            var loadedDoc = FindLoadedDocument(parentPath, fileName, relFileName);

            if (loadedDoc != null)
            {
                result.ActualUri = loadedDoc.FileName;
                result.AlreadyLoadedDoc = loadedDoc;
                return result;
            }
            else
            {
                result.ActualUri = await FindReferencedDocumentInternalAsync(parentPath, fileName, relFileName, docType);
            }

            // A path found on disk gets its length. The method returns null when nothing was
            // found.
            if (result.ActualUri != null)
                result.FileSize = new FileInfo(result.ActualUri).Length;

            return result.ActualUri != null ? result : null;
        }

        /// <summary>
        /// Search order: with PreferAbsolutePath, the mapped absolute name first. Then the relative
        /// name under parentPath, unless a mapping applied and that absolute file exists. Then the
        /// absolute name, the remembered search folder, the parent folder for component libraries,
        /// and finally the not-found event.
        /// </summary>
        internal static async Task<string> FindReferencedDocumentInternalAsync(string parentPath, string fileName, string relFileName, string docType)
        {
            bool pathMapped;
            fileName = ExpandPathMappings(fileName, out pathMapped);

            if (LibraryLoadPolicy == LibraryLoadPolicy.PreferAbsolutePath && File.Exists(fileName))
            {
                return fileName;
            }

            if (!string.IsNullOrEmpty(parentPath) && !string.IsNullOrEmpty(relFileName))
            {
                relFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(parentPath, relFileName));

                // When a mapping expanded the absolute name and that file exists, the mapped file
                // wins over the relative copy.
                if (File.Exists(relFileName) && (!pathMapped || !File.Exists(fileName)))
                    return relFileName;
            }
            if (LibraryLoadPolicy != LibraryLoadPolicy.PreferAbsolutePath && File.Exists(fileName))
            {
                return fileName;
            }

            if (_refDocSearchPath != null)
            {
                var mapFile = System.IO.Path.Combine(_refDocSearchPath, System.IO.Path.GetFileName(fileName));
                if (File.Exists(mapFile))
                    return mapFile;
            }

            if (docType == "ComponentLibrary" && !string.IsNullOrEmpty(parentPath))
            {
                var mapFile = System.IO.Path.Combine(parentPath, System.IO.Path.GetFileName(fileName));
                if (File.Exists(mapFile))
                    return mapFile;
            }

            // A null answer throws OperationCanceledException. A returned name that does not exist
            // yields null and leaves the search folder unchanged. A name that exists sets the
            // folder tried for later references.
            fileName = await Project.RaiseReferencedProjectFileNotFoundAsync(docType, fileName);
            if (fileName != null)
            {
                if (File.Exists(fileName))
                {
                    _refDocSearchPath = System.IO.Path.GetDirectoryName(fileName);
                    return fileName;
                }
            }
            else
            {
                throw new OperationCanceledException();
            }

            return null;
        }

        internal static PimDocument FindLoadedDocument(string parentPath, string fileName, string relFileName)
        {
            PimDocument loadedDoc;
            bool pathMapped;

            fileName = ExpandPathMappings(fileName, out pathMapped);

            if (LibraryLoadPolicy == LibraryLoadPolicy.PreferAbsolutePath)
            {
                loadedDoc = FindLoadedDocument(fileName);
                if (loadedDoc != null)
                    return loadedDoc;
            }

            if (!string.IsNullOrEmpty(parentPath) && !string.IsNullOrEmpty(relFileName))
            {
                relFileName = System.IO.Path.Combine(parentPath, relFileName);
                loadedDoc = FindLoadedDocument(relFileName);
                if (loadedDoc != null)
                    return loadedDoc;
            }

            if (LibraryLoadPolicy != LibraryLoadPolicy.PreferAbsolutePath)
            {
                loadedDoc = FindLoadedDocument(fileName);
                if (loadedDoc != null)
                    return loadedDoc;
            }

            return null;
        }

        private static PimDocument FindLoadedDocument(string fileName)
        {
            lock (_lock)
            {
                _pimDocuments.RemoveAll((WeakReference wr) => !wr.IsAlive);

                if (string.IsNullOrEmpty(fileName))
                    return null;

                try
                {
                    // Lower-cased full paths on both sides make the match case-insensitive and
                    // independent of relative segments. A path too long to expand matches nothing.
                    fileName = System.IO.Path.GetFullPath(fileName).ToLower();
                }
                catch (PathTooLongException)
                {
                    return null;
                }

                foreach (var wr in _pimDocuments.ToArray())
                {
                    var doc = wr.Target as PimDocument;
                    if (doc != null && doc.FileName != "" && doc.FileName != null)
                    {
                        var name = System.IO.Path.GetFullPath(doc.FileName).ToLower();
                        if (name == fileName)
                            return doc;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces every occurrence of each key, case-sensitively, and reports whether any
        /// replacement happened. For example, key "%LIB%" mapped to "C:\Lib" turns "%LIB%\a.rslib"
        /// into "C:\Lib\a.rslib".
        /// </summary>
        private static string ExpandPathMappings(string fileName, out bool expanded)
        {
            expanded = false;
            foreach (var mapping in _pathMappings)
            {
                var res = fileName.Replace(mapping.Key, mapping.Value);
                if (res != fileName)
                {
                    fileName = res;
                    expanded = true;
                }
            }
            return fileName;
        }

        /// <summary>
        /// Reverses ExpandPathMappings. After expanding to a full path, the first case-insensitive
        /// occurrence of each mapped folder is replaced by its key, so "c:\lib\a.rslib" becomes
        /// "%LIB%\a.rslib".
        /// </summary>
        public static string ApplyPathMappings(string fileName)
        {
            fileName = System.IO.Path.GetFullPath(fileName);
            foreach (var mapping in _pathMappings)
            {
                var idx = fileName.IndexOf(mapping.Value, StringComparison.InvariantCultureIgnoreCase);
                if (idx >= 0)
                {
                    fileName = fileName.Substring(0, idx) + mapping.Key + fileName.Substring(idx + mapping.Value.Length);
                }
            }
            return fileName;
        }

        #endregion

    }
}
