using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// Contains the RobView git sttings that are stored in the file named FileVersioningSettings.xml.
    /// </summary>
    public static class GitSettingsManager
    {
        /// <summary>
        /// True for turning on the watcher. False for turning it off. (Watcher - If on it monitors RobView Files.)
        /// </summary>
        public static bool gitWatcherOn = true;

        /// <summary>
        /// True for turning on the comments popup everytime a file changes. 
        /// False for not showing the popup and saving the file with internal comments.
        /// </summary>
        public static bool gitCommentsOn = true;

        /// <summary>
        /// Gets or sets the default ignore list.
        /// This one will always be added to the list from the user. If the user removes them while using RobView then it will be reset to this.
        /// </summary>
        /// <value>
        /// The default ignore list.
        /// </value>
        private static string[] _gitDefaultIgnoreList = new string[]{
        "*.log",
        "pib_backup/*",
        ".git/*",
        ".gitignore"
        };

        /// <summary>
        /// The _lock save
        /// </summary>
        private static object _lockSave = new object();

        /// <summary>
        /// The _file versioning settings XML path
        /// </summary>
        private static string _fileVersioningSettingsXMLPath = RobViewPath + @"\Resources\Settings\FileVersioningSettings.xml";

        /// <summary>
        /// The _global git ignore path
        /// </summary>
        private static string _globalGitIgnorePath = RobViewPath + @"\Resources\Settings\.gitignore";

        /// <summary>
        /// The _plant structure path
        /// </summary>
        private static string _plantStructurePath = RobViewPath + @"\PlantStructures\";

        /// <summary>
        /// Gets the robview path.
        /// </summary>
        /// <value>The robview path.</value>
        internal static string RobViewPath
        {
            get
            {
                // Folder of the loaded assembly; all settings paths below are built from it once,
                // in the static initializer.
                return System.IO.Path.GetDirectoryName(typeof(GitSettingsManager)
                    .Assembly.ManifestModule.FullyQualifiedName);
            }
        }

        /// <summary>
        /// {0} receives the user name for the external, initial and automatic texts; for the folder
        /// text it receives the folder name.
        /// </summary>
        private static string _externalComment = "The file was downloaded by the system with {0} logged in.";
        private static string _internalComment = "The user did not make a comment";
        private static string _initialComment = "The file was downloaded by the system with {0} logged in.";
        private static string _automaticComment = "The file was downloaded by the system with {0} logged in.";
        private static string _folderComment = "The folder named {0} was renamed.";

        /// <summary>
        /// Gets or sets the name of the user used for taking commits.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>

        public static String UserName { get; set; }



        /// <summary>
        /// Gets the external comment.
        /// </summary>
        /// <value>The external comment.</value>
        public static String ExternalComment
        {
            get
            {
                return _externalComment;
            }
        }

        /// <summary>
        /// Gets the folder comment.
        /// </summary>
        /// <value>The folder comment.</value>
        public static String FolderComment
        {
            get
            {
                return _folderComment;
            }
        }

        /// <summary>
        /// Gets the internal comment.
        /// </summary>
        /// <value>The internal comment.</value>
        public static String InternalComment
        {
            get
            {
                return _internalComment;
            }
        }

        /// <summary>
        /// Gets the initial comment.
        /// </summary>
        /// <value>The initial comment.</value>
        public static String InitialComment
        {
            get
            {
                return _initialComment;
            }
        }

        /// <summary>
        /// Gets the automatic comment.
        /// </summary>
        /// <value>The automatic comment.</value>
        public static String AutomaticComment
        {
            get
            {
                return _automaticComment;
            }
        }





        /// <summary>
        /// Gets or sets a value indicating whether [com ments on].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [com ments on]; otherwise, <c>false</c>.
        /// </value>
        public static bool CommentsOn
        {
            get
            {
                return gitCommentsOn;
            }
            set
            {
                gitCommentsOn = value;
            }
        }





        /// <summary>
        /// Gets or sets a value indicating whether the watcher is on.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [watcher on]; otherwise, <c>false</c>.
        /// </value>
        public static bool WatcherOn
        {
            get
            {
                return gitWatcherOn;
            }
            set
            {
                gitWatcherOn = value;
            }
        }

        /// <summary>
        /// Adds the ignore path to list.
        /// </summary>
        /// <param name="ignorePath">The ignore path.</param>
        public static void AddIgnorePathToList(string ignorePath)
        {
            // Exact, case-sensitive comparison, unlike the exclude lists in
            // GitFileServiceOperations.
            if (!_gitIgnorePathsList.Any(a => a.ToString() == ignorePath))
                _gitIgnorePathsList.Add(ignorePath);
        }

        /// <summary>
        /// The git ignore paths list.
        /// </summary>
        private static List<string> _gitIgnorePathsList = new List<string>();

        /// <summary>
        /// Gets or sets the ignore paths.
        /// </summary>
        /// <value>
        /// The ignore paths.
        /// </value>
        public static List<string> IgnorePaths
        {
            get
            {
                return _gitIgnorePathsList;
            }
            // Replacing the list drops the paths added by AddIgnorePathToList from repositories
            // already opened.
            set
            {
                _gitIgnorePathsList = value;
            }
        }

        /// <summary>
        /// Gets the default ignore list.
        /// </summary>
        /// <value>
        /// The default ignore list.
        /// </value>
        public static string[] DefaulIgnoreList
        {
            get
            {
                return _gitDefaultIgnoreList;
            }
        }

        /// <summary>
        /// Saves the git ignore to all repositories.
        /// </summary>
        /// <param name="gitIgnoreContent">Content of the git ignore.</param>
        public static void SaveGitIgnoreToAllRepositories(string[] gitIgnoreContent)
        {
            // The shared file is written first, then copied over each replica ignore file that
            // already exists.
            File.WriteAllLines(_globalGitIgnorePath, gitIgnoreContent);
            SearchForGitIgnorePathsInsidePlantStructuresFolder();
        }

        /// <summary>
        /// Searches for git ignore paths inside plant structures folder.
        /// </summary>
        private static void SearchForGitIgnorePathsInsidePlantStructuresFolder()
        {
            // Fixed four-level layout: plant structure, station, program folder, version. Only the
            // Replica folder at that depth is updated, and no ignore files are created.
            string[] plantStructureDirectories = System.IO.Directory.GetDirectories(_plantStructurePath);

            foreach (var plantStructureDirectory in plantStructureDirectories)
            {
                string[] stationDirectories = System.IO.Directory.GetDirectories(plantStructureDirectory);

                foreach (var stationDirectory in stationDirectories)
                {
                    string[] progCorpDirectories = System.IO.Directory.GetDirectories(stationDirectory);

                    foreach (var progcorp in progCorpDirectories)
                    {
                        string[] versionsDirectories = Directory.GetDirectories(progcorp);
                        foreach (var version in versionsDirectories)
                        {
                            if (File.Exists(version + @"\Replica\.gitignore"))
                            {
                                var gitpath = version + @"\Replica\.gitignore";
                                // Hidden files cannot be overwritten by File.Copy, so the
                                // attribute is cleared before the copy and set again after.
                                File.SetAttributes(gitpath, FileAttributes.Normal);
                                File.Copy(_globalGitIgnorePath, gitpath, true);
                                File.SetAttributes(gitpath, FileAttributes.Hidden);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Initializes the git settings.
        /// </summary>
        public static void InitializeGitSettings()
        {
            InitializeGitIgnore();
        }

        /// <summary>
        /// Initializes the git ignore.
        /// </summary>
        private static void InitializeGitIgnore()
        {
            // An existing shared file is never reset to the defaults, even if it is empty.
            if (!File.Exists(_globalGitIgnorePath))
            {
                File.WriteAllLines(_globalGitIgnorePath, _gitDefaultIgnoreList);
            }
        }

        /// <summary>
        /// Gets the content of the git ignore.
        /// </summary>
        /// <returns></returns>
        public static String[] GetGitIgnoreContent()
        {
            if (!File.Exists(_globalGitIgnorePath))
            {
                InitializeGitIgnore();
            }
            return File.ReadAllLines(_globalGitIgnorePath);
        }

        /// <summary>
        /// Translates the specified external comment.
        /// </summary>
        /// <param name="ExternalComment">The external comment.</param>
        /// <param name="InternalComment">The internal comment.</param>
        /// <param name="InitialComment">The initial comment.</param>
        /// <param name="AutomaticComment">The automatic comment.</param>
        /// <param name="FolderComment">The folder comment.</param>
        public static void Translate(string ExternalComment, string InternalComment, string InitialComment, string AutomaticComment, string FolderComment)
        {
            // Replaces all five texts at once; the ones with a {0} placeholder must keep it, or
            // the formatted message simply drops the name.
            _externalComment = ExternalComment;
            _internalComment = InternalComment;
            _initialComment = InitialComment;
            _automaticComment = AutomaticComment;
            _folderComment = FolderComment;
        }
    }
}
