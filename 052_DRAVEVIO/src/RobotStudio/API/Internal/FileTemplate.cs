/*
 * Keeps a registry of template folders and file types, and loads, filters and fills in text file
 * templates. GetFileType scans the template folders for files with an extension, keeps the first
 * file per name, drops those whose header version range excludes the requested version, and
 * returns a sorted read-only list inside a fresh FileTemplateType. Each FileTemplate reads its
 * file once, parses leading $$$ header lines, and later writes or returns the body with $$
 * variables replaced through ReplaceText.
 */
using DRAVEVIO.Robotics.RobotStudio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// File templates PUBLIC API
    /// </summary>
    public static class FileTemplateManager
    {
        /// <summary>
        /// Folders searched for templates, in precedence order: a template in an earlier folder
        /// hides one with the same name in a later folder. Duplicates are rejected, ignoring case.
        /// </summary>
        private static List<string> _templateDirectories = new List<string>();
        private static List<FileTemplateType> _fileTypes = new List<FileTemplateType>();

        /// <summary>
        /// Runs once, before the class is first used. The .mod, .sys and .cfg types use ISO-8859-1
        /// and .txt and .xml use UTF-8; each type's encoding both reads its templates and writes
        /// the files made from them.
        /// </summary>
        static FileTemplateManager()
        {
            AddTemplateDirectory(Path.Combine(RobotStudioAPI.DataDirectory, "FileTemplates"));

            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            Encoding utf8 = Encoding.UTF8;

            AddFileType(".mod", Resources.Strings.FileTemplateMod, latin1);
            AddFileType(".sys", Resources.Strings.FileTemplateSys, latin1);
            AddFileType(".cfg", Resources.Strings.FileTemplateCfg, latin1);

            AddFileType(".txt", Resources.Strings.FileTemplateTxt, utf8);
            AddFileType(".xml", Resources.Strings.FileTemplateXml, utf8);
        }

        public static void AddTemplateDirectory(string directory)
        {
            if (!_templateDirectories.Contains(directory, StringComparer.OrdinalIgnoreCase))
                _templateDirectories.Add(directory);
        }

        public static void AddFileType(string extension, string name, Encoding encoding)
        {
            // The duplicate test ignores case and runs before the dot test, so adding .MOD after
            // .mod throws the duplicate error.
            if (_fileTypes.Any(ft => ft.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("File type already added.");

            if (!extension.StartsWith("."))
                throw new ArgumentException("extension should start with a '.'");

            _fileTypes.Add(new FileTemplateType { Extension = extension, Name = name, Encoding = encoding });
        }

        /// <summary>
        /// Builds a new result and reads every matching file from disk on each call; an
        /// unregistered extension throws ArgumentException.
        /// </summary>
        public static FileTemplateType GetFileType(string extension, Version version = null)
        {
            FileTemplateType ft = _fileTypes.FirstOrDefault(f => f.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));
            if (ft == null)
                throw new ArgumentException("Unknown extension");

            // Missing build and revision parts count as 0, as in the parsed template versions.
            if (version != null)
                version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));

            // The result is a copy, so the registered entry never gets a Templates list; each
            // loaded template's Type points at this copy.
            FileTemplateType result = new FileTemplateType
            {
                Name = ft.Name,
                Encoding = ft.Encoding,
                Extension = ft.Extension,
            };

            List<FileTemplate> list = new List<FileTemplate>();

            // Search all directories
            foreach (string dir in GetTemplateDirectories())
            {
                string[] paths = System.IO.Directory.GetFiles(dir, "*" + extension);
                foreach (string path in paths)
                {
                    string fn = Path.GetFileNameWithoutExtension(path);
                    if (list.Any(t => t.FileName == fn))
                        // already loaded from a directory with a higher presedence
                        continue;

                    FileTemplate template = new FileTemplate(path, result.Encoding, result);

                    if (version != null && template.StartVersion != null && (version < template.StartVersion
                       || (template.EndVersion != null && version > template.EndVersion)))
                    {
                        continue;
                    }

                    list.Add(template);
                }
            }

            list.Sort();
            result.Templates = new ReadOnlyCollection<FileTemplate>(list);
            return result;
        }

        /// <summary>
        /// Get all file type info's
        /// </summary>
        /// <param name="version">If set we will filter on the versions</param>
        /// <returns></returns>
        public static FileTemplateType[] GetAllFileTypes(Version version = null)
        {
            // One freshly loaded type per registered extension, in registration order; a type with
            // no matching files gets an empty Templates list.
            return _fileTypes.Select(ft => GetFileType(ft.Extension, version)).ToArray();
        }

        /// <summary>
        /// Yields lazily, for each registered folder that exists: the subfolder named by
        /// Options.Language if present, else the one for its two-letter code, else an en subfolder
        /// if present followed by the folder itself. A language subfolder match means the folder
        /// itself is not searched.
        /// </summary>
        private static IEnumerable<string> GetTemplateDirectories()
        {
            foreach (var dir in _templateDirectories)
            {
                if (!Directory.Exists(dir))
                    continue;

                string curDir = System.IO.Path.Combine(dir, Options.Language);
                if (Directory.Exists(curDir))
                {
                    yield return curDir;
                    continue;
                }

                curDir = System.IO.Path.Combine(dir, new System.Globalization.CultureInfo(Options.Language).TwoLetterISOLanguageName);
                if (Directory.Exists(curDir))
                {
                    yield return curDir;
                    continue;
                }

                curDir = System.IO.Path.Combine(dir, "en");
                if (Directory.Exists(curDir))
                {
                    yield return curDir;
                }

                yield return dir;
            }
        }

        /// <summary>
        /// Runs replacement variables
        /// </summary>
        /// <param name="fileName">The name of the file being created. Extension included</param>
        /// <param name="text">The string to parse</param>
        /// <returns>The new parsed string</returns>
        internal static string ReplaceText(string fileName, string text)
        {
            // Only two tokens are known, matched case-sensitively. E.g. fileName C:\Work\Main.mod
            // turns $$FilenameWithoutExtension$$ into Main; any other $$ text is left as is.
            Dictionary<string, string> replaceValues = new Dictionary<string, string>
            {
                { "FilenameWithoutExtension", Path.GetFileNameWithoutExtension(fileName) },
                { "UserName", System.Environment.UserName }
            };

            foreach (KeyValuePair<string, string> pair in replaceValues)
                text = text.Replace("$$" + pair.Key + "$$", pair.Value);
            return text;
        }
    }

    /// <summary>
    /// PUBLIC API
    /// </summary>
    public class FileTemplateType
    {
        internal FileTemplateType()
        {

        }

        /// <summary>
        /// The name (label) of the file type
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// The file extension of the file type. e.g. .mod
        /// </summary>
        public string Extension { get; internal set; }

        /// <summary>
        /// The encoding used for the template files
        /// </summary>
        public System.Text.Encoding Encoding { get; internal set; }

        /// <summary>
        /// The templates for the file type. e.g. Template1.mod, Template2.mod, Template3.mod
        /// </summary>
        public ReadOnlyCollection<FileTemplate> Templates { get; internal set; }

        /// <summary>
        /// Convert to string to display the name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// File template PUBLIC API.
    /// </summary>
    public class FileTemplate : IComparable<FileTemplate>
    {
        /// <summary>
        /// The whole file, header included, read once in the constructor; Instantiate and
        /// InstantiateToText work from this copy, not from the file on disk.
        /// </summary>
        private string[] _lines;

        internal FileTemplate(string path, Encoding encoding, FileTemplateType type)
        {
            this.FullPath = path;
            this.Encoding = encoding;
            this.Type = type;

            _lines = File.ReadAllLines(path, encoding);
            //$$$Version: 1
            //$$$Type Name
            //$$$Caption
            //$$$HelpText

            uint index = 0;
            // Versions
            if (_lines.Length > 0 && _lines[0].StartsWith("$$$Version"))
            {
                string[] parts = _lines[0].Substring(10).Trim().Split('-');
                StartVersion = ParseVersion(parts[0], 0);

                if (parts.Length == 1)
                    EndVersion = ParseVersion(parts[0], Int32.MaxValue);
                else if (!String.IsNullOrWhiteSpace(parts[1]))
                    EndVersion = ParseVersion(parts[1], Int32.MaxValue);

                index = 1;
            }

            // Header lines are positional: after any version line, the next lines starting with
            // $$$ fill TypeName, Caption and HelpText in turn, and index moves on only when a line
            // is used. A missing caption falls back to the file name, missing help text to empty.
            this.TypeName = (_lines.Length > index && _lines[index].StartsWith("$$$")) ? _lines[index++].Substring(3).Trim() : null;
            this.Caption = (_lines.Length > index && _lines[index].StartsWith("$$$")) ? _lines[index++].Substring(3).Trim() : this.FileName;
            this.HelpText = (_lines.Length > index && _lines[index].StartsWith("$$$")) ? _lines[index++].Substring(3).Trim() : String.Empty;
        }

        public string FullPath { get; private set; }

        /// <summary>
        /// Name without folder or extension; it is the default caption and the key GetFileType uses
        /// to let one folder hide another's template.
        /// </summary>
        public string FileName { get { return Path.GetFileNameWithoutExtension(FullPath); } }

        public Encoding Encoding { get; private set; }

        public string TypeName { get; private set; }

        /// <summary>
        /// The caption (label) of the template.
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// Help text of the template
        /// </summary>
        public string HelpText { get; private set; }

        public FileTemplateType Type { get; private set; }

        public Version StartVersion { get; private set; }

        public Version EndVersion { get; private set; }

        /// <summary>
        /// 1. Expand variables in the text
        /// 2. Change the text encoding if necessary
        /// 3. Save to disk
        /// </summary>
        public void Instantiate(string newFileName)
        {
            // SkipWhile removes only the leading run of $$$ lines, so extra header lines are
            // dropped too while $$$ lines inside the body are kept.
            IEnumerable<string> newText = _lines
                .SkipWhile(l => l.StartsWith("$$$"))
                .Select(l => FileTemplateManager.ReplaceText(newFileName, l));

            File.WriteAllLines(newFileName, newText, Encoding);
        }

        /// <summary>
        /// 1. Expand variables in the text
        /// 2. Change the text encoding if necessary
        /// </summary>
        public string InstantiateToText(string newFileName)
        {
            IEnumerable<string> newText = _lines.SkipWhile(l => l.StartsWith("$$$"))
                .Select(l => FileTemplateManager.ReplaceText(newFileName, l));
            // Lines are joined with a bare newline and no trailing one.
            return string.Join("\n", newText);
        }

        public override string ToString()
        {
            return this.Caption;
        }

        /// <summary>
        /// An empty string gives null; missing minor, build or revision parts take undefinedNumber.
        /// A part that is not a number makes Int32.Parse throw, which escapes the constructor and
        /// GetFileType.
        /// </summary>
        private Version ParseVersion(string version, int undefinedNumber = 0)
        {
            if (String.IsNullOrEmpty(version))
                return null;

            var parts = version.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries); // 1.2.10; 1.2; 1
            return new Version(
                Int32.Parse(parts[0]),
                (parts.Length > 1) ? Int32.Parse(parts[1]) : undefinedNumber,
                (parts.Length > 2) ? Int32.Parse(parts[2]) : undefinedNumber,
                (parts.Length > 3) ? Int32.Parse(parts[3]) : undefinedNumber);
        }

        public int CompareTo(FileTemplate other)
        {
            // Captions compare culture-sensitively. Only when captions match and both templates
            // have a start version does the version decide, reversed: start 6.3 sorts before start
            // 6.1.
            var compareTo = String.Compare(Caption, other.Caption);

            if (compareTo != 0 || StartVersion == null || other.StartVersion == null)
                return compareTo;

            // Swap compare to listed the latest (highest version number) first
            return other.StartVersion.CompareTo(StartVersion);
        }
    }
}
