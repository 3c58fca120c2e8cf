/*
 * Contract shared by the Rapid-style MappingFiles and the Python-style PythonMappings stores:
 * callers ask whether a cavity's map exists, create or delete it, and hear about it through
 * Changed, while MaterialChangeLanguage reports which store is in use.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process
{
    internal interface IMappingFiles
    {
        event EventHandler<MappingFilesChangedEventArgs> Changed;
        bool Exist(ICavity cavity, CavityMaterialMapType materialMapType);
        void CreateMappingFile(ICavity cavity, CavityMaterialMapType map);
        void DeleteMappingFile(ICavity cavity, CavityMaterialMapType map);
        MaterialChangeLanguage MaterialChangeLanguage { get; }
    }
}
