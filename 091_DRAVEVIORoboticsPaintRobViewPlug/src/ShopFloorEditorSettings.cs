using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class ShopFloorEditorSettings
    {
        #region Variables
        string _cfgPath;
        ShopFloorEditorCfg _configuration;
        #endregion
        #region Constructor
        public ShopFloorEditorSettings(string dataPath)
        {
            // The settings file name is fixed, so all instances that use the same data path share
            // one file.
            _cfgPath = Path.Combine(dataPath, "SFE_Settings.xml");

            // Load returns null only when the file could not be read on first use, because
            // _configuration is still unset at that point. A missing or unreadable file therefore
            // takes this branch.
            if (Load() == null)
            {
                // Config not found -> Create New
                _configuration = new ShopFloorEditorCfg();
                // The folder must exist before Save writes into it. CreateDirectory does nothing
                // if the folder is already there.
                Directory.CreateDirectory(dataPath);
                // If this write fails, the error is only logged. The object still works with
                // in-memory defaults, and the file is rebuilt on the next construction.
                Save();
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Load Tool Data
        /// </summary>
        public RobotToolData LoadToolData()
        {
            // This returns the stored instance itself, not a copy. Changes a caller makes to it
            // reach the file only on the next Save.
            return _configuration.ToolData;
        }
        /// <summary>
        /// Save Tool Data
        /// </summary>
        public void SaveToolData(RobotToolData toolData)
        {
            // Every Save* method replaces one member and immediately rewrites the whole file.
            // Several changes in a row cause one full write each.
            _configuration.ToolData = toolData;
            Save();
        }
        /// <summary>
        /// Load Robtarget name format
        /// </summary>
        public RobtargetNameFormat LoadRobtargetNameFormat()
        {
            return _configuration.RobtargetNameFormat;
        }
        /// <summary>
        /// Save Robtarget name format
        /// </summary>
        public void SaveRobtargetNameFormat(RobtargetNameFormat robtargetNameFormat)
        {
            _configuration.RobtargetNameFormat = robtargetNameFormat;
            Save();
        }
        /// <summary>
        /// Load Directory of Model/Layout file
        /// </summary>
        public string LoadModelInitialDirectory()
        {
            return _configuration.ModelInitialDirectory;
        }
        /// <summary>
        /// Save Directory of Model/Layout file
        /// </summary>
        public void SaveModelInitialDirectory(string modelInitialDirectory)
        {
            _configuration.ModelInitialDirectory = modelInitialDirectory;
            Save();
        }
        /// <summary>
        /// Load Directory of Module file
        /// </summary>
        public string LoadModuleInitialDirectory()
        {
            return _configuration.ModuleInitialDirectory;
        }
        /// <summary>
        /// Save Directory of Module file
        /// </summary>
        public void SaveModuleInitialDirectory(string moduleInitialDirectory)
        {
            _configuration.ModuleInitialDirectory = moduleInitialDirectory;
            Save();
        }
        /// <summary>
        /// Load Directory of Image file
        /// </summary>
        public string LoadImageInitialDirectory()
        {
            return _configuration.ImageInitialDirectory;
        }
        /// <summary>
        /// Save Directory of Image file
        /// </summary>
        public void SaveImageInitialDirectory(string imageInitialDirectory)
        {
            _configuration.ImageInitialDirectory = imageInitialDirectory;
            Save();
        }
        /// <summary>
        /// Load Module Directory on Robot Controller
        /// </summary>
        public string LoadModuleDirectoryRobot()
        {
            return _configuration.ModuleDirectoryRobot;
        }
        /// <summary>
        /// Save Module Directory on Robot Controller
        /// </summary>
        public void SaveModuleDirectoryRobot(string moduleDirectoryRobot)
        {
            _configuration.ModuleDirectoryRobot = moduleDirectoryRobot;
            Save();
        }
        /// <summary>
        /// Load Motion data file on Robot Controller
        /// Motion data file (used to w/ change speeds)
        /// </summary>
        public string LoadMotionDataFileRobot()
        {
            return _configuration.MotionDataFileRobot;
        }
        /// <summary>
        /// Save Motion data file on Robot Controller
        /// </summary>
        public void SaveMotionDataFileRobot(string motionDataFileRobot)
        {
            _configuration.MotionDataFileRobot = motionDataFileRobot;
            Save();
        }

        /// <summary>
        /// Load Check Buttons
        /// </summary>
        public CheckButtons LoadCheckButtons()
        {
            return _configuration.CheckButtons;
        }
        /// <summary>
        /// Save Check Buttons
        /// </summary>
        public void SaveCheckButtons(CheckButtons checkButtons)
        {
            // Passing null here clears the member. It is then serialized as absent and read back
            // as null.
            _configuration.CheckButtons = checkButtons;
            Save();
        }
        /// <summary>
        /// Load Bead Data Definition
        /// </summary>
        public BeadDataDefinition LoadBeadDataDef()
        {
            return _configuration.BeadDataDef;
        }
        /// <summary>
        /// Save Bead Data Definition
        /// </summary>
        public void SaveBeadDataDef(BeadDataDefinition beadDataDef)
        {
            _configuration.BeadDataDef = beadDataDef;
            Save();
        }

        /// <summary>
        /// Load Text Editor Options
        /// </summary>
        public TextEditorOptions LoadTextEditorOptions()
        {
            return _configuration.TextEditorOptions;
        }
        /// <summary>
        /// Save Text Editor Options
        /// </summary>
        public void SaveTextEditorOptions(TextEditorOptions textEditorOptions)
        {
            _configuration.TextEditorOptions = textEditorOptions;
            Save();
        }

        /// <summary>
        /// Load Brush Color Definition
        /// </summary>
        public BrushColorDefinition LoadBrushColorDef()
        {
            return _configuration.BrushColorDef;
        }

        /// <summary>
        /// Load User Motion Data
        /// </summary>
        public UserMotionData LoadUserMotionData()
        {
            return _configuration.UserMotionData;
        }

        /// <summary>
        /// Load User Move Instructions
        /// </summary>
        public UserMoveInstructions LoadUserMoveInstructions()
        {
            return _configuration.UserMoveInstructions;
        }

        /// <summary>
        /// Save Brush Color Definition
        /// </summary>
        public void SaveBrushColorDef(BrushColorDefinition brushColorDef)
        {
            _configuration.BrushColorDef = brushColorDef;
            Save();
        }

        /// <summary>
        /// Save User Motion Data
        /// </summary>
        public void SaveUserMotionData(UserMotionData userMotionData)
        {
            _configuration.UserMotionData = userMotionData;
            Save();
        }

        /// <summary>
        /// Save User Move Instructions
        /// </summary>
        public void SaveUserMoveInstructions(UserMoveInstructions userMoveInstructions)
        {
            _configuration.UserMoveInstructions = userMoveInstructions;
            Save();
        }

        /// <summary>
        /// This method never throws. Failures are logged and swallowed, so callers cannot tell
        /// whether the file was written.
        /// </summary>
        public void Save()
        {
            try
            {
                GenericXmlSerializer<ShopFloorEditorCfg> xmlSerializer = new GenericXmlSerializer<ShopFloorEditorCfg>();
                // The whole configuration is written in one call, so a failure here can leave the
                // on-disk file stale relative to memory.
                xmlSerializer.Save(_cfgPath, _configuration);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// On failure, _configuration keeps its previous value rather than becoming null. A failed
        /// reload after startup therefore returns the last good configuration, not null.
        /// </summary>
        public ShopFloorEditorCfg Load()
        {
            try
            {
                GenericXmlSerializer<ShopFloorEditorCfg> xmlSerializer = new GenericXmlSerializer<ShopFloorEditorCfg>();
                // Only a successful read replaces the in-memory configuration. An exception skips
                // this assignment.
                _configuration = xmlSerializer.Load(_cfgPath);
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown. The null-or-previous return value is the only
                // failure signal.
                Logger.Internal.LogException(ex);
            }

            return _configuration;
        }
        #endregion
    }
}
