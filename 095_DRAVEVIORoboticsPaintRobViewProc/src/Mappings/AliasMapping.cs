using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.IO.File;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings
{
    /// <summary>
    /// This class is used to get the program, material and optioncode aliases.
    /// </summary>
    class AliasMapping : List<IMapping>, IAliasMapping
    {
        private IMachine m_Machine;
        
        private Mapping _programMapping = null;
        private Mapping _materialMapping = null;
        private Mapping _optionCodeMapping = null;
        private IProcessConfig _config = null;

        /// <summary>
        /// Creates an AliasMapping object. This class is used to get protected/unprotected names for programs, materials and optioncodes
        /// </summary>
        /// <param name="machine">The machine control which will provide the File replicas</param>
        /// <param name="config">The config providing the locations of the mapping files</param>
        internal AliasMapping(IMachine machine, IProcessConfig config)
        {
            // Construction and every lookup lock on this instance, so an alias lookup never sees a
            // half-built set of mappings.
            lock (this)
            {
                this.m_Machine = machine;
                this._config = config;
                CreateMappingObject();
            }
        }

        /// <summary>
        /// Loads the program, material and optioncode mappings as defined in the ProcessConfig.
        /// </summary>
        private void CreateMappingObject()
        {
            // An exception here stops the remaining mappings from being created, and their fields
            // stay null.
            try
            {
                Internal.LogDebugMessage(m_Machine.Name + ": AliasMapping:", "Creating program mapping");
                IFile programFile = m_Machine.Controller.Replica.GetFile(_config.ProgramMappingFile);

                // Each mapping is kept in both a field and the list, so the list order is program,
                // material, option code.
                _programMapping = new Mapping("Program", programFile, _config.ProgramMappingFile);
                this.Add(_programMapping);

                Internal.LogDebugMessage(m_Machine.Name + ": AliasMapping:", "Creating material mapping");
                IFile materialFile = m_Machine.Controller.Replica.GetFile(_config.MaterialMappingFile); ;
                _materialMapping = new Mapping("Material", materialFile, _config.MaterialMappingFile);

                this.Add(_materialMapping);

                Internal.LogDebugMessage(m_Machine.Name + ": AliasMapping:", "Creating optioncode mapping");
                IFile optionCodeFile = m_Machine.Controller.Replica.GetFile(_config.OptionCodeMappingFile); ;
                _optionCodeMapping = new Mapping("OptionCode", optionCodeFile, _config.OptionCodeMappingFile);
                this.Add(_optionCodeMapping);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        #region IAliasMapping Members

        /// <summary>
        /// Returns the alias of the Type specified as an index. The alias name is specified in 
        /// the corresponding mapping file specified in the ProcessConfig.
        /// </summary>
        /// <param name="type">The object type. Must by one of: typeof(IProgram), typeof(IMaterial) or typeof(IOptioncode). Else returns null</param>
        /// <param name="index">The unprotected number of the program, material or optioncode.</param>
        /// <returns>An alias specified in the corresponding mapping according to the unprotected number</returns>
        public string GetAlias(Type type, int index)
        {
            // Compares exact Type objects, so a type that only implements IProgram, IMaterial or
            // IOptionCode returns null.
            lock (this)
            {
                if (type.Equals(typeof(IProgram)))
                {
                    return GetProgramAlias(index);
                }
                else if (type.Equals(typeof(IMaterial)))
                {
                    return GetMaterialAlias(index);
                }
                else if (type.Equals(typeof(IOptionCode)))
                {
                    return GetOptionCodeAlias(index);
                }
                return null;
            }
        }

        /// <summary>
        /// The type name match ignores case. If a mapping failed to load, its field is null and
        /// reaching it throws NullReferenceException.
        /// </summary>
        public new IMapping this[string mappingType]
        {
            get
            {
                lock (this)
                {
                    if (string.Compare(mappingType, _programMapping.Type, true) == 0)
                    {
                        return _programMapping;
                    }
                    else if (string.Compare(mappingType, _materialMapping.Type, true) == 0)
                    {
                        return _materialMapping;
                    }
                    else if (string.Compare(mappingType, _optionCodeMapping.Type, true) == 0)
                    {
                        return _optionCodeMapping;
                    }
                    return null;
                }
            }
        }

        #endregion
        #region Private Members

        
        /// <summary>
        /// Refreshes before every lookup so that changes to the file are seen; returns an empty
        /// string when the mapping was never created.
        /// </summary>
        private string GetProgramAlias(int index)
        {
            if (_programMapping != null)
            {
                _programMapping.Refresh();
                return _programMapping[index];
            }
            return "";
        }

        private string GetMaterialAlias(int index)
        {
            if (_materialMapping != null)
            {
                _materialMapping.Refresh();
                return _materialMapping[index];
            }
            return "";
        }

        private string GetOptionCodeAlias(int index)
        {
            if (_optionCodeMapping != null)
            {
                _optionCodeMapping.Refresh();
                return _optionCodeMapping[index];
            }
            return "";

        }
        #endregion
    }
}
