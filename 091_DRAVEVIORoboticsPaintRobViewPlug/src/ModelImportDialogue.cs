/*
 * A WinForms dialog that imports 3D model files as compiled content under the host data path. On
 * construction it checks a registry product key for the XNA Game Studio shared components. If the
 * key is present it loads the content pipeline assemblies; otherwise it disables browsing and
 * offers an installer that downloads, extracts and runs the XNA setup packages. Browsing fills a
 * semicolon-separated source list and a model folder. Import runs Convert2Fbx, which sends .obj,
 * .dxf and .dae files through ConvertScene.exe and renames them in the list to .fbx. Only if that
 * succeeds does Convert2Xnb compile each file into the destination folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

using Microsoft.Win32;
using DRAVEVIO.Robotics.Paint.RobView.ContentCompiler;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class ModelImportDialogue : Form
    {
        /// <summary>
        /// Window message sent to the extractor's completion window after it is found by its
        /// caption.
        /// </summary>
        private const uint WM_CLOSE = 0x0010;

        private ShopFloorEditorSettings _shopFloorEditorSettings;
        private System.Windows.Forms.OpenFileDialog _openFileDlg = new System.Windows.Forms.OpenFileDialog();
        /// <summary>
        /// The presence of this HKLM key alone is taken as proof that the shared components are
        /// installed.
        /// </summary>
        readonly string REGISTRY_PATH_FOLDER_XNAGS_SHARED = @"SOFTWARE\Classes\Installer\Products\E191042A2034E53468CF5A17E70FFC83";
        /// <summary>
        /// This path is relative to the folder returned by GetProgramFilesFolder and holds the
        /// assemblies loaded by LoadXnaGsDlls.
        /// </summary>
        readonly string DLL_PATH_FOLDER_XNAGS_SHARED = @"Microsoft XNA\XNA Game Studio\v4.0\References\Windows\x86";
        /// <summary>
        /// Base folder name offered for models. btnBrowse_Click combines it with a single model's
        /// file name.
        /// </summary>
        private string _defaultDestinationFolderName = string.Empty;


        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// This is the same FindWindow entry point, with the class name passed as IntPtr.Zero, so
        /// it matches on window caption only.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// InitializeComponent must run first, because the lines after it configure controls that
        /// it creates.
        /// </summary>
        public ModelImportDialogue(string defaultDestinationFolderName,
            ShopFloorEditorSettings shopFloorEditorSettings)
        {
            this.InitializeComponent();
            _shopFloorEditorSettings = shopFloorEditorSettings;
            _openFileDlg.AddExtension = true;
            _openFileDlg.CheckFileExists = true;
            _openFileDlg.CheckPathExists = true;
            // The filter lists only .obj files. The source box can still be typed into, and later
            // code also accepts .dxf, .fbx and .dae names.
            _openFileDlg.Filter = "Alias OBJ files (*.obj)|*.obj";
            _openFileDlg.FilterIndex = 1;
            _openFileDlg.Multiselect = true;
            _openFileDlg.RestoreDirectory = false;

            // The destination is always the Content folder under the data path. That text box is
            // read-only, so only the model folder can be edited.
            txtDestinationFolder.Text = Path.Combine(PluginAPI.RobView.API.DataPath, "Content");
            _defaultDestinationFolderName = defaultDestinationFolderName;

            if (CheckForInstalledXnaGsDlls())
            {
                LoadXnaGsDlls();
            }
            else
            {
                // Without the registry key, browsing is off and the missing-files label and
                // Install button are shown instead.
                btnBrowse.Enabled = false;
                lblMissingFiles.Visible = true;
                btnInstall.Visible = true;
            }

        }

        /// <summary>
        /// Loads the Dlls needed for model importation
        /// </summary>
        private void LoadXnaGsDlls()
        {
            // LoadFrom throws if either file is missing, and the exception propagates out of the
            // constructor.
            string shareSetupPath = Path.Combine(GetProgramFilesFolder(),DLL_PATH_FOLDER_XNAGS_SHARED);

                // load needed dlls
                Assembly.LoadFrom(Path.Combine(shareSetupPath, "Microsoft.Xna.Framework.Content.Pipeline.dll"));
                Assembly.LoadFrom(Path.Combine(shareSetupPath, "Microsoft.Xna.Framework.Content.Pipeline.FBXImporter.dll"));
        }

        private static string GetProgramFilesFolder()
        {
            // On a 64-bit OS the ProgramFilesX86 folder is returned; otherwise the plain Program
            // Files folder is returned.
            if (Environment.Is64BitOperatingSystem)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
        }


        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The start folder comes from the settings. The folder of the first selected file is
            // saved back for the next browse.
            _openFileDlg.InitialDirectory = _shopFloorEditorSettings.LoadModelInitialDirectory();
            if (_openFileDlg.ShowDialog(this) == DialogResult.OK)
            {
                _shopFloorEditorSettings.SaveModelInitialDirectory(Path.GetDirectoryName(_openFileDlg.FileName));

                // The source text is rebuilt from scratch. Each assignment fires
                // anyField_TextChanged.
                txtSourceFile.Text = "";
                string modelFolder = "";
                foreach (string modelFileName in _openFileDlg.FileNames)
                {

                    if (!string.IsNullOrEmpty(txtSourceFile.Text))
                    {
                        txtSourceFile.Text += ";";
                    }

                    txtSourceFile.Text += modelFileName;

                    // update destination folder  only if it is one model or the destination folder path is empty

                    if ((_openFileDlg.FileNames.Count() == 1) && (!string.IsNullOrEmpty(modelFileName)))
                    {
                        if (modelFileName.EndsWith(".obj", StringComparison.OrdinalIgnoreCase)
                            || modelFileName.EndsWith(".dxf", StringComparison.OrdinalIgnoreCase)
                            || modelFileName.EndsWith(".fbx", StringComparison.OrdinalIgnoreCase) 
                            || modelFileName.EndsWith(".dae", StringComparison.OrdinalIgnoreCase))
                        {
                            modelFolder = Path.Combine(_defaultDestinationFolderName,
                                Path.GetFileNameWithoutExtension(modelFileName));
                        }
                    }
                }
                if (string.IsNullOrEmpty(modelFolder))
                {
                    // With several files they all share one folder: the default name with a
                    // trailing backslash, such as "Models\".
                    modelFolder = _defaultDestinationFolderName + "\\";
                }
                    
                txtModelFolder.Text = modelFolder;
            }
        }

        /// <summary>
        /// Converts in place: the caller's list entries are rewritten to .fbx names, which
        /// Convert2Xnb then reads. One Process object is reused for every file, with only its
        /// arguments changed. Other extensions, including .fbx, are left untouched. After the first
        /// failure the method shows its message, stops, and returns false.
        /// </summary>
        private bool Convert2Fbx(List<string> fileNames)
        {
            Cursor.Current = Cursors.WaitCursor;

            bool returnValue = true;

            string messageText = Translation.GetString("Failed to convert to FBX file. ");

            // ConvertScene.exe is expected in the same folder as this plugin's assembly.
            string shareSetupPath = Path.GetDirectoryName(GetType().Assembly.ManifestModule.FullyQualifiedName);

            Process conversion = new Process();
            conversion.StartInfo.FileName = Path.Combine(shareSetupPath, "ConvertScene.exe");
            conversion.StartInfo.UseShellExecute = false;
            conversion.StartInfo.CreateNoWindow = true;
            // Only stderr is redirected. Any text written to it counts as a failure, whatever the
            // exit code.
            conversion.StartInfo.RedirectStandardError = true;

            for (int i = 0; i < fileNames.Count(); i++)
            {
                if (!string.IsNullOrEmpty(fileNames[i]))
                {
                    if (fileNames[i].EndsWith(".obj", StringComparison.OrdinalIgnoreCase)
                        || fileNames[i].EndsWith(".dxf", StringComparison.OrdinalIgnoreCase)
                        || fileNames[i].EndsWith(".dae", StringComparison.OrdinalIgnoreCase))
                    {
                        // Run convert exe:
                        conversion.StartInfo.Arguments = "\"" + fileNames[i] + "\"";

                        try
                        {
                            conversion.Start();

                            // Check for error response from process:
                            string retValue = conversion.StandardError.ReadToEnd();

                            conversion.WaitForExit();

                            if (!string.IsNullOrEmpty(retValue))
                            {
                                returnValue = false;
                                // Messages build up into one text, with the utility's stderr
                                // output appended unchanged.
                                messageText = messageText + Translation.GetString("Fault reported from utility ConvertScene.exe: ") + retValue;
                            }
                            else
                            {
                                // Everything fine update filename:
                                string extension = Path.GetExtension(fileNames[i]);
                                // For example, "part.obj" becomes "part.fbx". Replace acts on
                                // every occurrence of the extension text in the path, not only on
                                // the end.
                                fileNames[i] = fileNames[i].Replace(extension, ".fbx");
                            }
                        }
                        catch (Exception e)
                        {
                            returnValue = false;
                            messageText = messageText + e.Message + Translation.GetString(" See internal log for more details.");
                            Logger.Internal.LogException(e);
                        }
                        finally
                        {
                            // The wait cursor is reset after each file, so later files are
                            // converted with the default cursor showing.
                            Cursor.Current = Cursors.Default;
                        }

                        // fail when one and only if one import fail
                        if (!returnValue)
                        {
                            // The first failure shows the built-up message and stops the loop;
                            // files after it are not converted.
                            MessageBox.Show(messageText, Translation.GetString("Import 3D Model"),
                               MessageBoxButtons.OK, MessageBoxIcon.Error);

                            break;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Compiles each list entry, which is a .fbx name for converted files, into the destination
        /// folder combined with the model folder, using ContentCompiler inside this process. A
        /// non-empty string returned by Compile is an error text, and the first one stops the loop.
        /// Any exception is logged and reported through the same message box.
        /// </summary>
        private bool Convert2Xnb(List<string> fileNames)
        {
            Cursor.Current = Cursors.WaitCursor;

            bool returnValue = true;

            string messageText = Translation.GetString("Failed to import file. ");

            // The model folder is normally relative, as in "Models\car" under Content. If it were
            // rooted, Path.Combine would return the model folder alone.
            string modelFolder = Path.Combine(txtDestinationFolder.Text, txtModelFolder.Text);

            // Import .fbx-file:
            // do it inside this dll to avoid issues with file locks and such.
            try
            {
                // One compiler instance is reused for all files.
                ContentCompiler.ContentCompiler ccp = new ContentCompiler.ContentCompiler();

                // Make sure directory exists:
                Directory.CreateDirectory(modelFolder);

                string messageBox = null;

                // Create content in the name of one and only one directory
                foreach (string modelFilename in fileNames)
                {
                    string fileName = Path.GetFileNameWithoutExtension(modelFilename);
                    Assembly a = Assembly.GetAssembly(GetType());
                    // This plugin's assembly is passed to the compiler. The output is named after
                    // the source file name without its extension.
                    messageBox = ccp.Compile(modelFilename, fileName, modelFolder, a);

                    if (!string.IsNullOrEmpty(messageBox))
                    {
                        returnValue = false;
                        messageText = messageText + Translation.GetString("ContentCompiler failed to import 3D model. ") + messageBox;

                        break;
                    }
                }
            }
            catch (Exception e)
            {
                returnValue = false;
                messageText = messageText + e.Message + Translation.GetString(" See internal log for more details.");
                Logger.Internal.LogException(e);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            if (!returnValue)
            {
                MessageBox.Show(messageText, Translation.GetString("Import 3D Model"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return returnValue;
        }

        /// <summary>
        /// Splits the source box on ';' back into paths. The XNB step runs only if every FBX
        /// conversion succeeded, and success is reported only when both steps pass.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            List<string> fileNames = txtSourceFile.Text.Split(';').ToList<string>();

            if (Convert2Fbx(fileNames))
            {
                if (Convert2Xnb(fileNames))
                {
                    MessageBox.Show(Translation.GetString("Successfully import of file."), Translation.GetString("Import 3D Model"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void anyField_TextChanged(object sender, EventArgs e)
        {
            // Import is enabled only when the source text is longer than four characters and a
            // model folder is given. "a.obj" (5 characters) passes, but any text of 4 or fewer
            // does not.
            if((txtSourceFile.Text.Length > 4)
                && (!string.IsNullOrEmpty(txtModelFolder.Text)))
            {
                btnImport.Enabled = true;
            }
            else
            {
                btnImport.Enabled = false;
            }
        }

        /// <summary>
        /// Success is judged only by the registry key appearing, because InstallXnaGameStudioDlls
        /// handles its own errors. The assemblies are not loaded here and Browse stays disabled,
        /// hence the request to restart.
        /// </summary>
        private void btnInstall_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            InstallXnaGameStudioDlls();
            Cursor.Current = Cursors.Default;

            if (CheckForInstalledXnaGsDlls())
            {
                lblMissingFiles.Visible = false;
                btnInstall.Visible = false;

                MessageBox.Show(Translation.GetString("Microsoft XNA Game Studio .dll files successfully installed. Restart of RobView5 is needed."),
                        Translation.GetString("Install import .dll files"),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            else
            {
                MessageBox.Show(Translation.GetString("Failed to install Microsoft XNA Game Studio .dll files.") + 
                    Translation.GetString(" See internal log for more details."),
                        Translation.GetString("Install import .dll files"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);


            }
        }

        /// <summary>
        /// Runs these steps in order. First it downloads the setup program to the temp folder and
        /// runs it with /extract into an XNA subfolder, closing its completion window. Next it runs
        /// msiexec on redists.msi as an administrative install into XNA\XNA2, then installs
        /// xnags_shared.msi from that tree. Finally it deletes the temp files. Every exception is
        /// logged and swallowed, so the caller must check the outcome separately.
        /// </summary>
        private void InstallXnaGameStudioDlls()
        {
            string currentPath = System.IO.Path.GetTempPath();
            string executable = "xnaSetup.exe";
            string extractionPath = "XNA";
            string shareSetupPath = "XNA2";


            try
            {
                // Download XMA Game Studio
                System.Net.WebClient proxy = new System.Net.WebClient();
                // The download is synchronous and blocks the UI thread until it finishes.
                proxy.DownloadFile(@"https://download.microsoft.com/download/E/C/6/EC68782D-872A-4D58-A8D3-87881995CDD4/XNAGS40_setup.exe", Path.Combine(currentPath, executable));

                // Extract the .dll files
                Process extraction = Process.Start(new ProcessStartInfo
                {
                    WorkingDirectory = currentPath,
                    Arguments = "/extract:" + extractionPath,
                    FileName = executable,
                }); ;

                // hopefully wait for the extraction process
                Thread.Sleep(1000);

                // But it can take a while so wait for the window to open
                int n = 5;
                IntPtr hWnd = IntPtr.Zero;
                // Polls once a second for the "Extraction Complete" window. The loop ends when the
                // window is found, or when five polls are used up and the extractor has exited.
                // While the extractor is still running without that window, polling continues past
                // five.
                do
                {
                    Thread.Sleep(1000);
                    hWnd = FindWindowByCaption(IntPtr.Zero, "Extraction Complete");
                    n--;
                } while (((n > 0) || !extraction.HasExited) && (hWnd == IntPtr.Zero));

                if (hWnd != IntPtr.Zero)
                {
                    // Sends WM_CLOSE to the found window. The WaitForExit that follows has no
                    // timeout.
                    SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }

                extraction.WaitForExit();

                // Lets Install the .dll files
                currentPath = Path.Combine(currentPath, extractionPath);

                // XNA\XNA2 becomes TARGETDIR for the /a administrative install, which unpacks the
                // package's files under it.
                Directory.CreateDirectory(Path.Combine(currentPath, shareSetupPath));

                // Verb runas asks Windows for elevation. WaitForExit(15000) returns after at most
                // 15 seconds, whether or not msiexec has finished.
                Process process = Process.Start(new ProcessStartInfo
                {
                    WorkingDirectory = currentPath,
                    Arguments = string.Format("/a redists.msi /qb TARGETDIR=\"{0}\"", Path.Combine(currentPath, shareSetupPath)),
                    FileName = "msiexec",
                    Verb = "runas" //RUN AS ADMINISTRATOR!
                });

                // wait install process
                process.WaitForExit(15000);

                // hopefully wait for the install process
                Thread.Sleep(1000);

                // The location of xnags_shared.msi inside the unpacked tree, relative to the
                // extraction folder. It is run as a passive install and is again waited on for at
                // most 15 seconds.
                string msiPath = shareSetupPath + @"\Program Files\Microsoft XNA\XNA Game Studio\v4.0\Setup\";
                Process.Start(new ProcessStartInfo
                {
                    WorkingDirectory = Path.Combine(currentPath, msiPath),
                    Arguments = "/passive /i xnags_shared.msi",
                    Verb = "runas", //RUN AS ADMINISTRATOR!
                    FileName = "msiexec"
                }).WaitForExit(15000);


                // Delete the extractionpath
                currentPath = System.IO.Path.GetTempPath();
                // Deletion is tried up to five times, five seconds apart, and each IOException is
                // only logged at debug level. After five failures the temp files are left in
                // place.
                bool busy = true;
                int n2 = 0;

                while (busy && (n2 < 5))
                {
                    try
                    {
                        n2++;

                        Directory.Delete(Path.Combine(currentPath, extractionPath), true);
                        File.Delete(Path.Combine(currentPath, executable));

                        busy = false;
                    }
                    catch (IOException e)
                    {
                        Logger.Internal.LogExceptionAsDebug(e);
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private bool CheckForInstalledXnaGsDlls()
        {
            return FindXnaGsDllsKey() != null;
        }

        private RegistryKey FindXnaGsDllsKey()
        {
            // OpenSubKey returns null when the key does not exist, which
            // CheckForInstalledXnaGsDlls reads as not installed.
            return Registry.LocalMachine.OpenSubKey(REGISTRY_PATH_FOLDER_XNAGS_SHARED);
        }

        #region Dialog component methods

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TextBox txtDestinationFolder;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblDestFolder;
        private System.Windows.Forms.Label lblSourceFile;
        private System.Windows.Forms.TextBox txtSourceFile;
        private System.Windows.Forms.Label lblModelFolder;
        private System.Windows.Forms.TextBox txtModelFolder;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Label lblMissingFiles;
        private System.Windows.Forms.Button btnInstall;


        /// <summary>
        /// Builds and places every control, and wires Browse, Import, Install and both editable
        /// text boxes to their handlers. Import starts disabled, and the missing-files label and
        /// Install button start hidden. btnClose is the CancelButton and has DialogResult.Cancel,
        /// so Escape or a click closes the dialog when it is shown modally.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.txtDestinationFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblDestFolder = new System.Windows.Forms.Label();
            this.lblSourceFile = new System.Windows.Forms.Label();
            this.txtSourceFile = new System.Windows.Forms.TextBox();
            this.lblModelFolder = new System.Windows.Forms.Label();
            this.txtModelFolder = new System.Windows.Forms.TextBox();
            this.btnImport = new System.Windows.Forms.Button();
            this.lblMissingFiles = new System.Windows.Forms.Label();
            this.btnInstall = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(610, 120);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(198, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // txtDestinationFolder
            // 
            this.txtDestinationFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDestinationFolder.Location = new System.Drawing.Point(120, 50);
            this.txtDestinationFolder.Name = "txtDestinationFolder";
            this.txtDestinationFolder.ReadOnly = true;
            this.txtDestinationFolder.Size = new System.Drawing.Size(471, 20);
            this.txtDestinationFolder.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(610, 14);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(198, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse 3D model files...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblDestFolder
            // 
            this.lblDestFolder.AutoSize = true;
            this.lblDestFolder.Location = new System.Drawing.Point(12, 53);
            this.lblDestFolder.Name = "lblDestFolder";
            this.lblDestFolder.Size = new System.Drawing.Size(92, 13);
            this.lblDestFolder.TabIndex = 3;
            this.lblDestFolder.Text = "Destination folder:";
            // 
            // lblSourceFile
            // 
            this.lblSourceFile.AutoSize = true;
            this.lblSourceFile.Location = new System.Drawing.Point(12, 19);
            this.lblSourceFile.Name = "lblSourceFile";
            this.lblSourceFile.Size = new System.Drawing.Size(71, 13);
            this.lblSourceFile.TabIndex = 4;
            this.lblSourceFile.Text = "Source file(s):";
            // 
            // txtSourceFile
            // 
            this.txtSourceFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSourceFile.Location = new System.Drawing.Point(120, 16);
            this.txtSourceFile.Name = "txtSourceFile";
            this.txtSourceFile.Size = new System.Drawing.Size(471, 20);
            this.txtSourceFile.TabIndex = 5;
            this.txtSourceFile.TextChanged += new System.EventHandler(this.anyField_TextChanged);
            // 
            // lblModelFolder
            // 
            this.lblModelFolder.AutoSize = true;
            this.lblModelFolder.Location = new System.Drawing.Point(12, 88);
            this.lblModelFolder.Name = "lblModelFolder";
            this.lblModelFolder.Size = new System.Drawing.Size(68, 13);
            this.lblModelFolder.TabIndex = 6;
            this.lblModelFolder.Text = "Model folder:";
            // 
            // txtModelFolder
            // 
            this.txtModelFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtModelFolder.Location = new System.Drawing.Point(120, 85);
            this.txtModelFolder.Name = "txtModelFolder";
            this.txtModelFolder.Size = new System.Drawing.Size(471, 20);
            this.txtModelFolder.TabIndex = 7;
            this.txtModelFolder.TextChanged += new System.EventHandler(this.anyField_TextChanged);
            // 
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Enabled = false;
            this.btnImport.Location = new System.Drawing.Point(610, 50);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(198, 57);
            this.btnImport.TabIndex = 8;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // lblMissingFiles
            // 
            this.lblMissingFiles.AutoSize = true;
            this.lblMissingFiles.ForeColor = System.Drawing.Color.Red;
            this.lblMissingFiles.Location = new System.Drawing.Point(12, 125);
            this.lblMissingFiles.Name = "lblMissingFiles";
            this.lblMissingFiles.Size = new System.Drawing.Size(392, 13);
            this.lblMissingFiles.TabIndex = 9;
            this.lblMissingFiles.Text = "Missing .dll files for import. Click Install button to install (Internet access i" +
    "s needed).";
            this.lblMissingFiles.Visible = false;
            // 
            // btnInstall
            // 
            this.btnInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInstall.Location = new System.Drawing.Point(490, 120);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new System.Drawing.Size(101, 23);
            this.btnInstall.TabIndex = 10;
            this.btnInstall.Text = "Install";
            this.btnInstall.UseVisualStyleBackColor = true;
            this.btnInstall.Visible = false;
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // ModelImportDialogue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(824, 155);
            this.Controls.Add(this.btnInstall);
            this.Controls.Add(this.lblMissingFiles);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtModelFolder);
            this.Controls.Add(this.lblModelFolder);
            this.Controls.Add(this.txtSourceFile);
            this.Controls.Add(this.lblSourceFile);
            this.Controls.Add(this.lblDestFolder);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtDestinationFolder);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1278, 211);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(811, 193);
            this.Name = "ModelImportDialogue";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Workpiece Importer";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }


}
