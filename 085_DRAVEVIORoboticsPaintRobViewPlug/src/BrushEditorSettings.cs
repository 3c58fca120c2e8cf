/*
 * Keeps the brush editor's configuration as an XML file named BE_Settings.xml under the plug-in
 * data path. The constructor loads that file, or falls back to a default configuration that it
 * writes out at once. The channel data definition is read from the in-memory configuration, and
 * setting it rewrites the whole file. Load and save errors are logged, not thrown.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    public class BrushEditorSettings
    {
        #region Private fields
        private string _cfgPath;
        private BrushEditorCfg _configuration;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataPath">Plug-in specific data path</param>
        public BrushEditorSettings(string dataPath)
        {
            _cfgPath = Path.Combine(dataPath, @"BE_Settings.xml");
            // At construction _configuration is still null, so a failed load returns null and the
            // default path runs.
            if (Load() == null)
            {
                _configuration = new BrushEditorCfg();
                // The folder must exist before Save writes the file.
                Directory.CreateDirectory(dataPath);
                Save();
            }
        }
        /// <summary>
        /// Load current channel data definition
        /// </summary>
        /// <returns>current channel data definition</returns>
        public ChannelDataDefinition LoadChannelDataDef()
        {
            // Reads the in-memory copy and does not reload the file.
            return _configuration.ChannelDataDef;
        }
        /// <summary>
        /// Save channel data definition
        /// </summary>
        /// <param name="channelDataDef">Channel data definition</param>
        public void SaveChannelDataDef(ChannelDataDefinition channelDataDef)
        {
            _configuration.ChannelDataDef = channelDataDef;
            Save();
        }
        /// <summary>
        /// Save current configuration
        /// </summary>
        public void Save()
        {
            try
            {
                GenericXmlSerializer<BrushEditorCfg> serializer = new GenericXmlSerializer<BrushEditorCfg>();
                serializer.Save(_cfgPath, _configuration);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller cannot tell whether the file was
                // written.
                Logger.Internal.LogException(ex);
            }
        }
        /// <summary>
        /// Load persisted configuration
        /// </summary>
        public BrushEditorCfg Load()
        {
            try
            {
                GenericXmlSerializer<BrushEditorCfg> serializer = new GenericXmlSerializer<BrushEditorCfg>();
                _configuration = serializer.Load(_cfgPath);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            // If the load failed, this is the previous in-memory value.
            return _configuration;
        }
    }
}
