/*
 * Holds the data for one reported change and renders it in two forms: quoted command-line switches
 * and XML elements. Both forms emit the operation first, then the same optional fields in the same
 * order. Empty or whitespace-only strings are skipped, and so is a FilesInChangeSet that is not
 * positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    class CmdVersionLogInfo
    {
        /// <summary>
        /// Leaves every string null and FilesInChangeSet at -1.
        /// </summary>
        public CmdVersionLogInfo()
        {
        }

        public CmdVersionLogInfo(string userName, string userComment, CmdVersionLogOperation operation)
        {
            UserName = userName;
            UserComment = userComment;
            Operation = operation;
        }

        public CmdVersionLogInfo(string userName, string userComment, CmdVersionLogOperation operation, string tempPath)
            : this(userName, userComment, operation)
        {
            TempPath = tempPath;
        }


        public string UserName { get; set; }
        public string UserComment { get; set; }
        public CmdVersionLogOperation Operation { get; set; }
        public string TempPath { get; set; }
        /// <summary>
        /// Defaults to -1 so hooks that set no count emit nothing; 0 is skipped as well.
        /// </summary>
        public int FilesInChangeSet { get; set; } = -1;
        public string FileServicePath { get; internal set; }
        public string FileServiceOldPath { get; internal set; }

        /// <summary>
        /// Escapes a value that is placed inside single quotes on the command line.
        /// </summary>
        internal static string EscapeArg(string value)
        {
            // Doubles each single quote, so it's becomes it''s and the value stays inside its
            // surrounding quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        internal string GetAsCmdArgs()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("-operation ");
            // The enum is appended by name, for example -operation PUT.
            builder.Append(Operation);
            builder.Append(" ");

            // Example: a rename of /a to /b by u yields -operation RENAME -FileServicePath '/b'
            // -FileServiceOldPath '/a' -UserName 'u', followed by a trailing space.
            if (!string.IsNullOrWhiteSpace(FileServicePath))
            {
                builder.Append("-FileServicePath '");
                builder.Append(EscapeArg(FileServicePath));
                builder.Append("' ");
            }

            if (!string.IsNullOrWhiteSpace(FileServiceOldPath))
            {
                builder.Append("-FileServiceOldPath '");
                builder.Append(EscapeArg(FileServiceOldPath));
                builder.Append("' ");
            }

            if (!string.IsNullOrWhiteSpace(UserName))
            {
                builder.Append("-UserName '");
                builder.Append(EscapeArg(UserName));
                builder.Append("' ");
            }

            if (!string.IsNullOrWhiteSpace(UserComment))
            {
                builder.Append("-UserComment '");
                builder.Append(EscapeArg(UserComment));
                builder.Append("' ");
            }

            // The count is numeric and is left unquoted.
            if(FilesInChangeSet > 0)
            {
                builder.Append("-FilesInChangeSet ");
                builder.Append(FilesInChangeSet);
                builder.Append(" ");
            }

            if (!string.IsNullOrWhiteSpace(TempPath))
            {
                builder.Append("-TempPath '");
                builder.Append(EscapeArg(TempPath));
                builder.Append("' ");
            }

            return builder.ToString();
        }


        /// <summary>
        /// The XML form carries raw values without EscapeArg, since XElement escapes its own
        /// content; element names are the switch names without the dash.
        /// </summary>
        internal XElement[] GetAsXElements()
        {
            List<XElement> elements = new List<XElement>();
            elements.Add(new XElement("operation", Operation));
            if (!string.IsNullOrWhiteSpace(FileServicePath))
            {
                elements.Add(new XElement("FileServicePath", FileServicePath));
            }

            if (!string.IsNullOrWhiteSpace(FileServiceOldPath))
            {
                elements.Add(new XElement("FileServiceOldPath", FileServiceOldPath));
            }

            if (!string.IsNullOrWhiteSpace(UserName))
            {
                elements.Add(new XElement("UserName", UserName));
            }

            if (!string.IsNullOrWhiteSpace(UserComment))
            {
                elements.Add(new XElement("UserComment", UserComment));
            }

            if (FilesInChangeSet > 0)
            {
                elements.Add(new XElement("FilesInChangeSet", FilesInChangeSet));
            }

            if (!string.IsNullOrWhiteSpace(TempPath))
            {
                elements.Add(new XElement("TempPath", TempPath));
            }

            return elements.ToArray();
        }
    }
}
