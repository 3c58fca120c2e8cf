using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// The Shop Floor Editor page: the scene with the programs opened from the selected machine's
    /// replica (OpenProgramsDialog), their DrawableController (undo/redo of the views' commands),
    /// the settings (SFE_Settings.xml in the plug-in's data folder) and saving back to the replica.
    /// </summary>
    [PluginInfo("Shop Floor Editor", "Editors", "ShopFloorEditor24.png", null, Vendors.OEM)]
    [UASFunction("EditMotionPath", "Allow user to edit motion paths (targets, speed, zone, tool, work object).")]
    [UASFunction("EditProcessData", "Allow user to edit process data (brushes, bead data, dispense arguments).")]
    public class ShopFloorEditorForm : PluginBase
    {
        /// <summary>The UAS functions, read again when the user changes.</summary>
        internal static bool UAS_EditMotionPath = true;
        internal static bool UAS_EditProcessData = true;

        private IMachineSelector _machineSelector;
        private IMachine _machine;
        private RobotMotionData _robotMotionData;
        private readonly Dictionary<RapidProgram, IFile> _files = new Dictionary<RapidProgram, IFile>();
        internal readonly SFE_Scene.Scene Scene = new SFE_Scene.Scene();
        internal readonly DrawableController Controller;
        internal readonly ToolStripButton btnOpen = new ToolStripButton("Open...", Properties.Resources.OpenRobot48);
        internal readonly ToolStripButton btnSave = new ToolStripButton("Save", Properties.Resources.SaveRobot48);
        internal readonly ToolStripButton btnUndo = new ToolStripButton("Undo", Properties.Resources.undo);
        internal readonly ToolStripButton btnRedo = new ToolStripButton("Redo", Properties.Resources.redo);
        internal readonly ToolStripButton btnSettings = new ToolStripButton("Settings...", Properties.Resources.Preferences48);
        internal readonly Panel pnlInstructionEditor = new Panel { Dock = DockStyle.Right, Width = 360, AutoScroll = true };
        internal readonly MoveInstructionView MoveInstructionView = new MoveInstructionView { Dock = DockStyle.Top };
        internal readonly SetBrushInstructionView SetBrushInstructionView = new SetBrushInstructionView { Dock = DockStyle.Top };
        internal readonly DispenseInstructionView DispenseInstructionView = new DispenseInstructionView { Dock = DockStyle.Top };
        internal readonly MultipleSetBrushInstructionsView MultipleSetBrushInstructionsView = new MultipleSetBrushInstructionsView { Dock = DockStyle.Top };
        internal readonly MultipleDispenseInstructionsView MultipleDispenseInstructionsView = new MultipleDispenseInstructionsView { Dock = DockStyle.Top };
        internal readonly MultipleMoveInstructionsView MultipleMoveInstructionsView = new MultipleMoveInstructionsView { Dock = DockStyle.Top };
        /// <summary>The tool model drawn at the selected target.</summary>
        internal readonly ToolComponent Tool;

        public ShopFloorEditorForm()
        {
            Controller = new DrawableController(Scene);
            Controller.SelectionComponent = new SelectionComponent(Scene, Scene.Input, Controller);
            Scene.AddComponent(Controller.SelectionComponent);
            Tool = new ToolComponent(Scene, Controller, new ToolModelData());
            Scene.AddComponent(Tool);
            Controller.ModelUpdated += (s, e) => UpdateButtons();
            MoveInstructionView.SetController(Controller, this);
            SetBrushInstructionView.SetController(Controller, this);
            DispenseInstructionView.SetController(Controller, this);
            MultipleSetBrushInstructionsView.SetController(Controller, this);
            MultipleDispenseInstructionsView.SetController(Controller, this);
            MultipleMoveInstructionsView.SetController(Controller, this);
            pnlInstructionEditor.Controls.Add(MultipleMoveInstructionsView);
            pnlInstructionEditor.Controls.Add(MultipleSetBrushInstructionsView);
            pnlInstructionEditor.Controls.Add(MultipleDispenseInstructionsView);
            pnlInstructionEditor.Controls.Add(DispenseInstructionView);
            pnlInstructionEditor.Controls.Add(SetBrushInstructionView);
            pnlInstructionEditor.Controls.Add(MoveInstructionView);
            btnOpen.Click += (s, e) => ShowOpenPrograms();
            btnSave.Click += (s, e) => SaveProgram(Controller.RapidProgram);
            btnUndo.Click += (s, e) => Controller.Undo();
            btnRedo.Click += (s, e) => Controller.Redo();
            btnSettings.Click += (s, e) => ShowSettings();
            Scene.Dock = DockStyle.Fill;
            Controls.Add(Scene);
            Controls.Add(pnlInstructionEditor);
            Controls.Add(new ToolStrip(btnOpen, btnSave, new ToolStripSeparator(), btnUndo, btnRedo, new ToolStripSeparator(), btnSettings));
            using (Graphics graphics = CreateGraphics())
            {
                DpiFactor = graphics.DpiX / 96f;
            }
            UpdateButtons();
        }

        #region What the views and dialogs read

        /// <summary>Screen DPI over the 96 DPI the views were laid out for.</summary>
        internal float DpiFactor { get; private set; }

        internal ShopFloorEditorSettings Settings { get; private set; }

        internal BeadDataDefinition BeadDataDef
        {
            get { return Settings.LoadBeadDataDef() ?? new BeadDataDefinition(true); }
        }

        /// <summary>The robot's system file of global motion data (settings' MotionDataFileRobot).</summary>
        internal RobotMotionData RobotMotionData
        {
            get
            {
                if (_robotMotionData == null)
                {
                    IReplica replica = Replica;
                    string file = Settings.LoadMotionDataFileRobot();
                    _robotMotionData = new RobotMotionData(replica != null && !string.IsNullOrEmpty(file) ? replica.CreateFileObject(file) : null);
                }
                return _robotMotionData;
            }
        }

        internal string ModuleInitialDirectory
        {
            get { return Settings.LoadModuleInitialDirectory(); }
            set { Settings.SaveModuleInitialDirectory(value); }
        }

        internal string ImageInitialDirectory
        {
            get { return Settings.LoadImageInitialDirectory(); }
            set { Settings.SaveImageInitialDirectory(value); }
        }

        /// <summary>The user's own content (models, images) in the plug-in's data folder.</summary>
        internal string UserDataContentPath()
        {
            return Path.Combine(PluginDataPath, "Content");
        }

        /// <summary>The picture of a tool model: its .png beside the asset in the user's or the program's content.</summary>
        internal Image FindImage(string assetName, bool userData)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            string root = userData ? UserDataContentPath() : Path.Combine(PluginAPI.RobView.API.TargetPath, "Content");
            string file = Path.Combine(root, assetName + ".png");
            return File.Exists(file) ? Image.FromFile(file) : null;
        }

        internal void SetMoveInstructionEditorAutoScrollMinSize(Size size)
        {
            pnlInstructionEditor.AutoScrollMinSize = size;
        }

        internal void SetMultipleMoveInstructionsEditorAutoScrollMinSize(Size size)
        {
            pnlInstructionEditor.AutoScrollMinSize = size;
        }

        #endregion

        private IReplica Replica
        {
            get { return _machine != null && _machine.Controller != null ? _machine.Controller.Replica : null; }
        }

        /// <summary>Runs on a pool thread (PluginBase.InitPlugin): the tree and text view are made on the page's UI thread.</summary>
        protected override void OnPluginInit()
        {
            InitEditor();
            this.BeginInvokeCheckDisposed(HostTreeAndText);
        }

        /// <summary>The settings, the user's functions and the machine whose replica programs open from.</summary>
        internal void InitEditor()
        {
            Settings = new ShopFloorEditorSettings(PluginDataPath);
            UpdatePluginUAS();
            if (API.PlantStructure != null)
            {
                _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
                _machineSelector.SelectedChangedEvent += (s, e) => SelectMachine(e.Machine);
                SelectMachine(_machineSelector.Selected);
            }
        }

        /// <summary>The module's text under the scene, then the module tree beside it.</summary>
        private void HostTreeAndText()
        {
            ModuleTextViewer text = new ModuleTextViewer { Dock = DockStyle.Bottom, Height = 200 };
            text.SetController(Controller);
            Controls.Add(text);
            Controls.SetChildIndex(Scene, 0);
            HostTree();
        }

        /// <summary>The module tree (WPF, which needs the UI thread; it does not run under Mono).</summary>
        private void HostTree()
        {
            ModuleTreeView tree = new ModuleTreeView { DataContext = new ModuleTreeViewViewModel(Controller, Settings) };
            Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Left, Width = 260, Child = tree });
            Controls.SetChildIndex(Scene, 0);
        }

        protected override void UpdatePluginUAS()
        {
            UAS_EditMotionPath = API.UAS.GetAccessLevel(Plugin, "EditMotionPath") == AccessLevel.FullAccess;
            UAS_EditProcessData = API.UAS.GetAccessLevel(Plugin, "EditProcessData") == AccessLevel.FullAccess;
            this.BeginInvokeCheckDisposed(() =>
            {
                MoveInstructionView.UpdateUAS();
                SetBrushInstructionView.UpdateUAS();
                DispenseInstructionView.UpdateUAS();
                MultipleSetBrushInstructionsView.UpdateUAS();
                MultipleDispenseInstructionsView.UpdateUAS();
                MultipleMoveInstructionsView.UpdateUAS();
                UpdateButtons();
            });
        }

        internal void SelectMachine(IMachine machine)
        {
            _machine = machine;
            _robotMotionData = null;
            this.BeginInvokeCheckDisposed(UpdateButtons);
        }

        private void ShowOpenPrograms()
        {
            using (OpenProgramsDialog dialog = new OpenProgramsDialog())
            {
                dialog.Databind(Replica, Settings.LoadModuleDirectoryRobot());
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (IFile file in dialog.SelectedFiles)
                    {
                        OpenProgram(file);
                    }
                }
            }
        }

        /// <summary>Loads the replica's file into the editor and shows it in the scene.</summary>
        internal RapidProgram OpenProgram(IFile file)
        {
            Document document = new Document();
            if (!document.Load(file.CreateTempFile()))
            {
                return null;
            }
            RapidProgram program = Controller.AddRapidProgram(document);
            _files[program] = file;
            Scene.AddComponent(program);
            Vector3Bounds(program);
            return program;
        }

        /// <summary>Writes the program's text back to its file in the replica.</summary>
        internal bool SaveProgram(RapidProgram program)
        {
            IFile file;
            if (program == null || !_files.TryGetValue(program, out file) || !program.Document.Save(file.GetPathToTempFile()))
            {
                return false;
            }
            file.SaveTempFile();
            return true;
        }

        private void Vector3Bounds(RapidProgram program)
        {
            List<Microsoft.Xna.Framework.Vector3> points = program.GetRobTargets().Select(t => t.Position).ToList();
            if (points.Any())
            {
                Scene.SetBounds(new Microsoft.Xna.Framework.Vector3(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                    new Microsoft.Xna.Framework.Vector3(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
            }
            Scene.Refresh();
        }

        private void ShowSettings()
        {
            SettingsDialog dialog = new SettingsDialog(Settings);
            dialog.Databind(new SettingsDialogViewModel(Settings, RobotMotionData));
            dialog.Translate();
            dialog.ShowDialog();
        }

        private void UpdateButtons()
        {
            btnOpen.Enabled = Replica != null;
            btnSave.Enabled = Controller.RapidProgram != null && (UAS_EditMotionPath || UAS_EditProcessData);
            btnUndo.Enabled = Controller.CanUndo;
            btnRedo.Enabled = Controller.CanRedo;
        }
    }
}
