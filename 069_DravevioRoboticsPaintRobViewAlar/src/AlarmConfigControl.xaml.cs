/*
 * Code-behind for a WPF alarm configuration view. It keeps the selected alarm in the grid scrolled
 * into view and fills the column headers, the labels and the auto-acknowledge checkbox with
 * translated text.
 */
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    /// <summary>
    /// Interaction logic for AlarmConfigControl.xaml
    /// </summary>
    public partial class AlarmConfigControl : UserControl
    {
        public AlarmConfigControl()
        {
            InitializeComponent();

            // Make sure selected alarm is really visible
            dgvAlarms.SelectionChanged += DgvAlarms_SelectionChanged;
        }

        private void DgvAlarms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forces a layout pass first so that ScrollIntoView works against the rows as they now
            // stand; a cleared selection (null) skips the scroll.
            dgvAlarms.UpdateLayout();

            if (dgvAlarms.SelectedItem != null)
            {
                dgvAlarms.ScrollIntoView(dgvAlarms.SelectedItem);
            }
        }

        public void Translate()
        {
            // The assignments run inside BindableBase.BeginInvoke, whose dispatcher the plug-in
            // form sets in its constructor. The chkAutoAck tooltip is translated along with its
            // text.
            BindableBase.BeginInvoke(
                () =>
                    {
                        // Columns in Alarm list                        
                        colName.Header = Translation.GetString("textId1");
                        colSource.Header = Translation.GetString("textId2");
                        colTitle.Header = Translation.GetString("textId3");

                        // Controls in detailed edit panel Right side
                        lblSignalDesc.Text = Translation.GetString("textId4");
                        lblDescription.Content = Translation.GetString("textId5");
                        lblName.Content = Translation.GetString("textId6");
                        lblSeverity.Content = Translation.GetString("textId7");
                        lblSignal.Content = Translation.GetString("textId8");
                        lblSource.Content = Translation.GetString("textId9");
                        lblTitle.Content = Translation.GetString("textId10");
                        lblTriggerValue.Content = Translation.GetString("textId11");

                        lblNoAlarm.Content = Translation.GetString("textId41");
                        chkAutoAck.Content = Translation.GetString("textId44");
                        chkAutoAck.ToolTip = Translation.GetString("textId45");
                    });
        }
    }
}
