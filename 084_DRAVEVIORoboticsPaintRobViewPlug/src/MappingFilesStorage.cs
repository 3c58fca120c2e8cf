/*
 * Plain holder that pairs a mapping file with the cavity and map type it belongs to, all kept in
 * public fields set by the constructor.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    public class MappingFilesStorage
    {
        public ICavity cavity = null;
        public CavityMaterialMapType materialMapType;
        public MappingFile mappingFile;
        public MappingFilesStorage(ICavity cavity1, CavityMaterialMapType materialMapType1, MappingFile mappingFile)
        {
            this.cavity = cavity1;
            this.materialMapType = materialMapType1;
            this.mappingFile = mappingFile;
        }
    }
}
