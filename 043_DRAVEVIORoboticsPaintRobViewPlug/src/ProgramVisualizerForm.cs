using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System;
using System.IO;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer {
    /// <summary>
    /// Shows a program of the selected machine in the 3D scene, on the workpiece model the model
    /// mapping (ModelMapping.xml in the plug-in's data folder) gives its module.
    /// </summary>
    [PluginInfo("Program Visualizer", "Editors", "programVisualizer24.png", null, Vendors.OEM)]
    public class ProgramVisualizerForm : PluginBase {

        private IMachineSelector _machineSelector;
        private ModelMapping _modelMapping;
        private IModule _module;
        internal ToolStripComboBox cbPrograms = new ToolStripComboBox();
        internal Scene.Scene Scene = new Scene.Scene();
        internal RapidProgram Program;
        internal Workpiece Workpiece;

        public ProgramVisualizerForm() {
            ToolStripButton btnModelMapping = new ToolStripButton("Model mapping...");
            btnModelMapping.Click += (s, e) => ShowModelMapping();
            ToolStrip toolStrip = new ToolStrip(new ToolStripLabel("Program:"), cbPrograms, btnModelMapping);
            cbPrograms.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPrograms.SelectedIndexChanged += (s, e) => ShowProgram(cbPrograms.SelectedItem as IModule);
            Scene.Dock = DockStyle.Fill;
            Controls.Add(Scene);
            Controls.Add(toolStrip);
        }

        internal string MappingPath {
            get { return Path.Combine(PluginDataPath, "ModelMapping.xml"); }
        }

        protected override void OnPluginInit() {
            _modelMapping = ModelMapping.Deserialize(MappingPath) ?? new ModelMapping();
            if (API.PlantStructure != null) {
                _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
                _machineSelector.SelectedChangedEvent += (s, e) => ShowPrograms(e.Machine);
                ShowPrograms(_machineSelector.Selected);
            }
        }

        /// <summary>
        /// Lists the modules of the machine's paint process.
        /// </summary>
        internal void ShowPrograms(IMachine machine) {
            IPaint paint = machine != null ? machine.GetProcess<IPaint>() : null;
            this.BeginInvokeCheckDisposed(() => {
                cbPrograms.Items.Clear();
                if (paint != null && paint.Modules != null) {
                    foreach (IModule module in paint.Modules) {
                        cbPrograms.Items.Add(module);
                    }
                }
            });
        }

        /// <summary>
        /// Loads the module's file from the replica into the scene and puts its workpiece under it.
        /// </summary>
        internal void ShowProgram(IModule module) {
            _module = module;
            if (module == null) {
                return;
            }
            if (Program == null) {
                // The program's markers load from the scene's content, made with the shown scene.
                Program = new RapidProgram(Scene) { Visible = true };
                Workpiece = new Workpiece(Scene) { Visible = true };
                Scene.AddDrawableComponent(Workpiece);
                Scene.AddDrawableComponent(Program);
            }
            Program.Load(module.File.CreateTempFile());
            Workpiece.UnLoad();
            ModelMappingData mapping = _modelMapping.GetMappingDataFromFileName(module.File.Name);
            if (mapping != null && !string.IsNullOrEmpty(mapping.AssetName)) {
                Workpiece.UpdateMapping(mapping);
                try {
                    Workpiece.Load(mapping.AssetName);
                } catch (Exception ex) {
                    Logger.Internal.LogException(ex);
                }
            }
            Scene.Center = Program.ProgramCenter;
            Scene.Refresh();
        }

        private void ShowModelMapping() {
            Directory.CreateDirectory(PluginDataPath);
            using (ModelMappingGUI gui = new ModelMappingGUI(_modelMapping, MappingPath)) {
                gui.ShowDialog(this);
            }
            ShowProgram(_module);
        }
    }
}
