/*
 * Loads a 3D model through an XNA ContentManager, caches its absolute bone transforms, measures an
 * overall bounding center and radius, and pairs it with a ToolModelMappingData record of the
 * mapped asset. Load skips reloading when a model is present and the requested name equals the
 * stored mapping name; otherwise it unloads earlier content, loads the asset, enables default
 * lighting and measures it. Load and UnLoad lock on the instance, and MeasureModel relies on the
 * bone transforms filled just before it runs.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class ToolModelData
    {
        /// <summary>
        /// Starts as an empty record, so AssetName is null until a Load call reaches its last line.
        /// </summary>
        private ToolModelMappingData _mappingData = new ToolModelMappingData();
        /// <summary>
        /// Set only after a successful load; UnLoad then releases everything this manager holds,
        /// not just this model.
        /// </summary>
        private ContentManager _contentManager;
        private Model _model;
        private Vector3 _center;
        private float _radius;
        private Matrix[] _bonetransforms;

        public ToolModelData()
        {
        }

        public Model Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public ToolModelMappingData MappingData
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

        public void Load(ContentManager contentManager, string assetName, Assembly callingAssembly)
        {
            lock (this)
            {
                // A null manager returns before the asset name is recorded, leaving the model and
                // the mapping untouched.
                if (contentManager == null)
                {
                    return;
                }
                // An empty or null name drops the model reference without unloading the manager,
                // and that name is still stored at the end.
                if (String.IsNullOrEmpty(assetName))
                {
                    _model = null;
                }
                else if (_model == null || assetName != _mappingData.AssetName)
                {
                    try
                    {
                        // Runs before the new load, so the previous model is gone even if loading
                        // then fails; the nested lock is re-entrant on the same thread.
                        UnLoad();

                        _model = contentManager.Load<Model>(assetName);
                    }
                    catch (ContentLoadException ex)
                    {
                        // The exception message text separates a missing file from other content
                        // errors; both cases log the exception at debug level and notify the
                        // operator.
                        if (ex.Message.Contains("File not found"))
                        {
                            Logger.Internal.LogExceptionAsDebug(ex);
                            Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor", "ShopFloor Editor", callingAssembly),
                                Translation.GetString("errorString2", "Could not load mapped model, file could not be found, see Internal Log for more details", callingAssembly));
                        }
                        else
                        {
                            Logger.Internal.LogExceptionAsDebug(ex);
                            Logger.Operator.LogInformationMessage(true, Translation.GetString("ShopFloorEditor", "ShopFloor Editor", callingAssembly),
                                Translation.GetString("errorString1", "Could not load this model as it is not an XNA content file, see Internal Log for more details", callingAssembly));
                        }
                        // Returning here skips the AssetName update, so the mapping keeps the old
                        // name while _model is null, and a later Load with that name retries
                        // because _model is null.
                        return;
                    }

                    if (_model != null)
                    {
                        _contentManager = contentManager;

                        // Absolute transforms combine each bone with its parents, which lets
                        // MeasureModel place each mesh's bone-relative bounding sphere in model
                        // space.
                        _bonetransforms = new Matrix[_model.Bones.Count];
                        _model.CopyAbsoluteBoneTransformsTo(_bonetransforms);

                        foreach (ModelMesh mesh in _model.Meshes)
                        {
                            // The cast expects every mesh effect to be a BasicEffect; any other
                            // effect type throws InvalidCastException.
                            foreach (Effect eff in mesh.Effects)
                                ((BasicEffect)eff).EnableDefaultLighting();
                        }

                        MeasureModel();
                    }
                }
            }
            // Runs outside the lock and is reached after a successful load, after an empty name,
            // and when the same asset was already loaded.
            _mappingData.AssetName = assetName;
        }

        public void UnLoad()
        {
            lock (this)
            {
                if (_contentManager != null)
                {
                    _contentManager.Unload();
                }
                _model = null;
            }
        }
        /// <summary>
        /// Two passes: the center is the unweighted average of the transformed mesh sphere centers,
        /// then the radius is the largest distance from it to the far edge of any mesh sphere.
        /// Example: unit-scale meshes centered at (0,0,0) and (2,0,0), each with radius 1, give
        /// center (1,0,0) and radius 2.
        /// </summary>
        private void MeasureModel()
        {
            _center = Vector3.Zero;

            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere;

                Matrix transform = _bonetransforms[mesh.ParentBone.Index];
                Vector3 center = Vector3.Transform(sphere.Center, transform);

                _center += center;
            }
            _center /= (float)_model.Meshes.Count;

            _radius = 0;

            foreach (ModelMesh mesh in _model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere;

                Matrix transform = _bonetransforms[mesh.ParentBone.Index];
                Vector3 center = Vector3.Transform(sphere.Center, transform);

                // The length of the forward vector serves as the bone's scale for the sphere
                // radius, so under non-uniform scale only that axis is measured.
                float transformScale = transform.Forward.Length();

                float distance = (center - _center).Length() + sphere.Radius * transformScale;
                _radius = Math.Max(_radius, distance);
            }
        }
    }

    /// <summary>
    /// Mutable record linking a tooldata name to a model asset, with a spray distance and two
    /// flags; the parameterless constructor leaves strings null, the distance zero and the flags
    /// false.
    /// </summary>
    public class ToolModelMappingData
    {
        private string _tooldata;
        private string _assetName;
        private float _sprayDistance;
        private bool _userData;
        private bool _menuInclude;

        public ToolModelMappingData()
        {
        }
        public ToolModelMappingData(string tooldata, string assetName, float sprayDistance, bool userData, bool menuInclude)
        {
            _tooldata = tooldata;
            _assetName = assetName;
            _sprayDistance = sprayDistance;
            _userData = userData;
            _menuInclude = menuInclude;
        }

        public string Tooldata
        {
            get { return _tooldata; }
            set { _tooldata = value; }
        }

        public string AssetName
        {
            get { return _assetName; }
            set { _assetName = value; }
        }

        public float SprayDistance
        {
            get { return _sprayDistance; }
            set { _sprayDistance = value; }
        }

        public bool UserData
        {
            get { return _userData; }
            set { _userData = value; }
        }

        public bool MenuInclude
        {
            get { return _menuInclude; }
            set { _menuInclude = value; }
        }
    }
}
