// Stand-in for the XNA 4.0 content pipeline (Microsoft.Xna.Framework.Content.Pipeline), used by the
// model import (071). The pipeline host with its FBX importer is not rebuilt: the importer finds no
// node content in any file, so the caller reports that the import failed.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public enum TargetPlatform { Windows, Xbox360, WindowsPhone }

    public abstract class ContentBuildLogger
    {
        public abstract void LogMessage(string message, params object[] messageArgs);
        public abstract void LogImportantMessage(string message, params object[] messageArgs);
    }

    public class OpaqueDataDictionary : Dictionary<string, object>
    {
    }

    public sealed class ExternalReference<T>
    {
        public ExternalReference(string filename) { Filename = filename; }

        public string Filename { get; set; }
    }

    public abstract class ContentImporterContext
    {
        public abstract string IntermediateDirectory { get; }
        public abstract ContentBuildLogger Logger { get; }
        public abstract string OutputDirectory { get; }
        public abstract void AddDependency(string filename);
    }

    public abstract class ContentProcessorContext
    {
        public abstract string BuildConfiguration { get; }
        public abstract string IntermediateDirectory { get; }
        public abstract ContentBuildLogger Logger { get; }
        public abstract string OutputDirectory { get; }
        public abstract string OutputFilename { get; }
        public abstract OpaqueDataDictionary Parameters { get; }
        public abstract TargetPlatform TargetPlatform { get; }
        public abstract GraphicsProfile TargetProfile { get; }
        public abstract void AddDependency(string filename);
        public abstract void AddOutputFile(string filename);
        public abstract TOutput BuildAndLoadAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName);
        public abstract ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName, string assetName);
        public abstract TOutput Convert<TInput, TOutput>(TInput input, string processorName, OpaqueDataDictionary processorParameters);
    }

    public interface IContentProcessor
    {
        object Process(object input, ContentProcessorContext context);
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public class NodeContent
    {
        public NodeContent() { Transform = Matrix.Identity; Children = new List<NodeContent>(); }

        public string Name { get; set; }
        public Matrix Transform { get; set; }
        public List<NodeContent> Children { get; private set; }
    }

    public static class MeshHelper
    {
        /// <summary>Applies the transform to the scene's root and thereby to every node below it.</summary>
        public static void TransformScene(NodeContent scene, Matrix transform)
        {
            if (scene == null)
            {
                throw new ArgumentNullException(nameof(scene));
            }
            scene.Transform = scene.Transform * transform;
        }
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

    public class ModelContent
    {
    }

    public class ModelProcessor : IContentProcessor
    {
        public virtual ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            return input == null ? null : new ModelContent();
        }

        object IContentProcessor.Process(object input, ContentProcessorContext context)
        {
            return Process(input as NodeContent, context);
        }
    }

    /// <summary>The FBX importer of the pipeline host, which is not available: it yields no content.</summary>
    public class FbxImporter
    {
        public NodeContent Import(string filename, ContentImporterContext context)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(filename);
            }
            return null;
        }
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler
{
    using System.IO;

    /// <summary>Writes compiled content; the .xnb writers of the pipeline host are not available.</summary>
    public sealed class ContentCompiler
    {
        private ContentCompiler()
        {
        }

        private void Compile(Stream output, object value, TargetPlatform targetPlatform, GraphicsProfile targetProfile, bool compressContent, string rootDirectory, string referenceRelocationPath)
        {
            throw new NotSupportedException("The XNA content pipeline is not available on this machine.");
        }
    }
}
