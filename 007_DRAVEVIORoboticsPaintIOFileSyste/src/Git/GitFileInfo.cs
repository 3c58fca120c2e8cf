/*
 * Holds one file's author name, comment, path, SHA, last-modified time and optional content. Every
 * value is set once in a constructor and is only exposed through getters.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    public class GitFileInfo
    {
        private string _authorName;
        private string _comment;
        private string _filePath;
        private string _SHA;
        private string _content;
        /// <summary>
        /// Kept as a DateTimeOffset, so the time carries its UTC offset with it.
        /// </summary>
        private DateTimeOffset _lastModified;

        /// <summary>
        /// Chains to the full constructor with Content left null, for callers that need only the
        /// metadata.
        /// </summary>
        public GitFileInfo(string filePath, string authorname, string comment, string sha, DateTimeOffset lastmodified)
            :this(filePath,authorname,comment,sha,lastmodified,null)
        { }

        public GitFileInfo(string filePath, string authorname, string comment, string sha, DateTimeOffset lastmodified, string content)
        {
            _authorName = authorname;
            _comment = comment;
            _filePath = filePath;
            _SHA = sha;
            _content = content;
            _lastModified = lastmodified;
        }

        public string AuthorName
        {
            get { return _authorName; }
        }

        public string Comment
        {
            get { return _comment; }
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public string SHA
        {
            get { return _SHA; }
        }

        public string Content
        {
            get { return _content; }
        }

        public DateTimeOffset LastModified
        {
            get { return _lastModified; }
        }
    }
}
