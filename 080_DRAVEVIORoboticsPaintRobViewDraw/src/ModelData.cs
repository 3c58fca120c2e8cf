/*
 * Loads an XNA model through a content manager, stores its bones' absolute transforms, turns on
 * default lighting for its effects, and derives a bounding center and radius from its meshes. Load
 * reloads only when no model is held or the asset name changed, then calls MeasureModel, which
 * needs the bone transforms filled just before it. The asset name is written to the mapping data
 * after every call, so the next call compares against it.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    /// <summary>
    /// Contains XNA model information and the asset mapping information that loaded the model.
    /// </summary>
    public class ModelData
    {
        private Model _model = null;
        private ModelMappingData _mappingData = new ModelMappingData();
        private Vector3 _center;
        private float _radius;
        /// <summary>
        /// Absolute transform of each bone, indexed by bone index; MeasureModel finds each mesh's
        /// parent bone here.
        /// </summary>
        private Matrix[] _bonetransforms;

        public ModelData()
        {
        }

        public Model Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public ModelMappingData MappingData
        {
            get { return _mappingData; }
            set { _mappingData = value; }
        }

        public Vector3 Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public Matrix[] Bonetransforms
        {
            get { return _bonetransforms; }
            set { _bonetransforms = value; }
        }

        /// <summary>
        /// Load this model data instance with the given content manager and given asset.
        /// </summary>
        public void Load(ContentManager contentManager, string assetName)
        {
            // The lock covers the reload check, the load and the measuring; the asset name below
            // is assigned after the lock is released.
            lock (this)
            {
                if (string.IsNullOrEmpty(assetName))
                {
                    _model = null;
                }
                else if ((_model == null) || (assetName != _mappingData.AssetName))
                {
                    // A non-empty name that matches the stored one while a model is held skips
                    // this branch, keeping the previous model, transforms, center and radius.
                    _model = contentManager.Load<Model>(assetName);

                    // Calculate all the transforms for the model.
                    _bonetransforms = new Matrix[_model.Bones.Count];
                    _model.CopyAbsoluteBoneTransformsTo(_bonetransforms);

                    // Add the default light for the given effect.
                    foreach (ModelMesh mesh in _model.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.EnableDefaultLighting();
                        }
                    }

                    MeasureModel();
                }
            }
            _mappingData.AssetName = assetName;
        }

        /// <summary>
        /// Measure the model for boundaries.
        /// </summary>
        private void MeasureModel()
        {
            // The center is the mean of the mesh bounding-sphere centers, each moved into model
            // space by its parent bone's transform; two meshes at (0,0,0) and (4,0,0) under
            // identity transforms give (2,0,0).
            _center = Vector3.Zero;
            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere meshBound = mesh.BoundingSphere;
                Matrix isolateMesh = _bonetransforms[mesh.ParentBone.Index];
                Vector3 transformedBound = Vector3.Transform(meshBound.Center, isolateMesh);
                _center += transformedBound;
            }

            _center /= _model.Meshes.Count;

            _radius = 0;
            // Run through all the model meshes.
            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere;
                Matrix isolateMesh = _bonetransforms[mesh.ParentBone.Index];
                Vector3 transformedBound = Vector3.Transform(sphere.Center, isolateMesh);
                float scalePerAxis = isolateMesh.Forward.Length();   // this calculation assumes uniform scaling in all directions.
                // A mesh reaches as far as its center's distance from the model center plus its
                // scaled radius; in the example above with radii of 1, both meshes give 2 + 1, so
                // the radius becomes 3.
                float distance = (transformedBound - _center).Length() + (sphere.Radius * scalePerAxis);
                _radius = Math.Max(_radius, distance);
            }
        }
    }
}
