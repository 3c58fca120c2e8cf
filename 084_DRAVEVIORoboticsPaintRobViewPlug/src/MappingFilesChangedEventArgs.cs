/*
 * Carries the cavity, map type and mapping file of a changed mapping file to event handlers.
 * Cavity may be null for brush table files, and MappingFileState reads the file's State at the
 * time of the call rather than a value taken when the event was built.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System;
    using PluginAPI.Process;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

    public class MappingFilesChangedEventArgs : EventArgs
    {
        private CavityMaterialMapType map ;
        private MappingFile mappingFile;
        private ICavity cavity;

        public MappingFilesChangedEventArgs(ICavity cavity, CavityMaterialMapType map, MappingFile mappingFile)
        {
            this.cavity = cavity;
            this.map = map;
            this.mappingFile = mappingFile;
        }

        /// <summary>
        /// Cavity can be null if the event reflect a change in brush catch up table files
        /// </summary>
        public ICavity Cavity
        {
            get { return cavity; }
        }

        public CavityMaterialMapType Map
        {
            get { return map; }
        }

        public MappingFile MappingFile
        {
            get { return mappingFile; }
        }

        public MappingFileState MappingFileState
        {
            get { return mappingFile.State; }
        }
    }
}
