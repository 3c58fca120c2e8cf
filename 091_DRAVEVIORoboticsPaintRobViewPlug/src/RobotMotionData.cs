using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// The robot's system file of global motion data (the settings' MotionDataFileRobot, read from
    /// the machine's replica): its speed, zone, tool, work object and bead data by name. Global data
    /// a program only names is read and edited here, and Save writes the file back to the replica.
    /// </summary>
    public class RobotMotionData
    {
        private readonly IFile _file;
        private Document _document = new Document();

        public RobotMotionData(IFile file)
        {
            _file = file;
            Reload();
        }

        public string Filename
        {
            get { return _file != null ? _file.Path : string.Empty; }
        }

        public List<string> SpeedData { get { return Names("speeddata"); } }
        public List<string> ZoneData { get { return Names("zonedata"); } }
        public List<string> ToolData { get { return Names("tooldata"); } }
        public List<string> WobjData { get { return Names("wobjdata"); } }
        public List<string> BeadData { get { return Names("beaddata"); } }

        /// <summary>Reads the file again from the replica; a missing file leaves no data.</summary>
        public void Reload()
        {
            _document = new Document();
            try
            {
                if (_file != null)
                {
                    _document.Load(_file.CreateTempFile());
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        public Variable GetVariable(string name)
        {
            return RapidFacade.GetModuleVariable(_document, name);
        }

        /// <summary>Replaces the value of the named tooldata by the given RAPID text.</summary>
        public bool EditToolDataVariable(string name, string value)
        {
            return Replace(name, value);
        }

        /// <summary>Writes the bead data's record items into the named global beaddata.</summary>
        public bool EditBeadDataRecordItem(BeadData beadData)
        {
            return Replace(beadData.Name, RapidFacade.BuildBeadDataValueString(beadData.RecordItems));
        }

        public void Save()
        {
            _document.Save(_file.GetPathToTempFile());
            _file.SaveTempFile();
        }

        private bool Replace(string name, string value)
        {
            Variable variable = GetVariable(name);
            if (variable == null || variable.Value == null)
            {
                return false;
            }
            _document.Replace(variable.Value.Range, value);
            return true;
        }

        private List<string> Names(string dataType)
        {
            return _document.Modules.SelectMany(m => m.Variables)
                .Where(v => string.Equals(v.DataType, dataType, StringComparison.OrdinalIgnoreCase))
                .Select(v => v.Name).ToList();
        }
    }
}
