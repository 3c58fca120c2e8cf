/*
 * Loads one of a fixed set of paint-tool models and draws it at the pose that the RAPID program
 * currently reports, once per frame. Load picks an asset path and a mapping for the tool type: an
 * X rotation, a Z offset in mm and a scale. It stores these in the inherited model data, and Draw
 * reads them back. Draw builds a world matrix that places the tool at the current target's
 * position and orientation relative to the scene centre, then renders the meshes with per-pixel
 * default lighting. Both methods hold the same lock, so a Load on another thread cannot replace
 * the model partway through a Draw.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using DRAVEVIO.Robotics.Paint.RobView.Scene;

    public class RobotTool : ModelComponent
    {
        #region Enums

        /// <summary>
        /// None and EMU_24K have no case in Load, so loading them passes a null asset name to the model loader.
        /// </summary>
        public enum ToolType { RoboBell925, Bell_G1, SprayGun, RB1000_SAD, RB1000_WSC, RB1000_EXT_L, AGMD_PRO, None, EMU_24K };

        #endregion

        #region Attributes

        /// <summary>
        /// Supplies the content manager for Load, and the effect, trackball view and scene centre
        /// that Draw needs.
        /// </summary>
        private Scene _scene;
        /// <summary>
        /// Read on every Draw for the current robot target pose and the active brush.
        /// </summary>
        private RapidProgram _rapidProgram;

        /// <summary>
        /// Shared by Load and Draw, which each hold it for their whole body.
        /// </summary>
        private object _lockObject;

        #endregion

        #region Constructor

        public RobotTool(Scene scene, RapidProgram rapidProgram)
        {
            _lockObject = new object();

            _scene = scene;
            _rapidProgram = rapidProgram;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Defaults are no rotation, no offset and scale 1. Each listed tool turns the model 90
        /// degrees about X. The mapping is written only after the model load returns, so if that
        /// call throws, the previous mapping stays.
        /// </summary>
        public void Load(ToolType toolType)
        {
            lock (_lockObject)
            {
                string assetName = null;
                float rotXDegrees = 0;
                float transZmm = 0;
                float scaleFactor = 1;

                switch (toolType)
                {
                    case ToolType.RoboBell925:
                        assetName = "Tools\\Paint\\RoboBell925_250";
                        rotXDegrees = 90;
                        break;

                    case ToolType.Bell_G1:
                        assetName = "Tools\\Paint\\Bell_G1";
                        rotXDegrees = 90;
                        break;

                    case ToolType.SprayGun:
                        assetName = "Tools\\Paint\\SprayGun";
                        rotXDegrees = 90;
                        break;

                    // The RB1000 and AGMD_PRO variants use scale 1000 with a -250 mm Z offset.
                    // Draw divides the offset by the scale, giving -0.25, and the final scale step
                    // brings it back to -250.
                    case ToolType.RB1000_SAD:
                        assetName = "Tools\\Paint\\RB1000_SAD";
                        rotXDegrees = 90;
                        transZmm = -250;
                        scaleFactor = 1000;
                        break;
                    
                    case ToolType.RB1000_WSC:
                        assetName = "Tools\\Paint\\RB1000_WSC_30_500";
                        rotXDegrees = 90;
                        transZmm = -250;
                        scaleFactor = 1000;
                        break;
                    case ToolType.RB1000_EXT_L:
                        assetName = "Tools\\Paint\\RB1000_EXT_L";
                        rotXDegrees = 90;
                        transZmm = -250;
                        scaleFactor = 1000;
                        break;
                    case ToolType.AGMD_PRO:
                        assetName = "Tools\\Paint\\AGMD_PRO";
                        rotXDegrees = 90;
                        transZmm = -250;
                        scaleFactor = 1000;
                        break;
                }

                _modelData.Load(_scene.ContentManager, assetName);

                _modelData.MappingData.RotXDegrees = rotXDegrees;
                _modelData.MappingData.TransZmm = transZmm;
                _modelData.MappingData.ScaleFactor = scaleFactor;
            }
        }

        /// <summary>
        /// Draws nothing unless the tool is visible, a model is loaded and the program has a
        /// current robot target. It sets counter-clockwise culling before building the matrices.
        /// </summary>
        public override void Draw()
        {
            lock (_lockObject)
            {
                if (Visible)
                {
                    // And draw the robot model using the bone hierarchy for transformations
                    if (_modelData.Model != null && _rapidProgram.CurrentRobTarget != null)
                    {
						((GraphicsDeviceControl)_scene).SetCullMode(CullMode.CullCounterClockwiseFace);

                        // The mapping offset is divided by ScaleFactor because the world matrix
                        // ends by multiplying everything by ScaleFactor.
                        Matrix transSmall = Matrix.CreateTranslation(
                            _modelData.MappingData.TransXmm / _modelData.MappingData.ScaleFactor,
                            _modelData.MappingData.TransYmm / _modelData.MappingData.ScaleFactor,
                            _modelData.MappingData.TransZmm / _modelData.MappingData.ScaleFactor);
                        // Composed X, then Y, then Z in XNA row-vector order, so the X rotation
                        // reaches the model first.
                        Matrix rotSmall = Matrix.CreateRotationX(MathHelper.ToRadians(_modelData.MappingData.RotXDegrees)) *
                                          Matrix.CreateRotationY(MathHelper.ToRadians(_modelData.MappingData.RotYDegrees)) *
                                          Matrix.CreateRotationZ(MathHelper.ToRadians(_modelData.MappingData.RotZDegrees));

                        // Positions are taken relative to the scene centre, so a target exactly at
                        // the centre lands at the origin.
                        Vector3 offset = _rapidProgram.CurrentRobTarget.Position - _scene.Center;

                        // Divided by ScaleFactor for the same reason as transSmall.
                        Matrix transRobTarget = Matrix.CreateTranslation(offset.X / _modelData.MappingData.ScaleFactor, offset.Y / _modelData.MappingData.ScaleFactor, offset.Z / _modelData.MappingData.ScaleFactor);
                        // Rotates the small offset matrix by a quaternion built from the target's
                        // Euler angles in degrees. This makes the tool offset follow the target's
                        // orientation.
                        Matrix rotRobTarget = Matrix.Transform(transSmall,
                            Quaternion.CreateFromRotationMatrix(
                                Matrix.CreateRotationX(MathHelper.ToRadians(_rapidProgram.CurrentRobTarget.Rotation.X)) *
                                Matrix.CreateRotationY(MathHelper.ToRadians(_rapidProgram.CurrentRobTarget.Rotation.Y)) *
                                Matrix.CreateRotationZ(MathHelper.ToRadians(_rapidProgram.CurrentRobTarget.Rotation.Z)))
                            );

                        // The mapping rotation is applied before the target-rotated offset.
                        Matrix tcpTransformation = rotSmall * rotRobTarget;

                        Matrix scale = Matrix.CreateScale(_modelData.MappingData.ScaleFactor);

                        Matrix projection = _scene.Effect.Projection;
                        Matrix view = _scene.Effect.View;

                        // Row-vector order matters here: tool orientation first, then the move to
                        // the target, then the trackball rotation, then the uniform scale back to
                        // full size.
                        var world = Matrix.Identity
                                     //bell cone tranformation
                                 *
                                    tcpTransformation
                        //translation robot to robot target
                                    *
                                    transRobTarget
                        //checkptr pointer transformation
                                    *
                                    _scene.TrackBall.GetViewMatrix()
                        //size normilize
                                    *
                                    scale;

                        // Applies the scene effect's first pass before each mesh draws with its
                        // own BasicEffect settings.
                        _scene.Effect.CurrentTechnique.Passes[0].Apply();

                        foreach (ModelMesh mesh in _modelData.Model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                // The bone transform comes first, so each mesh keeps its place
                                // within the model before the shared world matrix moves the whole
                                // tool.
                                effect.World = _modelData.Bonetransforms[mesh.ParentBone.Index]
                                               * world;

                                effect.View = view;
                                effect.Projection = projection;

                                effect.EnableDefaultLighting();
                                effect.PreferPerPixelLighting = true;
                                effect.SpecularPower = 16.0f;
                            }
                            
                            // A mesh named SprayFan is skipped only while the current brush equals
                            // OFF_BRUSH; every other mesh always draws.
                            if (mesh.Name != "SprayFan" || _rapidProgram.CurrentBrush != RapidProgram.OFF_BRUSH) // brush 1 == ON, we are sure not to draw the fan when spray is OFF
                                mesh.Draw();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
