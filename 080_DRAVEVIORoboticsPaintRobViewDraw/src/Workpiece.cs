/*
 * Holds a workpiece model that can be loaded from any asset name, placed by a mapping copied in
 * from outside, drawn each frame and hit-tested against a screen point. Draw builds a world matrix
 * from the mapping and renders all meshes with face culling turned off. The matrix applies
 * rotation, then translation in mm divided by scale, then the trackball view, then a uniform
 * scale. Load, UnLoad and Draw share one lock; UpdateMapping and IsPointIntersecting do not take
 * it. Picking tests a ray through the point against a bounding sphere around the model, not
 * against its triangles.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using DRAVEVIO.Robotics.Paint.RobView.Scene;

    public class Workpiece : ModelComponent
    {
        #region Attributes

        /// <summary>
        /// Provides the content manager, effect, trackball, graphics device and scene centre used
        /// below.
        /// </summary>
        private Scene _scene;

        /// <summary>
        /// Held by Load, UnLoad and Draw for their whole body.
        /// </summary>
        private object _lockObject;

        #endregion

        #region Constructor

        public Workpiece (Scene scene)
            : base()
        {
            _lockObject = new object();

            _scene = scene;
        }

        #endregion

        #region Methods

        public override void Draw()
        {
            lock (_lockObject)
            {
                // Draws nothing when hidden, or after UnLoad has cleared the model. Culling is
                // disabled so both faces of the surface are drawn.
                if (Visible)
                {
                    if (_modelData.Model != null)
                    {
						((GraphicsDeviceControl)_scene).SetCullMode(CullMode.None);

                        // Applied first, so the model turns about its own origin before it is
                        // moved.
                        Matrix rotation =
                                Matrix.CreateRotationX(MathHelper.ToRadians(_modelData.MappingData.RotXDegrees)) *
                                Matrix.CreateRotationY(MathHelper.ToRadians(_modelData.MappingData.RotYDegrees)) *
                                Matrix.CreateRotationZ(MathHelper.ToRadians(_modelData.MappingData.RotZDegrees));

                        // Millimetre offsets are divided by ScaleFactor because the last step
                        // multiplies by it. For example, TransXmm 500 with scale 1000 gives 0.5
                        // here and 500 after scaling.
                        Matrix translation =
                                Matrix.CreateTranslation(_modelData.MappingData.TransXmm / _modelData.MappingData.ScaleFactor,
                                                         _modelData.MappingData.TransYmm / _modelData.MappingData.ScaleFactor,
                                                         _modelData.MappingData.TransZmm / _modelData.MappingData.ScaleFactor);

                        Matrix scale = Matrix.CreateScale(_modelData.MappingData.ScaleFactor);

                        Matrix projection = _scene.Effect.Projection;
                        Matrix view = _scene.Effect.View;

                        // Unlike the tool, no robot target or scene-centre offset enters this
                        // matrix.
                        Matrix world =
                                Matrix.Identity
                                        * rotation
                            //translation
                                        * translation
                            //checkptr pointer transformation
                                        * _scene.TrackBall.GetViewMatrix()
                            //size normilize
                                        * scale;

                        _scene.Effect.CurrentTechnique.Passes[0].Apply();

                        foreach (ModelMesh mesh in _modelData.Model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                // The bone transform is applied before the shared world matrix, so
                                // each mesh keeps its place within the model.
                                effect.World = _modelData.Bonetransforms[mesh.ParentBone.Index]
                                               * world;

                                effect.View = view;
                                effect.Projection = projection;

                                effect.EnableDefaultLighting();
                                effect.PreferPerPixelLighting = true;
                                effect.SpecularPower = 16.0f;
                            }

                            mesh.Draw();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The asset name goes straight to the model loader. The mapping is left unchanged, so
        /// UpdateMapping must be called separately to place the new model.
        /// </summary>
        public void Load(string assetName)
        {
            lock (_lockObject)
            {
                _modelData.Load(_scene.ContentManager, assetName);
            }
        }

        /// <summary>
        /// Clears only the model reference; mapping and bone data stay. Draw and picking skip all
        /// work while the model is null.
        /// </summary>
        public void UnLoad()
        {
            lock (_lockObject)
            {
                _modelData.Model = null;
            }
        }

        /// <summary>
        /// Copies the seven values one by one, so later changes to the passed mapping do not move
        /// this workpiece. It does not take the lock.
        /// </summary>
        public void UpdateMapping(ModelMappingData mapping)
        {
            _modelData.MappingData.ScaleFactor = mapping.ScaleFactor;
            _modelData.MappingData.TransXmm = mapping.TransXmm;
            _modelData.MappingData.TransYmm = mapping.TransYmm;
            _modelData.MappingData.TransZmm = mapping.TransZmm;
            _modelData.MappingData.RotXDegrees = mapping.RotXDegrees;
            _modelData.MappingData.RotYDegrees = mapping.RotYDegrees;
            _modelData.MappingData.RotZDegrees = mapping.RotZDegrees;
        }

        /// <summary>
        /// Returns true when a ray through the given screen point hits the model's bounding sphere,
        /// and false when no model is loaded.
        /// </summary>
        public bool IsPointIntersecting(Vector2 point)
        {
            if (_modelData.Model != null)
            {
                // Create 2 positions in screenspace using the cursor position. 0 is as
                // close as possible to the camera, 1 is as far away as possible.
                Vector3 screenPositionNear = new Vector3(point.X, point.Y, 0.0f);
                Vector3 screenPositionFar = new Vector3(point.X, point.Y, 1.0f);

                // Use Viewport.Unproject to tell what those two screen space positions
                // would be in world space. We'll need the projection matrix and view
                // matrix, which we have saved as member variables. We also need a world
                // matrix, which can just be identity.
                Viewport vp = _scene.GraphicsDevice.Viewport;

                // Unprojects with the scene effect's World matrix, not the workpiece world matrix
                // built in Draw.
                Vector3 nearPlaneClipping = vp.Unproject(screenPositionNear,
                            _scene.Effect.Projection, _scene.Effect.View, _scene.Effect.World);
                Vector3 farPlaneClipping = _scene.GraphicsDevice.Viewport.Unproject(screenPositionFar,
                           _scene.Effect.Projection, _scene.Effect.View, _scene.Effect.World);

                // Find the direction vector that goes from the nearPlaneClipping to the farPlane
                Vector3 direction = farPlaneClipping - nearPlaneClipping;
                // Normalised so the ray direction has unit length before the ray is built.
                direction.Normalize();

                // Create a ray from the near clip plane to the far clip plane.
                Ray pickRay = new Ray(nearPlaneClipping, direction);

                // Calculate BoundingSphere in Workpiece coordinate system
                BoundingSphere boundingSphere = new BoundingSphere(_modelData.Center,
                        _modelData.Radius * _modelData.MappingData.ScaleFactor).Transform(Matrix.CreateTranslation(_scene.Center));

                // A null result means a miss; any hit distance, near or far, counts as a hit.
                float? result = pickRay.Intersects(boundingSphere);

                if (result.HasValue)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
