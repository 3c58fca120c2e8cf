using System.Windows.Controls;
using Rsx = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for BeadDataDefinitionView.xaml
    /// </summary>
    public partial class BeadDataDefinitionView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeadDataDefinitionView"/> class.
        /// </summary>
        public BeadDataDefinitionView()
        {
            // Named elements used by Translate exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Translates all texts.
        /// </summary>
        public void Translate()
        {
            // Each header falls back to its English text when no translation is found for the key.
            tbBeadDataDefinitionParName.Text = Rsx.GetString("tbBeadDataDefinitionParName.Text", "Name");
            tbBeadDataDefinitionParType.Text = Rsx.GetString("tbBeadDataDefinitionParType.Text", "Type");
            tbBeadDataDefinitionParDisplayName.Text = Rsx.GetString("tbBeadDataDefinitionParDisplayName.Text", "DisplayName");
            tbBeadDataDefinitionParEditable.Text = Rsx.GetString("tbBeadDataDefinitionParEditable.Text", "Editable");
        }
    }
}
