using System;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Shop Floor Editor (SFE) Plugin configuration class
    /// </summary>
    public class ShopFloorEditorCfg
    {
        #region Variables
        /// <summary>
        /// Every field is exposed through a public read/write property, so each one is written to
        /// and read back from the settings XML.
        /// </summary>
        RobotToolData _toolData;
        RobtargetNameFormat _robtargetNameFormat;
        /// <summary>
        /// The three local dialog folders default to the user's Personal (Documents) folder. Each
        /// field is evaluated separately, so changing one default does not affect the others.
        /// </summary>
        string _modelInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        string _moduleInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        string _imageInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Controller-side paths use forward slashes and a leading slash because they address the
        /// robot's file system, not a Windows path. Do not build them with Path.Combine.
        /// </summary>
        string _moduleDirectoryRobot = "/programs";
        /// <summary>
        /// This is the default controller file opened when editing speed data. Like the module
        /// folder, it is stored verbatim and is not validated here.
        /// </summary>
        string _motionDataFileRobot = "/robdata/robdata.sys";
        /// <summary>
        /// Check buttons have no initializer, so a settings file that lacks them leaves them null.
        /// </summary>
        CheckButtons _checkButtons;
        BeadDataDefinition _beadDataDef;
        TextEditorOptions _textEditorOptions;
        BrushColorDefinition _brushColorDef;
        UserMotionData _userMotionData;
        UserMoveInstructions _userMoveInstructions;
        #endregion
        #region Constructor
        /// <summary>
        /// A new configuration, and one read from a file that lacks a section, has tool data,
        /// target name format, editor options, the default bead data and brush colours and empty
        /// user motion data and move instructions; only check buttons stay null until saved.
        /// </summary>
        public ShopFloorEditorCfg()
        {
            _toolData = new RobotToolData();
            _robtargetNameFormat = new RobtargetNameFormat();
            _textEditorOptions = new TextEditorOptions();
            _beadDataDef = new BeadDataDefinition(true);
            _brushColorDef = new BrushColorDefinition(true);
            _userMotionData = new UserMotionData();
            _userMoveInstructions = new UserMoveInstructions();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Tool Data
        /// </summary>
        public RobotToolData ToolData
        {
            get { return _toolData; }
            set { _toolData = value; }
        }
        /// <summary>
        /// Robtarget name format
        /// </summary>
        public RobtargetNameFormat RobtargetNameFormat
        {
            get { return _robtargetNameFormat; }
            set { _robtargetNameFormat = value; }
        }
        /// <summary>
        /// Model/Layout initial directory
        /// </summary>
        public string ModelInitialDirectory
        {
            get { return _modelInitialDirectory; }
            set { _modelInitialDirectory = value; }
        }
        /// <summary>
        /// Module initial directory
        /// </summary>
        public string ModuleInitialDirectory
        {
            get { return _moduleInitialDirectory; }
            set { _moduleInitialDirectory = value; }
        }
        /// <summary>
        /// Image and VRML initial directory
        /// </summary>
        public string ImageInitialDirectory
        {
            get { return _imageInitialDirectory; }
            set { _imageInitialDirectory = value; }
        }
        /// <summary>
        /// Module directory on robot controller.
        /// </summary>
        public string ModuleDirectoryRobot
        {
            get { return _moduleDirectoryRobot; }
            set { _moduleDirectoryRobot = value; }
        }
        /// <summary>
        /// Motion data file controller for editing speed data 
        /// </summary>
        public string MotionDataFileRobot
        {
            get { return _motionDataFileRobot; }
            set { _motionDataFileRobot = value; }
        }
        /// <summary>
        /// Check buttons
        /// </summary>
        public CheckButtons CheckButtons
        {
            get { return _checkButtons; }
            set { _checkButtons = value; }
        }
        /// <summary>
        /// Bead Data definition
        /// </summary>
        public BeadDataDefinition BeadDataDef
        {
            get { return _beadDataDef; }
            set { _beadDataDef = value; }
        }
        /// <summary>
        /// Text editor options
        /// </summary>
        public TextEditorOptions TextEditorOptions
        {
            get { return _textEditorOptions; }
            set { _textEditorOptions = value; }
        }
        /// <summary>
        /// Brush color definition
        /// </summary>
        public BrushColorDefinition BrushColorDef
        {
            get { return _brushColorDef; }
            set { _brushColorDef = value; }
        }
        /// <summary>
        /// User Motion Data
        /// </summary>
        public UserMotionData UserMotionData
        {
            get { return _userMotionData; }
            set { _userMotionData = value; }
        }
        /// <summary>
        /// User Move Instructions
        /// </summary>
        public UserMoveInstructions UserMoveInstructions
        {
            get { return _userMoveInstructions; }
            set { _userMoveInstructions = value; }
        }
        #endregion
    }
}
