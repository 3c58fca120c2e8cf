/*
 * Loads an XNA Model through a ContentManager, keeps its absolute bone transforms, turns on
 * default lighting for its effects and measures an approximate center and radius for the whole
 * model. ModelMappingData holds the asset name together with translation, rotation, scale and cull
 * settings. Load treats MappingData.AssetName as the name of the last asset it handled: it reloads
 * only when no model is held or the requested name differs, then writes the new name back. Load
 * locks the ModelData instance while it reads or replaces the model, bone transforms, center and
 * radius.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;


namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// Class that represents the data relevant for a model. Created as a holder of data that can be shared by multiple drawable models.
    /// </summary>
    public class ModelData
    {
        private Model _model;
        private Vector3 _center;
        private float _radius;
        /// <summary>
        /// Starts as an empty mapping so Load can read its AssetName on the first call. Replacing
        /// it through the MappingData setter also changes which name Load treats as already loaded.
        /// </summary>
        private ModelMappingData _mappingData = new ModelMappingData();
        /// <summary>
        /// Indexed by bone index. Load fills it from the loaded model, and MeasureModel looks up
        /// each mesh's entry through mesh.ParentBone.Index.
        /// </summary>
        private Matrix[] _bonetransforms;

        /// <summary>
        ///	Creates a ModelData instance.
        /// </summary>
        public ModelData()
        {
        }

        /// <summary>
        /// Accesses or sets the Model.
        /// </summary>
        public Model Model
        {
            get { return _model; }
            set { _model = value; }
        }
        /// <summary>
        /// Accesses or sets the MappingData.
        /// </summary>
        public ModelMappingData MappingData
        {
            get { return _mappingData; }
            set { _mappingData = value; }
        }
        /// <summary>
        /// Accesses or sets the center position.
        /// </summary>
        public Vector3 Center
        {
            get { return _center; }
            set { _center = value;}
        }
        /// <summary>
        /// Accesses or sets the radius.
        /// </summary>
        public float Radius
        {
            get { return _radius; }
            set { _radius = value;}
        }
        /// <summary>
        /// Accesses or sets the boneTransforms used.
        /// </summary>
        public Matrix[] Bonetransforms
        {
            get { return _bonetransforms; }
            set { _bonetransforms = value; }
        }
        /// <summary>
        /// Aims to load a file with the relative path assetName through the sent in ContentManager instance. 
        /// The model is only reloaded when none is loaded yet or the asset name differs from the last one loaded.
        /// </summary>
        public void Load(ContentManager contentManager, string assetName, Assembly callingAssemlby)
        {
            lock (this)
            {
                // A null content manager returns before anything changes, including the recorded
                // AssetName.
                if (contentManager == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(assetName))
                {
                    _model = null;
                }
                else if (_model == null || assetName != _mappingData.AssetName)
                {
                    try
                    {
                        _model = contentManager.Load<Model>(assetName);
                    }
                    catch (ContentLoadException ex)
                    {
                        // Only the exception message decides which operator message is shown. Both
                        // branches log the exception at debug level first.
                        if (ex.Message.Contains("File not found"))
                        {
                            Logger.Internal.LogExceptionAsDebug(ex);
                            Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor", "Shop floor Editor", callingAssemlby), Translation.GetString("errorString2", "Could not load mapped model, file could not be found, see Internal Log for more details", callingAssemlby));
                        }
                        else
                        {
                            Logger.Internal.LogExceptionAsDebug(ex);
                            Logger.Operator.LogInformationMessage(true, Translation.GetString("ShopFloorEditor", "Shop floor Editor", callingAssemlby), Translation.GetString("errorString1", "Could not load this model as it is not a workpiece, see Internal Log for more details", callingAssemlby));
                        }
                        return;
                    }
                    if (_model != null)
                    {
                        // Sized to the model's bone count so every ParentBone.Index used in
                        // MeasureModel has an entry.
                        _bonetransforms = new Matrix[_model.Bones.Count];
                        // Absolute transforms already include each bone's parents, so one matrix
                        // places a mesh in model space.
                        _model.CopyAbsoluteBoneTransformsTo(_bonetransforms);
                        foreach (ModelMesh mesh in _model.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.EnableDefaultLighting();
                            }
                        }
                        // Runs only after _bonetransforms is filled for this model, because
                        // MeasureModel depends on it.
                        MeasureModel();
                    }
                }
            }
            // Reached after a successful load, after an unchanged asset name (no reload), or after
            // an empty name.
            _mappingData.AssetName = assetName;
        }

        // center and radius for the model
        private void MeasureModel()
        {
            // center of model
            _center = Vector3.Zero;
            // The center is the average of every mesh's bounding-sphere center after moving it
            // into model space. For example, two identity-transformed meshes centered at (0,0,0)
            // and (2,0,0) give a center of (1,0,0).
            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere meshBoundingSphere = mesh.BoundingSphere;
                Matrix meshBoneTransform = _bonetransforms[mesh.ParentBone.Index];
                Vector3 transformed = Vector3.Transform(meshBoundingSphere.Center, meshBoneTransform);
                _center += transformed;
            }
            _center /= this._model.Meshes.Count;

            // radius for model  
            _radius = 0f;
            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere bs = mesh.BoundingSphere;
                Matrix meshTransform = this._bonetransforms[mesh.ParentBone.Index];
                Vector3 transformedPosition = Vector3.Transform(bs.Center, meshTransform);
                // The scale is taken from the length of the transform's Forward vector, which
                // captures scaling along that single axis only. A uniform scale of 2 gives a
                // length of 2 and doubles the mesh radius.
                Vector3 lossyScale = meshTransform.Forward;
                float scale = lossyScale.Length();
                // A mesh's reach is its distance from the model center plus its scaled radius, and
                // the largest reach becomes the model radius. In the earlier example, with sphere
                // radii of 0.5, each mesh reaches 1 + 0.5 = 1.5, so the radius is 1.5.
                float meshRad = (transformedPosition - _center).Length() + bs.Radius * scale;
                _radius = Math.Max(_radius, meshRad);
            }
        }
    }

    /// <summary>
    /// Class that represents Mapping data for a 3D-model
    /// </summary>
    public class ModelMappingData
    {
        private string _module;
        private string _assetName;
        private float _transXmm;
        private float _transYmm;
        private float _transZmm;
        private float _rotXDegrees;
        private float _rotYDegrees;
        private float _rotZDegrees;
        /// <summary>
        /// Defaults to 1, while all translations and rotations default to 0.
        /// </summary>
        private float _scaleFactor = 1f;

        /// <summary>
        ///	Creates a ModelMappingData instance.
        /// </summary>
        public ModelMappingData()
        {
        }

        /// <summary>
        ///	Creates a ModelMappingData instance with relevant parameters sent in.
        /// </summary>
        public ModelMappingData(string module, string assetName, float transXmm, float transYmm, float transZmm, float rotXDegrees, float rotYDegrees, float rotZDegrees, float scaleFactor)
        {
            // This constructor leaves CullMode at its default of false. The ten-parameter overload
            // below sets it.
            this._module = module;
            this._assetName = assetName;
            this._transXmm = transXmm;
            this._transYmm = transYmm;
            this._transZmm = transZmm;
            this._rotXDegrees = rotXDegrees;
            this._rotYDegrees = rotYDegrees;
            this._rotZDegrees = rotZDegrees;
            this._scaleFactor = scaleFactor;
        }

        public string Module
        {
            get { return _module; }
            set { _module = value; }
        }
        public string AssetName
        {
            get { return _assetName; }
            set { _assetName = value; }
        }
        public float TransXmm
        {
            get { return _transXmm; }
            set { _transXmm = value; }
        }
        public float TransYmm
        {
            get { return _transYmm; }
            set { _transYmm = value; }
        }
        public float TransZmm
        {
            get { return _transZmm; }
            set { _transZmm = value; }
        }
        public float RotXDegrees
        {
            get { return _rotXDegrees; }
            set { _rotXDegrees = value; }
        }
        public float RotYDegrees
        {
            get { return _rotYDegrees; }
            set { _rotYDegrees = value; }
        }
        public float RotZDegrees
        {
            get { return _rotZDegrees; }
            set { _rotZDegrees = value; }
        }
        public float ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }

        /// <summary>Whether the model's back faces are culled (the mapping dialog's cull mode column).</summary>
        public bool CullMode { get; set; }

        /// <summary>
        /// Chains to the nine-parameter constructor to assign the other fields, then sets CullMode.
        /// </summary>
        public ModelMappingData(string module, string assetName, float transXmm, float transYmm, float transZmm, float rotXDegrees, float rotYDegrees, float rotZDegrees, float scaleFactor, bool cullMode)
            : this(module, assetName, transXmm, transYmm, transZmm, rotXDegrees, rotYDegrees, rotZDegrees, scaleFactor)
        {
            CullMode = cullMode;
        }
    }
}
