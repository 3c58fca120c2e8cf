/*
 * A minimal processor context passed to ModelProcessor.Process and to any processors it chains.
 * Every property and build method throws NotImplementedException, and only Convert works. A
 * processor that reads settings such as TargetPlatform or Parameters, or asks to build another
 * asset, therefore fails with that exception.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace DRAVEVIO.Robotics.Paint.RobView.ContentCompiler
{
    class ProcessorContext : ContentProcessorContext
    {
        public override string BuildConfiguration
        {
            get { throw new NotImplementedException(); }
        }

        public override string IntermediateDirectory
        {
            get { throw new NotImplementedException(); }
        }

        public override ContentBuildLogger Logger
        {
            get { throw new NotImplementedException(); }
        }

        public override string OutputDirectory
        {
            get { throw new NotImplementedException(); }
        }

        public override string OutputFilename
        {
            get { throw new NotImplementedException(); }
        }

        public override OpaqueDataDictionary Parameters
        {
            get { throw new NotImplementedException(); }
        }

        public override TargetPlatform TargetPlatform
        {
            get { throw new NotImplementedException(); }
        }

        public override GraphicsProfile TargetProfile
        {
            get { throw new NotImplementedException(); }
        }

        public override void AddDependency(string filename)
        {
            throw new NotImplementedException();
        }

        public override void AddOutputFile(string filename)
        {
            throw new NotImplementedException();
        }

        public override TOutput BuildAndLoadAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName)
        {
            throw new NotImplementedException();
        }

        public override ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName, string assetName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the full type name by prefixing the pipeline's Processors namespace, so
        /// "MaterialProcessor" becomes
        /// Microsoft.Xna.Framework.Content.Pipeline.Processors.MaterialProcessor, and looks it up
        /// in the assembly that defines ContentProcessorContext. It creates the processor through
        /// its parameterless constructor and ignores processorParameters. It passes this context
        /// on, so nested Convert calls are resolved the same way.
        /// </summary>
        public override TOutput Convert<TInput, TOutput>(TInput input, string processorName, OpaqueDataDictionary processorParameters)
        {
            string processor = "Microsoft.Xna.Framework.Content.Pipeline.Processors." + processorName;

            Type procType = typeof(ContentProcessorContext)
                .Assembly
                .GetType(processor);

            if (procType != null)
            {
                return (TOutput)(System.Activator.CreateInstance(procType) as IContentProcessor)
                    .Process(input, this);
            }

            // Names that are not found in that namespace and assembly end up here.
            throw new System.NotImplementedException();
        }
    }
}
