namespace DRAVEVIO.Robotics.Paint.RobView.ContentCompiler
{
    /// <summary>
    /// TransformData contains transformation properties.
    /// </summary>
    public class TransformData
    {
        /// <summary>
        /// Gets and sets the rotation around X axis.
        /// </summary>
        public float RotationX { get; private set; }
        /// <summary>
        /// Gets and sets the rotation around Y axis.
        /// </summary>
        public float RotationY { get; private set; }
        /// <summary>
        /// Gets and sets the rotation around Z axis.
        /// </summary>
        public float RotationZ { get; private set; }
        /// <summary>
        /// Gets and sets the uniform scale.
        /// </summary>
        public float Scale { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rotationX">Rotation value around x axis</param>
        /// <param name="rotationY">Rotation value around y axis</param>
        /// <param name="rotationZ">Rotation value around z axis</param>
        /// <param name="scale">Scale of the model (uniform)</param>
        public TransformData(float rotationX, float rotationY, float rotationZ, float scale)
        {
            // Rotations are in degrees, since Compile passes them through MathHelper.ToRadians.
            // Zero rotations with a scale of exactly 1 mean no transform is applied to the scene.
            RotationX = rotationX;
            RotationY = rotationY;
            RotationZ = rotationZ;
            Scale = scale;
        }
    }
}
