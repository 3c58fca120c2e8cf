/*
 * User control with fixed caption labels for an item's details. Translate fills each label by a
 * translation key, passing an English text with each key.
 */
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// Interaction logic for DetailLcmItemControl.xaml
    /// </summary>
    public partial class DetailLcmItemControl : UserControl
    {
        public DetailLcmItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call after InitializeComponent, because the named labels exist only from then on.
        /// </summary>
        internal void Translate()
        {
            lblDetailedInfoHeader.Text = Translation.GetString("lblDetailedInfoHeader", "Detailed Information");
            lblMachine.Text = Translation.GetString("lblMachine", "on machine:");
            lblcreated.Text = Translation.GetString("lblcreated", "created:");
            lbllastUpdate.Text = Translation.GetString("lbllastUpdate", "last updated:");
            lblLimit.Text = Translation.GetString("lblLimit", "limit:");
            lblCurrValue.Text = Translation.GetString("lblCurrValue", "current value:");
            lblSamples.Text = Translation.GetString("lblSamples", "samples:");
        }
    }
}
