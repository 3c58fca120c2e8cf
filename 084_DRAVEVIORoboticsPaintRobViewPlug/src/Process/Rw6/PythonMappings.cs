/*
 * Implements the mapping-file contract for the Python material-change layout. Each cavity has one
 * file named from its index in the paint process's material-change folder, and a master file holds
 * an action per material. Valve mapping is a column inside a cavity file, so creating or deleting
 * it clears or fills that column instead of touching files. Files are loaded from the controller
 * replica on first use and cached, and edits stay in memory until SaveAll writes every loaded
 * file. SetValue for Action, HaveChanges and SaveAll use the master file that GetAction loads, so
 * GetAction must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process.Rw6
{
    internal class PythonMappings : IMappingFiles
    {
        /// <summary>
        /// One entry per cavity, matched by reference and never removed.
        /// </summary>
        private List<PythonMappingFile> _cavityFiles = new List<PythonMappingFile>();
        private IMachine _machine;
        private List<MappingFile> _brushTableMapping;
        private ProgramSegments _programSegments;
        /// <summary>
        /// Stays null until the first GetAction call.
        /// </summary>
        private PythonMasterMappingFile _masterMappingFile = null;

        public event EventHandler<MappingFilesChangedEventArgs> Changed;        

        public PythonMappings(IMachine machine)
        {
            _machine = machine;
        }

        internal string GetMcDatafolder()
        {
            // With no paint process, an empty folder makes the cavity paths bare file names.
            var process = _machine.GetProcess<IPaint>();
            if (process != null)
            {
                return process.ProcessConfig.MaterialChangePath;
            }
            return String.Empty;
        }

        public bool Exist(ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            try
            {
                var file = GetFullPathToFile(cavity);
                // For ValveMapping the answer comes from the cached file's rows, so it reflects
                // unsaved edits. Other map types only check that the cavity file exists on the
                // replica.
                if (cavityMaterialMapType == CavityMaterialMapType.ValveMapping)
                {
                    var mapping = GetPythonMappingFile(cavity);
                    if (mapping != null)
                        return mapping.HaveValveMapping();
                    return false;
                }
                return _machine.Controller.Replica.FileExists(file);
            }
            catch (ReplicaException e)
            {
                Logger.Internal.LogExceptionAsDebug(e);
                return false;
            }
        }

        public void CreateMappingFile(ICavity cavity, CavityMaterialMapType map)
        {
            // The map argument only labels the event. The valve column is always the one that gets
            // filled.
            GetPythonMappingFile(cavity).CreateValveMapping();
            FireChanged(cavity, map, MappingFileState.Created);
        }

        public void DeleteMappingFile(ICavity cavity, CavityMaterialMapType map)
        {
            // Clears only the valve column. The cavity file itself stays and is still written by
            // SaveAll.
            GetPythonMappingFile(cavity).DeleteValveMapping();
            FireChanged(cavity, map, MappingFileState.Deleted);
        }

        private void FireChanged(ICavity cavity, CavityMaterialMapType map, MappingFileState state)
        {
            if (Changed != null)
            {
                Changed.Invoke(this, new MappingFilesChangedEventArgs(cavity, map, state));
            }
        }

        private PythonMappingFile GetPythonMappingFile(ICavity cavity)
        {
            // Loaded on first use. A null result from GetFile becomes an empty mapping file.
            var mapping = _cavityFiles.Where(d => d.Cavity == cavity).FirstOrDefault();
            if (mapping == null)
            {
                string path = GetFullPathToFile(cavity);
                var file = _machine.Controller.Replica.GetFile(path);
                mapping = new PythonMappingFile(cavity, file, path);
                _cavityFiles.Add(mapping);
            }

            return mapping;
        }

        private string GetFullPathToFile(ICavity cavity)
        {
            // Example: Index 2 with MaterialChangePath "mc" gives "s1c2.ndx" under "mc".
            var filename = String.Format("s1c{0}.ndx", cavity.Index);
            return Path.Combine(GetMcDatafolder(), filename);
        }

        /// <summary>
        /// Like MappingFiles, the brush table is read once from the IPS replica. An empty list is
        /// cached when it is missing.
        /// </summary>
        internal IEnumerable<MappingFile> GetBrushTableMappingFiles()
        {
            if (_brushTableMapping == null)
            {
                var list = new List<MappingFile>();
                if ((_machine.IPS != null) && _machine.IPS.Replica.FileExists("index/A1BTab.ndx"))
                {
                    var file = _machine.IPS.Replica.GetFile("index/A1BTab.ndx");
                    list.Add(new MappingFile(file, "index/A1BTab.ndx"));
                }
                _brushTableMapping = list;
            }
            return _brushTableMapping;
        }

        internal ProgramSegments GetProgramSegments()
        {
            // Built on the first call and refreshed on later ones, so held references see the
            // update.
            if (_programSegments == null)
            {
                _programSegments = new ProgramSegments(_machine);
            }
            else
            {
                _programSegments.UpdateList(_machine);
            }
            return _programSegments;
        }

        internal string GetAction(int materialIndex)
        {
            // Loaded on the first call and reused afterwards. An unknown material returns null.
            if (_masterMappingFile == null)
            {
                string startMappingPath = "s1.ndx";
                string fullPath = Path.Combine(GetMcDatafolder(), startMappingPath);
                var file = _machine.Controller.Replica.GetFile(fullPath);
                _masterMappingFile = new PythonMasterMappingFile(file, fullPath);
            }
            return _masterMappingFile.GetValue(materialIndex);
        }

        internal string GetValue(ICavity cavity, CavityMaterialMapType cavityMaterialMapType, int materialIndex)
        {
            var value = GetPythonMappingFile(cavity).GetValue(cavityMaterialMapType, materialIndex);
            // A missing value becomes an empty string, and a valve number becomes its decimal
            // text.
            return value == null?String.Empty:value.ToString();
        }

        internal int GetIntValue(ICavity cavity, CavityMaterialMapType cavityMaterialMapType, int materialIndex)
        {
            return GetPythonMappingFile(cavity).GetIntValue(cavityMaterialMapType, materialIndex);
        }

        internal void SetValue(ICavity cavity, CavityMaterialMapType cavityMaterialMapType, int materialIndex, string value)
        {
            // Action values go to the master file and the cavity is ignored. Every other type goes
            // to that cavity's file.
            if (cavityMaterialMapType == CavityMaterialMapType.Action)
            {
                _masterMappingFile.SetValue(materialIndex, value);
            }
            else
            {
                GetPythonMappingFile(cavity).SetValue(cavityMaterialMapType, materialIndex, value);
            }
        }

        internal void SetIntValue(ICavity cavity, CavityMaterialMapType cavityMaterialMapType, int materialIndex, int value)
        {
            // The boxed int goes through ToString and, for ValveMapping, int.Parse in the cavity
            // file.
            GetPythonMappingFile(cavity).SetValue(cavityMaterialMapType, materialIndex, value);
        }

        internal void SaveToIps(MappingFile mappingFile, BrushMapType brushMapType)
        {
            // Same flush-then-rewind sequence as the other savers, written to the IPS replica.
            var getBytes = new MemoryStream();
            using (var writer = new StreamWriter(getBytes))
            {
                var csv = mappingFile.ToCsv(brushMapType);
                writer.Write(csv);
                writer.Flush();
                getBytes.Seek(0, SeekOrigin.Begin);
                _machine.IPS.Replica.Save(mappingFile.FullPath, getBytes);
            }
        }

        internal bool HaveChanges()
        {
            // Stops at the first changed cavity file. Only when none has changed does it ask the
            // master file.
            foreach (var file in _cavityFiles)
            {
                if (file.HaveChanges())
                {
                    return true;
                }
            }
            return _masterMappingFile.HaveChanges();
        }

        internal void SaveAll()
        {
            foreach (var mappingFile in _cavityFiles)
            {
                //NOTE: We don't check for Created, Updated and Deleted since this is handled inside the mapping file. But you always need to save everything.
                mappingFile.Save(_machine.Controller.Replica);
            }
            // The master file is rewritten on every SaveAll, even when no action was edited.
            _masterMappingFile.Save(_machine.Controller.Replica);
        }

        internal void DeleteMaterial(int materialToRemove)
        {
            // Only cavity files already loaded are affected, and the master file's rows stay
            // untouched.
            foreach (var file in _cavityFiles)
            {
                file.DeleteMaterial(materialToRemove);
            }
        }

        /// <summary>
        /// This store always reports Python.
        /// </summary>
        public MaterialChangeLanguage MaterialChangeLanguage
        {
            get { return MaterialChangeLanguage.Python; }
        }
    }
}
