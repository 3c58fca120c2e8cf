/*
 * A minimal importer context for running FbxImporter outside a build. IntermediateDirectory
 * returns the system temp directory. Reading Logger or OutputDirectory, or calling AddDependency,
 * throws NotImplementedException.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.ContentCompiler
{
    class ImporterContext : ContentImporterContext
    {
        public override string IntermediateDirectory
        {
            get
            {
                return Path.GetTempPath();
            }
        }

        public override ContentBuildLogger Logger
        {
            get { throw new NotImplementedException(); }
        }

        public override string OutputDirectory
        {
            get { throw new NotImplementedException(); }
        }

        public override void AddDependency(string filename)
        {
            throw new NotImplementedException();
        }
    }
}
