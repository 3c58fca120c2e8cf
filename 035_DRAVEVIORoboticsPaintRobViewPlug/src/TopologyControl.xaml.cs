/*
 * WPF user control whose content comes entirely from its paired XAML markup.
 */
using Microsoft.Win32;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology
{
    /// <summary>
    /// Interaction logic for TopologyControl.xaml
    /// </summary>
    public partial class TopologyControl : UserControl
    {

        public TopologyControl()
        {
            // Builds the markup's elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
