/*
 * WPF user control with no behaviour beyond loading its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology
{
    /// <summary>
    /// Interaction logic for VersionInfo.xaml
    /// </summary>
    public partial class VersionInfo : UserControl
    {
        public VersionInfo()
        {
            // Must run first so the markup's elements exist.
            InitializeComponent();
        }
    }
}
