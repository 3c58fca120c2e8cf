using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
  /// <summary>
  /// The content of one MessageBoxPopup (its DataContext): title, texts, the buttons offered and
  /// the image. It fills the popup's named parts and adds one button per answer; a click stores
  /// the answer in the popup's Result and closes it.
  /// </summary>
  public class MessageBox
  {
    public enum Button
    {
      OK,
      YesNo
    }

    public enum Image
    {
      Default,
      Information,
      Ok,
      Question,
      Warning,
      Error
    }

    public enum Result
    {
      None,
      OK,
      Yes,
      No
    }

    private readonly MessageBoxPopup _popup;

    public MessageBox(Window owner, string title, string message, string details, Button buttonOption, Image image, string helpLinkUrl)
    {
      _popup = owner as MessageBoxPopup;
      Title = title;
      Message = message;
      Details = details;
      ButtonOption = buttonOption;
      MessageImage = image;
      HelpLinkUrl = helpLinkUrl;
      if (_popup == null)
        return;

      _popup.Title = title;
      _popup.SizeToContent = SizeToContent.WidthAndHeight;
      _popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      _popup.message.Text = message;
      _popup.details.Text = details;
      _popup.details.Visibility = string.IsNullOrEmpty(details) ? Visibility.Collapsed : Visibility.Visible;
      _popup.copyToClipBoard.Header = "Copy";
      _popup.helpButton.Content = "Help";
      _popup.helpButton.Visibility = string.IsNullOrEmpty(helpLinkUrl) ? Visibility.Collapsed : Visibility.Visible;
      _popup.helpButton.Click += (s, e) => Process.Start(helpLinkUrl);

      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
      Grid.SetRow(buttons, 2);
      if (buttonOption == Button.YesNo)
      {
        buttons.Children.Add(CreateButton("Yes", Result.Yes));
        buttons.Children.Add(CreateButton("No", Result.No));
      }
      else
      {
        buttons.Children.Add(CreateButton("OK", Result.OK));
      }
      _popup.mainGrid.Children.Add(buttons);
    }

    public string Title { get; private set; }
    public string Message { get; private set; }
    public string Details { get; private set; }
    public Button ButtonOption { get; private set; }
    public Image MessageImage { get; private set; }
    public string HelpLinkUrl { get; private set; }

    private System.Windows.Controls.Button CreateButton(string text, Result result)
    {
      var button = new System.Windows.Controls.Button { Content = text, MinWidth = 75, Margin = new Thickness(5) };
      button.Click += (s, e) =>
      {
        _popup.Result = result;
        _popup.Close();
      };
      return button;
    }
  }

  /// <summary>
  /// Window chrome changes the popup makes once its handle exists: no icon, no close button.
  /// </summary>
  internal static class WindowHelper
  {
    private const int GWL_STYLE = -16;
    private const int GWL_EXSTYLE = -20;
    private const int WS_SYSMENU = 0x80000;
    private const int WS_EX_DLGMODALFRAME = 0x0001;

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int GetWindowLong(System.IntPtr hwnd, int index);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int SetWindowLong(System.IntPtr hwnd, int index, int newStyle);

    public static void RemoveIcon(Window window)
    {
      System.IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
      SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
    }

    public static void RemoveCloseButton(Window window)
    {
      System.IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
      SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
    }
  }
}
