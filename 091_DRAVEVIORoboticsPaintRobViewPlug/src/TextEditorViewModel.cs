/*
 * Editable copy of the text editor options for the settings dialog. The constructor copies each of
 * the four values into a new TextEditorOptions, so edits change that copy and not the loaded
 * object, and the dialog saves the copy on OK. A property added to TextEditorOptions has to be
 * copied here too, or it falls back to its default.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  public class TextEditorViewModel
  {
    #region Properties

    internal TextEditorOptions TextEditorOptions { get; private set; }

    #endregion


    #region Constructor

    public TextEditorViewModel ( TextEditorOptions textEditorOptions )
    {
      TextEditorOptions = new TextEditorOptions();
      TextEditorOptions.TabSize = textEditorOptions.TabSize;
      TextEditorOptions.IndentSize = textEditorOptions.IndentSize;
      TextEditorOptions.TabAsSpace = textEditorOptions.TabAsSpace;
      TextEditorOptions.AutoFormat = textEditorOptions.AutoFormat;
    }

    #endregion

    /// <summary>
    /// The four public properties read and write the copy directly and raise no change
    /// notification.
    /// </summary>
    public int TabSize
    {
      get
      {
        return TextEditorOptions.TabSize;
      }
      set
      {
        TextEditorOptions.TabSize = value;
      }
    }

    public int IndentSize
    {
      get
      {
        return TextEditorOptions.IndentSize;
      }
      set
      {
        TextEditorOptions.IndentSize = value;
      }
    }

    public bool TabAsSpace
    {
      get
      {
        return TextEditorOptions.TabAsSpace;
      }
      set
      {
        TextEditorOptions.TabAsSpace = value;
      }
    }

    public bool AutoFormat
    {
      get
      {
        return TextEditorOptions.AutoFormat;
      }
      set
      {
        TextEditorOptions.AutoFormat = value;
      }
    }
  }
}
