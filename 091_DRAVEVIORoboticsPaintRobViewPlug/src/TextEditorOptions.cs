/*
 * Plain holder for the text editor's tab, indent and formatting options; a new instance starts
 * with tab and indent size 2, tabs as spaces, and no auto format.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  public class TextEditorOptions
  {
    #region Constructor

    public TextEditorOptions()
    {
      TabSize = 2;

      IndentSize = 2;

      TabAsSpace = true;

      AutoFormat = false;
    }

    #endregion


    #region Properties

    public int TabSize { get; set; }

    public int IndentSize { get; set; }

    public bool TabAsSpace { get; set; }

    public bool AutoFormat { get; set; }

    #endregion
  }
}
