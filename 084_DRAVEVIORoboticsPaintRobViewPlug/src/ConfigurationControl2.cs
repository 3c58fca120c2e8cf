namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

    /// <summary>
    /// Administration panel of the add-a-color editor: one check box per cavity and mapping kind
    /// (valve mapping, clean by color, fill by color). Checking creates the mapping file, clearing
    /// deletes it; the mapping files then report the change to the form.
    /// </summary>
    public class ConfigurationControl2 : UserControl
    {
        private static readonly CavityMaterialMapType[] MapTypes =
        {
            CavityMaterialMapType.ValveMapping, CavityMaterialMapType.CleanByColor, CavityMaterialMapType.FillByColor
        };

        private readonly FlowLayoutPanel _panel;
        private IMappingFiles _mappingFiles;
        private bool _binding;

        public ConfigurationControl2()
        {
            _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, FlowDirection = FlowDirection.LeftToRight };
            Controls.Add(_panel);
        }

        internal void Databind(IMappingFiles mappingFiles, IPaint paint)
        {
            _binding = true;
            _mappingFiles = mappingFiles;
            _panel.Controls.Clear();
            if (mappingFiles != null && paint != null && paint.MaterialChange != null)
            {
                foreach (ICavity cavity in paint.MaterialChange.Cavities)
                {
                    foreach (var map in MapTypes)
                    {
                        var box = new CheckBox
                        {
                            AutoSize = true,
                            Text = cavity.Name + Translation.GetString(AddAColorTableFactory.GetMaterialMapType(map).Trim(), AddAColorTableFactory.GetMaterialMapType(map)),
                            Checked = mappingFiles.Exist(cavity, map),
                            Tag = new CavityAndMap(cavity, map)
                        };
                        box.CheckedChanged += Box_CheckedChanged;
                        _panel.Controls.Add(box);
                    }
                }
            }
            _binding = false;
        }

        private void Box_CheckedChanged(object sender, System.EventArgs e)
        {
            var box = (CheckBox)sender;
            var cavityAndMap = (CavityAndMap)box.Tag;
            if (_binding || _mappingFiles == null)
            {
                return;
            }
            if (box.Checked)
            {
                _mappingFiles.CreateMappingFile(cavityAndMap.cavity, cavityAndMap.cavityMaterialMapType);
            }
            else
            {
                _mappingFiles.DeleteMappingFile(cavityAndMap.cavity, cavityAndMap.cavityMaterialMapType);
            }
        }
    }
}
