/*
 * Asks the user for a mirror plane and returns it through Plane once OK is clicked. The XZ and YZ
 * buttons' Checked handlers write the choice into one field, so Plane holds the plane of the last
 * button checked.
 */
using System.Windows;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class MirrorDialog : Window
    {
        /// <summary>
        /// Until either Checked handler runs, this holds the enum's default value; OK returns true
        /// whatever value it holds.
        /// </summary>
        private MirrorPlane _plane;

        public MirrorDialog()
        {
            this.InitializeComponent();
        }

        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("wMirrorCaption");
                this.gbParameters.Header = Translation.GetString("gbParameters");
                this.lblPlane.Content = Translation.GetString("lblPlane");
                this.btnOK.Content = Translation.GetString("btnOK");
                this.btnCancel.Content = Translation.GetString("btnCancel");
            });
        }

        public MirrorPlane Plane
        {
            get { return _plane; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnXZ_Checked(object sender, RoutedEventArgs e)
        {
            _plane = MirrorPlane.XZ;
        }

        private void btnYZ_Checked(object sender, RoutedEventArgs e)
        {
            _plane = MirrorPlane.YZ;
        }
    }
}
