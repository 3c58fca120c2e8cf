/*
 * Holds where a model asset sits relative to a module: per-axis translation in millimetres,
 * per-axis rotation in degrees, and one uniform scale factor. Every value is a plain get/set field
 * with no conversion or validation; the names state the units, and nothing here applies them. The
 * parameterless constructor leaves module and asset name null, translation and rotation zero, and
 * scale 1, so properties can be filled in afterwards. The full constructor takes every value at
 * once, in the same order as the properties.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class ModelMappingData
    {
        private string _module;
        private string _assetName;
        private float _transXmm = 0;
        private float _transYmm = 0;
        private float _transZmm = 0;

        private float _rotXDegrees = 0;
        private float _rotYDegrees = 0;
        private float _rotZDegrees = 0;

        // We only support uniform scaling at the moment.
        private float _scaleFactor = 1F;

        public ModelMappingData() { }

        /// <summary>
        /// Values are stored as given, so a zero or negative scale or an out-of-range angle is kept
        /// unchanged.
        /// </summary>
        public ModelMappingData(string module, string assetName, float transXmm, float transYmm, float transZmm, float rotXDegrees, float rotYDegrees, float rotZDegrees, float scaleFactor)
        {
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

        /// <summary>
        /// The setter accepts any string; the format noted below is not checked.
        /// </summary>
        public string Module
        {
            // MODULENAME.mod
            // MODULENAME(SYSMODULE).sysx
            get { return _module; }
            set { this._module = value; }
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

        /// <summary>
        /// One factor scales all three axes equally.
        /// </summary>
        public float ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }
    }
}
