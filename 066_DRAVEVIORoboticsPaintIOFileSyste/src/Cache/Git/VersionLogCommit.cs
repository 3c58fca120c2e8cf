/*
 * One commit's author, message, SHA and per-file actions, keyed by repository path.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class VersionLogCommit
    {
        public string AuthorName { get; set; }
        public string Comment { get; set; }
        public string SHA { get; set; }
        public DateTimeOffset LastModified { get; set; }

        /// <summary>
        /// A plain prefix test, so "Rob" matches "Robots/a.txt"; pass a trailing "/" to match only
        /// that folder.
        /// </summary>
        public bool CommitHaveFilesInFolder(string folder)
        {
            return Files.Any(x => x.Key.StartsWith(folder));
        }

        public Dictionary<string, VersionLogCommitAction> Files { get; set; } = new Dictionary<string, VersionLogCommitAction>();
    }
}
