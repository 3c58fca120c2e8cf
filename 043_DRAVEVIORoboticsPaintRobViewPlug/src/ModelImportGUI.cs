using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer {
    /// <summary>
    /// Imports a workpiece model (.fbx or .x) into the Content folder beside the program, as the
    /// .xnb asset the model mapping names, through the content compiler.
    /// </summary>
    public class ModelImportGUI : Form {

        OpenFileDialog _openFileDlg = new OpenFileDialog();
        TextBox txtModelFile = new TextBox();
        Button btnBrowse = new Button();
        Button btnImport = new Button();

        public ModelImportGUI() {
            Text = "Import Workpiece model";
            Width = 500;
            Height = 120;
            txtModelFile.SetBounds(10, 12, 370, 20);
            btnBrowse.SetBounds(390, 10, 80, 24);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Text = "...";
            btnImport.SetBounds(390, 45, 80, 24);
            btnImport.Name = "btnImport";
            btnImport.Text = "Import";
            Controls.AddRange(new Control[] { txtModelFile, btnBrowse, btnImport });

            _openFileDlg.CheckFileExists = true;
            _openFileDlg.Filter = "3D model(*.FBX;*.X)|*.FBX;*.X|All files (*.*)|*.*";
            btnBrowse.Click += (s, e) => {
                if (_openFileDlg.ShowDialog(this) == DialogResult.OK) {
                    txtModelFile.Text = _openFileDlg.FileName;
                }
            };
            btnImport.Click += (s, e) => {
                string error = Import(txtModelFile.Text);
                if (error == null) {
                    Close();
                } else {
                    MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
        }

        /// <summary>
        /// The folder the imported assets go to; the mapping dialog names them relative to
        /// Content.
        /// </summary>
        public static string ModelFolder {
            get { return Path.Combine(PluginAPI.RobView.API.TargetPath, "Content", "WorkPieces"); }
        }

        /// <summary>
        /// Compiles the model file; null when it worked, else the reason.
        /// </summary>
        public string Import(string modelFile) {
            if (!File.Exists(modelFile)) {
                return Translation.GetString("Failed to import file. ") + modelFile;
            }
            try {
                Directory.CreateDirectory(ModelFolder);
                string error = new ContentCompiler.ContentCompiler().Compile(modelFile, Path.GetFileNameWithoutExtension(modelFile),
                    ModelFolder, Assembly.GetAssembly(GetType()));
                return string.IsNullOrEmpty(error) ? null : error;
            } catch (Exception ex) {
                Logger.Internal.LogException(ex);
                return ex.Message;
            }
        }
    }
}
