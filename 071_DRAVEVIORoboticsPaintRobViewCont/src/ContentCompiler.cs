/*
 * Turns an FBX model file into a compiled .xnb asset by driving the XNA content pipeline directly.
 * Compile imports the file with FbxImporter and reads the file's up axis and unit scale through
 * FindFbxTransformData. When those values differ from no rotation and a scale of 1, it rotates and
 * scales the whole scene. ModelProcessor then converts the scene, and the pipeline's non-public
 * compiler, reached by reflection, writes the result into outputDir. The contexts, processor and
 * compiler are created once per instance and reused by every Compile call.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.RobView.ContentCompiler
{
    public class ContentCompiler
    {
        /// <summary>
        /// Member order matches the integer codes cast from the file: 0 is X, 1 is Y and 2 is Z.
        /// None marks an up axis that was not found or could not be parsed.
        /// </summary>
        private enum FbxAxis { X, Y, Z, None };

        /// <summary>
        /// Created by reflection in the constructor through the compiler type's non-public
        /// parameterless constructor.
        /// </summary>
        private Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler.ContentCompiler _contentCompiler;
        private Microsoft.Xna.Framework.Content.Pipeline.TargetPlatform _targetPlatform;
        private GraphicsProfile _graphicsProfile;
        private bool _compressContent = false;
        private ImporterContext _importerContext = new ImporterContext();
        private ProcessorContext _processorContext = new ProcessorContext();
        private ModelProcessor _modelProcessor = new ModelProcessor();
        /// <summary>
        /// Both paths are the temp directory and go unchanged into the compiler's Compile call.
        /// </summary>
        private string _rootDir = Path.GetTempPath();
        private string _refRelocationPath = Path.GetTempPath();

        public ContentCompiler()
        {
            ConstructorInfo dynCon = typeof(Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler.ContentCompiler)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            _contentCompiler = dynCon.Invoke(null) as Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler.ContentCompiler;

            // Chosen once from the default graphics adapter, HiDef if supported and otherwise
            // Reach, and passed to every compile.
            if (GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef))
            {
                _graphicsProfile = GraphicsProfile.HiDef;                
            }
            else
            {
                _graphicsProfile = GraphicsProfile.Reach;             
            }           
        }

        /// <summary>
        /// Returns null on success and a localized error message otherwise. Only names ending in
        /// .fbx, in any letter case, are accepted.
        /// </summary>
        public string Compile(string fileName, string assetName, string outputDir, Assembly callingAssemlby)
        {
            if (fileName.EndsWith(".fbx", StringComparison.OrdinalIgnoreCase))
            {
                FbxImporter fbxImporter = new FbxImporter();

                NodeContent node = fbxImporter.Import(fileName, _importerContext);

                if (node == null)
                {
                    return Translation.GetString("errorString4", "Failed to import node content.", callingAssemlby);
                }

                TransformData fbxData = FindFbxTransformData(fileName);

                // Matrices multiply as row vectors, so the Z rotation applies first, then X, then
                // Y, then the uniform scale. For a Y-up file this is a 90 degree turn about X.
                if (fbxData.RotationX != 0 || fbxData.RotationY != 0 || fbxData.RotationZ != 0 || fbxData.Scale != 1)
                {
                    Matrix rotationMatrixX = Matrix.CreateRotationX(MathHelper.ToRadians(fbxData.RotationX));
                    Matrix rotationMatrixY = Matrix.CreateRotationY(MathHelper.ToRadians(fbxData.RotationY));
                    Matrix rotationMatrixZ = Matrix.CreateRotationZ(MathHelper.ToRadians(fbxData.RotationZ));
                    Matrix scaleMatrix = Matrix.CreateScale(fbxData.Scale);

                    MeshHelper.TransformScene(node, rotationMatrixZ * rotationMatrixX * rotationMatrixY * scaleMatrix);
                }

                ModelContent content = _modelProcessor.Process(node, _processorContext);

                if (content != null)
                {
                    // The file is created before compiling, so a failed compile leaves an empty or
                    // partial .xnb behind.
                    using (FileStream outFileStream = File.Create(Path.Combine(outputDir, assetName + ".xnb")))
                    {
                        MethodInfo dynMethod = _contentCompiler.GetType().GetMethod("Compile", BindingFlags.NonPublic | BindingFlags.Instance);
                        try
                        {
                            dynMethod.Invoke(_contentCompiler, new object[] { outFileStream, content, _targetPlatform, _graphicsProfile, _compressContent, _rootDir, _refRelocationPath });
                        }
                        catch (Exception ex)
                        {                            
                            // Invoke wraps errors thrown inside Compile in a
                            // TargetInvocationException, so ex.Message is the wrapper's text and
                            // the logged exception carries the inner detail.
                            Logger.Internal.LogException(ex);
                            return ex.Message + Translation.GetString(" See internal log for more details.");
                        }
                    }
                }
                else
                {
                    return Translation.GetString("errorString5", "Failed to convert mesh content to model content.", callingAssemlby);
                }

            }
            else
            {
                return Translation.GetString("errorString3", "File type not supported.", callingAssemlby);
            }

            return null;
        }

        /// <summary>
        /// Reads the file as text and moves forward only once: first to the first UpAxis line, then
        /// on to UnitScaleFactor. A scale line placed before UpAxis, or a file without UpAxis,
        /// therefore leaves the scale at 1.
        /// </summary>
        private TransformData FindFbxTransformData(string fileName)
        {
            float rotationX = 0f;
            float rotationY = 0f;
            float rotationZ = 0f;
            float scale = 1f;

            try
            {
                using (StreamReader fileReader = File.OpenText(fileName))
                {
                    string fileLine;
                    FbxAxis upAxis = FbxAxis.None;

                    while (!fileReader.EndOfStream)
                    {
                        fileLine = fileReader.ReadLine();

                        if (fileLine.Contains("\"UpAxis\""))
                        {
                            int axisData;
                            // Parses the text after the last comma, so a line ending in ",1" gives
                            // Y. Text that does not parse stops the search and keeps None.
                            // Integers outside 0 to 3 fall to the default case.
                            if (!int.TryParse(fileLine.Substring(fileLine.LastIndexOf(',') + 1), out axisData))
                            {
                                break;
                            }
                            upAxis = (FbxAxis)axisData;

                            break;
                        }

                    }

                    switch (upAxis)
                    {
                        case FbxAxis.Y:
                            rotationX = 90f;
                            break;
                        case FbxAxis.Z:
                            rotationX = 0f;
                            break;
                        case FbxAxis.X:
                            break;
                        default:
                            break;
                    }

                    float fileScale = 0;
                    while (!fileReader.EndOfStream)
                    {
                        fileLine = fileReader.ReadLine();
                        if (fileLine.Contains("\"UnitScaleFactor\""))
                        {
                            fileScale = (float)Convert.ToDouble(
                                fileLine.Substring(fileLine.LastIndexOf(',') + 1),
                                NumberFormatInfo.InvariantInfo
                            );

                            break;
                        }
                    }

                    // A value of zero means not found. For example, a factor of 100 gives 1000 /
                    // 100 = 10, and a factor of 1 gives 1000.
                    if (fileScale != 0)
                    {
                        scale = 1000f / fileScale;
                    }
                }
            }
            catch (Exception)
            {
                // Keep the values found so far.
            }

            // After a read or number-format error, the values set before it are returned, such as
            // the up-axis rotation with a scale of 1.
            return new TransformData(rotationX, rotationY, rotationZ, scale);
        }

    }
}
