/*
 * Shows a modal message dialog and returns the user's choice. Every static Show overload fills in
 * defaults and calls the six-argument Show. That method builds the window and its MessageBox data
 * object, parents the window to the main window when one exists, and blocks until the dialog
 * closes. It then returns the popup's Result. The window also copies its text to the clipboard
 * and, once its native handle exists, removes its icon and close button.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
  /// <summary>
  /// Interaction logic for MessageBoxPopup.xaml
  /// </summary>
  public partial class MessageBoxPopup : Window
  {
    /// <summary>
    /// Get or set MessageBox.Result
    /// </summary>
    public MessageBox.Result Result { get; set; }

    /// <summary>
    /// Internal variable that contains handle to popup window.
    /// </summary>
    [ThreadStatic()]
    private static MessageBoxPopup _messageBox;

    /// <summary>
    /// Default constructor for MessageBoxPopup
    /// </summary>
    public MessageBoxPopup()
    {
      //This call is required by the designer.
      InitializeComponent();
    }

    /// <summary>
    /// Core overload that every other Show calls; it blocks the calling thread until the dialog
    /// closes.
    /// </summary>
    public static MessageBox.Result Show(string title, string message, string details, MessageBox.Button buttonOption, MessageBox.Image image, string helpLinkUrl = "")
    {
      // The field is ThreadStatic, so each thread keeps its own popup, and Result is read back
      // through a local reference after the dialog closes.
      _messageBox = new MessageBoxPopup();
      MessageBoxPopup popup = _messageBox;
      // The MessageBox receives the popup itself along with the texts, button set, image and help
      // link, and is set as the DataContext so the window's bindings read from it.
      MessageBox msgBox = new MessageBox(_messageBox, title, message, details, buttonOption, image, helpLinkUrl);
      _messageBox.DataContext = msgBox;
      // Ownership is set only when the main window exists and is not disposed; otherwise the
      // dialog opens with no owner.
      if (PluginAPI.RobView.Internals != null && PluginAPI.RobView.Internals.GUIInternal != null
          && PluginAPI.RobView.Internals.GUIInternal.MainWindow != null && !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed)
      {
        WindowInteropHelper wih = new WindowInteropHelper(_messageBox);
        // Assigning the native owner handle keeps the dialog tied to the main window, which a WPF
        // Owner property cannot do for a window known only by its handle.
        wih.Owner = PluginAPI.RobView.Internals.GUIInternal.MainWindow.Handle;
      }
      _messageBox.Activate();
      _messageBox.ShowDialog();
      // Result holds whatever was assigned while the dialog was open; if nothing set it, this
      // returns the default value of its type.
      return popup.Result;
    }

    public static MessageBox.Result Show(string message, string helpLinkUrl = "")
    {
      // Omitted arguments default to an empty title, empty details, Button.OK and Image.Default;
      // for example, Show("Saved") shows "Saved" with only an OK button.
      return Show("", message, "", MessageBox.Button.OK, MessageBox.Image.Default, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, string helpLinkUrl = "")
    {
      return Show(title, message, "", MessageBox.Button.OK, MessageBox.Image.Default, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, string details, string helpLinkUrl = "")
    {
      return Show(title, message, details, MessageBox.Button.OK, MessageBox.Image.Default, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, MessageBox.Button buttonOption, string helpLinkUrl = "")
    {
      return Show(title, message, "", buttonOption, MessageBox.Image.Default, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, string details, MessageBox.Button buttonOption, string helpLinkUrl = "")
    {
      return Show(title, message, details, buttonOption, MessageBox.Image.Default, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, MessageBox.Image image, string helpLinkUrl = "")
    {
      return Show(title, message, "", MessageBox.Button.OK, image, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, string details, MessageBox.Image image, string helpLinkUrl = "")
    {
      return Show(title, message, details, MessageBox.Button.OK, image, helpLinkUrl);
    }

    public static MessageBox.Result Show(string title, string message, MessageBox.Button buttonOption, MessageBox.Image image, string helpLinkUrl = "")
    {
      return Show(title, message, "", buttonOption, image, helpLinkUrl);
    }

    /// <summary>
    /// Event handler when clipboard is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void copyToClipBoard_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Message and details are joined by a newline, so empty details leave a trailing newline.
        System.Windows.Clipboard.SetText(message.Text + "\n" + details.Text);
      }
      catch (Exception exp)
      {
         // A clipboard failure is only logged as a warning, and the dialog stays open.
         DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage("MsgBox", "Failed to copy text to clip board, exception: " + exp.ToString());
      }
    }

    #region helpers
    /// <summary>
    /// This runs once the window has a native handle, so the helpers run after that handle exists.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      WindowHelper.RemoveIcon(this);
      WindowHelper.RemoveCloseButton(this);
    }
    #endregion
  } // end class MessageBoxPopup
}//namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
