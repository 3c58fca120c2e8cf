/*
 * User control for the text editor settings tab. Translate relabels its tab-and-indent group box
 * and four field labels, each looked up by a key named after the control and property, with the
 * English text as the second argument. The settings dialog calls it from its own Translate, so it
 * runs inside that dialog's BeginInvoke delegate.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  /// <summary>
  /// Interaction logic for TextEditorView.xaml
  /// </summary>
  public partial class TextEditorView : UserControl
  {
    public TextEditorView()
    {
      InitializeComponent();
    }

    #region Public methods

    public void Translate ()
    {
      this.gbTextEditorParTabAndIndent.Header = Translation.GetString( "gbTextEditorParTabAndIndent.Header",
                                                            "Tab and indent" );
      this.lblTextEditorParTabSize.Content = Translation.GetString( "lblTextEditorParTabSize.Content",
                                                            "Tab size:" );
      this.lblTextEditorParIndentSize.Content = Translation.GetString( "lblTextEditorParIndentSize.Content",
                                                            "Indent size:" );
      this.lblTextEditorParTabAsSpace.Content = Translation.GetString( "lblTextEditorParTabAsSpace.Content",
                                                            "Tab as space:" );
      this.lblTextEditorParAutoFormat.Content = Translation.GetString( "lblTextEditorParAutoFormat.Content",
                                                            "Auto format:" );
    }

    #endregion
}
}
