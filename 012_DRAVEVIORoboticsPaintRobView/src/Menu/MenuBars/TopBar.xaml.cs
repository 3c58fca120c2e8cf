using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars
{
   /// <summary>
   /// The bar at the top of the main window: back and forward navigation, the latest event log
   /// entry and the plug-ins' status icons, ordered by their index.
   /// </summary>
   public partial class TopBar : UserControl
   {
      private readonly Dictionary<TopBarStatusIcon, int> _icons = new Dictionary<TopBarStatusIcon, int>();

      public TopBar()
      {
         InitializeComponent();
      }

      /// <summary>
      /// The status icons on the bar, with the index each was added at.
      /// </summary>
      internal Dictionary<TopBarStatusIcon, int> Icons
      {
         get { return _icons; }
      }

      internal void AddStatusIcon(TopBarStatusIcon icon, int index)
      {
         _icons[icon] = index;
         OrganizeIcons();
      }

      internal void RemoveStatusIcon(ITopBarStatusIcon icon)
      {
         TopBarStatusIcon statusIcon = icon as TopBarStatusIcon;
         if (statusIcon == null || !_icons.Remove(statusIcon))
            return;
         iconPanel.Children.Remove(statusIcon.Canvas);
      }

      /// <summary>
      /// Places the icons left to right by index; icons with the same index keep the order they
      /// were added in.
      /// </summary>
      internal void OrganizeIcons()
      {
         iconPanel.Children.Clear();
         foreach (var icon in _icons.OrderBy(i => i.Value).Select(i => i.Key))
         {
            if (icon.Canvas.Parent is Panel)
               ((Panel)icon.Canvas.Parent).Children.Remove(icon.Canvas);
            iconPanel.Children.Add(icon.Canvas);
         }
      }

      internal void HideIconPopups()
      {
         foreach (var icon in _icons.Keys)
            icon.HidePopup();
      }

      internal void AddEventLogEntry(string message, Severity severity)
      {
         eventLogField.Text = message;
         switch (severity)
         {
            case Severity.Error:
               eventLogField.Foreground = Brushes.DarkRed;
               break;
            case Severity.Warning:
               eventLogField.Foreground = Brushes.DarkOrange;
               break;
            default:
               eventLogField.Foreground = Brushes.Black;
               break;
         }
      }

      internal void ClearEventLogField()
      {
         eventLogField.Text = string.Empty;
      }

      private void navigateBackButton_Click(object sender, RoutedEventArgs e)
      {
         MainForm.theApp.NavigateBackward();
      }

      private void navigateForwardButton_Click(object sender, RoutedEventArgs e)
      {
         MainForm.theApp.NavigateForward();
      }
   }
}
