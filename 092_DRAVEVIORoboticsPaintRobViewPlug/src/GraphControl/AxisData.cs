/*
 * Bundles one Axis with four two-element arrays, where index 0 is x and index 1 is y, as in Axis.
 * The constructor stores the array references it is given without copying them. The getters return
 * those same references, so a change made through either holder is seen by the other.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class AxisData
    {
        private Axis _axis;

        /// <summary>
        /// Grid offsets in world coordinates
        /// </summary>
        private double[] _gridOffsetsUnits;
        private double[] _gridScaleUnitsPerPixel;

        /// <summary>
        /// 1 / (unitsPerPixel)
        /// </summary>
        private double[] _invGridScalePixelsPerUnit;

        /// <summary>
        /// This variable describes the distance
        /// between two lines in the grid.
        /// </summary>
        private double[] _gridSpans = { 0.1, 0.1 };

        public AxisData(Axis axis, double[] gridOffsetsUnits, double[] gridScaleUnitsPerPixel, 
            double[] invGridScalePixelsPerUnit, double[] gridSpans)
        {
            _axis = axis;
            _gridOffsetsUnits = gridOffsetsUnits;
            _gridScaleUnitsPerPixel = gridScaleUnitsPerPixel;
            _invGridScalePixelsPerUnit = invGridScalePixelsPerUnit;
            // The {0.1, 0.1} default is always overwritten here, so passing null leaves GridSpans
            // null.
            _gridSpans = gridSpans;
        }

        public Axis Axis
        {
            get { return _axis; }
        }

        public double[] GridSpans
        {
            get { return _gridSpans; }
        }

        public double[] GridOffsetsUnits
        {
            get { return _gridOffsetsUnits; }
        }

        public double[] GridScaleUnitsPerPixel
        {
            get { return _gridScaleUnitsPerPixel; }
        }

        /// <summary>
        /// Expected to hold the reciprocals of GridScaleUnitsPerPixel, the pair Axis.SetScale keeps
        /// in step; nothing here enforces it.
        /// </summary>
        public double[] InvGridScalePixelsPerUnit
        {
            get { return _invGridScalePixelsPerUnit; }
        }
    }
}
