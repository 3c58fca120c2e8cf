/*
 * Working copy of all ShopFloor Editor settings for the settings dialog. The constructor loads
 * every section from the store once and wraps it in per-section view models or lists. The dialog's
 * controls bind to the properties, and the dialog later reads them back to save. The robot motion
 * data passed in goes only to the user motion data view model.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Collections.ObjectModel;

using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  public class SettingsDialogViewModel : BindableBase
  {
    #region Members

    private ShopFloorEditorSettings _settings;

    private string _moduleDirectoryRobot;
    private string _motionDataFileRobot;

    private TextEditorViewModel _textEditorVm;

    private RobtargetNameFormatViewModel _robtargetNameFormatVm;

    /// <summary>
    /// Brush colors use a plain List. Bead-data records and user move instructions use
    /// ObservableCollection, which raises collection-change events for bound views; the dialog's
    /// generation buttons rely on this when they refill the bead-data list.
    /// </summary>
    private List<BrushColorViewModel> _brushColorVmList;

    private ObservableCollection<BeadDataDefinitionRecordItemViewModel> _beadDataDefRecItemVmList;

    private UserMotionDataViewModel _userMotionDataVm;

    private ObservableCollection<UserMoveInstructionViewModel> _userMoveInstructionVmList;

    #endregion


    #region Constructor

    public SettingsDialogViewModel ( ShopFloorEditorSettings settings,
                                     RobotMotionData robotMotionData  )
    {
      _settings = settings;

      // Each load runs once, here; later edits live only in these fields and view models until the
      // dialog saves them.
      _moduleDirectoryRobot = _settings.LoadModuleDirectoryRobot();

      _motionDataFileRobot = _settings.LoadMotionDataFileRobot();

      _textEditorVm = new TextEditorViewModel( _settings.LoadTextEditorOptions() );

      _robtargetNameFormatVm = new RobtargetNameFormatViewModel( _settings.LoadRobtargetNameFormat() );

      _brushColorVmList = new List<BrushColorViewModel>();
      foreach ( BrushColor brushColor in _settings.LoadBrushColorDef().BrushColors )
      {
        _brushColorVmList.Add( new BrushColorViewModel( brushColor ) );
      }

      _beadDataDefRecItemVmList = new ObservableCollection<BeadDataDefinitionRecordItemViewModel>();
      foreach ( RecordItem recordItem in _settings.LoadBeadDataDef().RecordItems )
      {
        _beadDataDefRecItemVmList.Add( new BeadDataDefinitionRecordItemViewModel( recordItem ) );
      }
      
      // Unlike the other sections, this view model also receives the robot motion data passed to
      // the constructor.
      _userMotionDataVm = new UserMotionDataViewModel( _settings.LoadUserMotionData(), robotMotionData );

      _userMoveInstructionVmList = new ObservableCollection<UserMoveInstructionViewModel>();
      foreach ( Instruction userMoveInstruction in _settings.LoadUserMoveInstructions().Instructions )
      {
        _userMoveInstructionVmList.Add( new UserMoveInstructionViewModel( userMoveInstruction ) );
      }
    }

    #endregion


    #region Properties

    /// <summary>
    /// The setter only stores the value and raises no change notification; the same holds for
    /// MotionDataFileRobot.
    /// </summary>
    public string ModuleDirectoryRobot
    {
      get
      {
        return _moduleDirectoryRobot;
      }
      set
      {
        _moduleDirectoryRobot = value;
      }
    }

    public string MotionDataFileRobot
    {
      get
      {
        return _motionDataFileRobot;
      }
      set
      {
        _motionDataFileRobot = value;
      }
    }

    public TextEditorViewModel TextEditorVm
    {
      get
      {
        return _textEditorVm;
      }
    }

    public RobtargetNameFormatViewModel RobtargetNameFormatVm
    {
      get
      {
        return _robtargetNameFormatVm;
      }
    }

    public List<BrushColorViewModel> BrushColorVmList
    {
      get
      {
        return _brushColorVmList;
      }
    }

    /// <summary>
    /// Read-only property: callers change the contents of this one collection rather than replacing
    /// it, which keeps existing bindings attached.
    /// </summary>
    public ObservableCollection<BeadDataDefinitionRecordItemViewModel> BeadDataDefRecItemVmList
    {
      get
      {
        return _beadDataDefRecItemVmList;
      }
    }

    public UserMotionDataViewModel UserMotionDataVm
    {
      get
      {
        return _userMotionDataVm;
      }
    }

    public ObservableCollection<UserMoveInstructionViewModel> UserMoveInstructionVmList
    {
      get
      {
        return _userMoveInstructionVmList;
      }
    }

    #endregion
  }
}
