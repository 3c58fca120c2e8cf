/*
 * Moves user-editable data files and folders of an installed application from the folder holding
 * this assembly to a fixed folder under the machine-wide application data location, and shows a
 * line-by-line log of the outcome in a text box. The constructor runs the whole fixed list through
 * MoveAllUserfiles before the form is first shown, so the log is complete when the window appears.
 * Each entry goes through one of three helpers: a whole-folder move, a single-file move, or a
 * merge of a folder's contents. Each helper resolves its source against ProgramFilesPath and its
 * destination against ProgramDataPath, appends to tbLog, and catches its own exceptions, so one
 * failing entry never stops the later ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MoveUserfiles
{
    public partial class MoveUserfilesForm : Form
    {
        /// <summary>
        /// Cached base folders; an empty string means the property has not computed its value yet.
        /// </summary>
        private string _programFilesPath = String.Empty;
        private string _programDataPath = String.Empty;

        /// <summary>
        /// InitializeComponent must run first because every move writes to tbLog, which it creates.
        /// </summary>
        public MoveUserfilesForm(){
            InitializeComponent();
            MoveAllUserfiles();
        }

        private string ProgramFilesPath
        {
            get
            {
                // Computed once on first use and then served from the field.
                if (string.IsNullOrEmpty(_programFilesPath))
                {
                    // Assembly is located in the Program Files folder
                    this._programFilesPath = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
                    // Keeps the folder of the assembly, e.g. C:\App\Setup.dll gives C:\App, the
                    // folder the relative sources are resolved against.
                    this._programFilesPath = Path.GetDirectoryName(_programFilesPath);
                }
                return _programFilesPath;
            }
        }

        private string ProgramDataPath{
            get
            {
                if (string.IsNullOrEmpty(_programDataPath))
                {
                    // Fixed subfolder under the common application data folder; every destination
                    // path passed to the helpers is relative to this.
                    _programDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO Industrial IT\Robotics IT\RobView5");
                }
                return _programDataPath;
            }
        }

        private void MoveDirectory(string relSourcePath, string relDestinationPath)
        {
            // Source is relative to the assembly folder and destination to the data folder, so the
            // same relative name can point to two different roots.
            string absSourcePath = Path.Combine(ProgramFilesPath, relSourcePath);
            string absDestinationPath = Path.Combine(ProgramDataPath, relDestinationPath);

            try
            {
                if (Directory.Exists(absSourcePath))
                {
                    // An existing destination is left untouched and the source stays where it is,
                    // so a second run never overwrites data already moved.
                    if (!Directory.Exists(absDestinationPath))
                    {
                        // Create the destination folder if it doesn't exist
                        var parentDirectory = Directory.GetParent(absDestinationPath).ToString();
                        // Only the parent is created, because Directory.Move needs the target
                        // folder itself not to exist yet.
                        Directory.CreateDirectory(parentDirectory);
                        
                        // Move the folder from Program Files to Program Data
                        Directory.Move(absSourcePath, absDestinationPath);
                        tbLog.Text += relSourcePath + ": Moved successfully" + "\r\n";
                    }
                    else
                    {
                        // This message names the destination path, while the success and
                        // missing-source messages name the source path.
                        tbLog.Text += relDestinationPath + ": Already exist" + "\r\n";
                    }
                }
                else
                {
                    tbLog.Text += relSourcePath + ": Nothing to move" + "\r\n";
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a denied access, is logged with its full text and the
                // method returns normally so the caller continues with the next entry.
                tbLog.Text += relSourcePath + ": Failed" + "\r\n";
                tbLog.Text += ex.ToString() + "\r\n";
            }
        }

        private void MoveFile(string relSourcePath, string relDestinationPath)
        {
            string absSourcePath = Path.Combine(ProgramFilesPath, relSourcePath);
            string absDestinationPath = Path.Combine(ProgramDataPath, relDestinationPath);

            try
            {
                if (File.Exists(absSourcePath))
                {
                    // Same rule as MoveDirectory: a file already at the destination wins, and the
                    // source file is kept.
                    if (!File.Exists(absDestinationPath))
                    {
                        // Create the destination folder if it doesn't exist
                        var parentDirectory = Directory.GetParent(absDestinationPath).ToString();
                        // Creates every missing folder on the way to the file, e.g. the plugin
                        // folder for UserScreens.xml.
                        Directory.CreateDirectory(parentDirectory);
                        
                        // Move the file from Program Files to Program Data
                        File.Move(absSourcePath, absDestinationPath);
                        tbLog.Text += relSourcePath + ": Moved successfully" + "\r\n";
                    }
                    else
                    {
                        tbLog.Text += relDestinationPath + ": Already exist" + "\r\n";
                    }
                }
                else
                {
                    tbLog.Text += relSourcePath + ": Nothing to move" + "\r\n";
                }
            }
            catch (Exception ex)
            {
                tbLog.Text += relSourcePath + ": Failed" + "\r\n";
                tbLog.Text += ex.ToString() + "\r\n";
            }
        }

        /// <summary>
        /// Merges a folder tree into the destination one file at a time instead of moving it as a
        /// whole. Files that already exist at the destination are kept, and the source copy is
        /// discarded. The source folder is removed only once it is empty.
        /// </summary>
        private void MoveFilesRecursively(string relSourcePath, string relDestinationPath)
        {
            string absSourcePath = Path.Combine(ProgramFilesPath, relSourcePath);
            string absDestinationPath = Path.Combine(ProgramDataPath, relDestinationPath);

            try
            {
                // Creating the destination is harmless when it already exists, which lets this
                // method merge into an existing tree.
                Directory.CreateDirectory(absDestinationPath);
                // The caller checks that the top-level source exists; subfolders come from
                // enumeration, so they exist when visited.
                var dir = new DirectoryInfo(absSourcePath);
                
                // Copy each individual file
                foreach (FileInfo fi in dir.GetFiles())
                {
                    string absDestinationFilePath = Path.Combine(absDestinationPath, fi.Name);
                    // Copy without overwrite; e.g. if Content\WorkPieces\a.xml already exists in
                    // the data folder, the log says it already exists and the existing file is not
                    // replaced.
                    if (!File.Exists(absDestinationFilePath))
                    {
                        fi.CopyTo(absDestinationFilePath, false);
                        tbLog.Text += Path.Combine(relSourcePath, fi.Name) + ": Moved successfully" + "\r\n";
                    }
                    else
                    {
                        tbLog.Text += Path.Combine(relDestinationPath, fi.Name) + ": Already exist" + "\r\n";
                    }
                    // Runs in both branches, so the source file is removed even when the
                    // destination copy was kept instead. An exception here ends this folder's
                    // loop, and the remaining files and subfolders are left in place.
                    fi.Delete();
                }
                
                // Use recursion to go through all subfolders
                foreach (DirectoryInfo di in dir.GetDirectories())
                {
                    // Both relative paths grow by the same subfolder name, keeping the source and
                    // destination trees in step.
                    MoveFilesRecursively(Path.Combine(relSourcePath, di.Name), Path.Combine(relDestinationPath, di.Name));
                }
                
                // Runs only after every subfolder has been handled; a failure in a subfolder is
                // caught inside the recursive call, and this delete then fails because the folder
                // is not empty, so whatever that subfolder left behind is kept.
                Directory.Delete(absSourcePath, false);
            }
            catch (Exception ex)
            {
                // Logged for this level only; the parent call then continues with its next
                // subfolder.
                tbLog.Text += relSourcePath + ": Failed" + "\r\n";
                tbLog.Text += ex.ToString() + "\r\n";
            }
        }

        private void MoveContentsWithoutOverwrite(string relSourcePath, string relDestinationPath)
        {
            string absSourcePath = Path.Combine(ProgramFilesPath, relSourcePath);

            try
            {
                // A missing source is reported as nothing to move rather than letting
                // DirectoryInfo.GetFiles throw inside the recursive method.
                if(Directory.Exists(absSourcePath))
                    MoveFilesRecursively(relSourcePath, relDestinationPath);
                else
                {
                    tbLog.Text += relSourcePath + ": Nothing to move" + "\r\n";
                }
            }
            catch (Exception ex)
            {
                tbLog.Text += relSourcePath + ": Failed" + "\r\n";
                tbLog.Text += ex.ToString() + "\r\n";
            }
        }

        /// <summary>
        /// Fixed list of entries handled in order, each independent of the others. Plugin sources
        /// live under plugins\Applications or plugins\Controls, and their destinations drop that
        /// prefix and start at the plugin folder name.
        /// </summary>
        private void MoveAllUserfiles()
        {
            string relSourcePath = @"PlantStructures";
            string relDestinationPath = @"PlantStructures";
            // A whole-folder move, so if PlantStructures already exists in the data folder nothing
            // from the source is moved.
            MoveDirectory(relSourcePath, relDestinationPath);

            relSourcePath = @"UAS.xml";
            relDestinationPath = @"UAS.xml";
            MoveFile(relSourcePath, relDestinationPath);

            relSourcePath = @"UserPlugins.xml";
            relDestinationPath = @"UserPlugins.xml";
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
            relSourcePath = Path.Combine(@"plugins", @"Applications", @"DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens", @"Projects");
            relDestinationPath = Path.Combine(@"DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens", @"Projects");
            MoveDirectory(relSourcePath, relDestinationPath);

            relSourcePath = Path.Combine(@"plugins", @"Applications", @"DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens", @"UserScreens.xml");
            relDestinationPath = Path.Combine(@"DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens", @"UserScreens.xml");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer", "ModelMapping.xml");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer", "ModelMapping.xml");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor", "ModelMapping.xml");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor", "ModelMapping.xml");
            MoveFile(relSourcePath, relDestinationPath);

            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor", "SFE_Settings.xml");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor", "SFE_Settings.xml");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.CCEditor
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.CCEditor", "ccEditorDef.cfg");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.CCEditor", "ccEditorDef.cfg");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer", "loggerSetup.lsxml");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer", "loggerSetup.lsxml");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.Robview.Plugin.SRP
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.SRP", "srpSettings.xml");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.SRP", "srpSettings.xml");
            MoveFile(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsControls
            relSourcePath = Path.Combine("plugins", "Controls", "DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsControls", "Resources", "TrendSetups");
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsControls", "Resources", "TrendSetups");
            MoveDirectory(relSourcePath, relDestinationPath);

            // Plugin: DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager
            relSourcePath = Path.Combine("plugins", "Applications", "DRAVEVIO.Robotics.Paint.RobView.Plugin.FileManager", "DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager.userConfig.xml");
            // Source and destination names are given separately; here they differ in the case of
            // one letter, exactly as written.
            relDestinationPath = Path.Combine("DRAVEVIO.Robotics.Paint.RobView.Plugin.FileManager", "DRAVEVIO.Robotics.Paint.RobView.Plugin.FileManager.userConfig.xml");
            MoveFile(relSourcePath, relDestinationPath);

            relSourcePath = Path.Combine("Resources", "Settings", ".gitignore");
            relDestinationPath = Path.Combine("Resources", "Settings", ".gitignore");
            MoveFile(relSourcePath, relDestinationPath);

            relSourcePath = Path.Combine("Content", "WorkPieces");
            relDestinationPath = Path.Combine("Content", "WorkPieces");
            // Uses the merge helper, so WorkPieces files reach an existing destination folder one
            // by one instead of the whole folder being skipped.
            MoveContentsWithoutOverwrite(relSourcePath, relDestinationPath);
        }

        /// <summary>
        /// All moves have already run in the constructor, so Next only closes the form.
        /// </summary>
        private void btNext_Click(object sender, EventArgs e){
            Close();
        }
    }
}
