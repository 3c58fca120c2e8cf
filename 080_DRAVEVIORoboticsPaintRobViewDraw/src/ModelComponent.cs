namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    using DRAVEVIO.Robotics.Paint.RobView.Scene;

    using Microsoft.Xna.Framework;

    /// <summary>
    /// A scene component drawn from a loaded model (robot, tool, workpiece): the model data it
    /// loads and the joint rotation the kinematics build on.
    /// </summary>
    public abstract class ModelComponent : DrawableComponent
    {
        protected readonly ModelData _modelData = new ModelData();

        /// <summary>Radius of the loaded model's bounding sphere (0 before a model is loaded).</summary>
        public float Radius
        {
            get { return _modelData.Radius; }
        }

        /// <summary>
        /// The rotation by angle radians about axis through pivot: a move of the pivot to the
        /// origin, the rotation, and the move back.
        /// </summary>
        protected Matrix RotateAroundPivot(Vector3 pivot, Vector3 axis, float angle)
        {
            return Matrix.CreateTranslation(-pivot) * Matrix.CreateFromAxisAngle(Vector3.Normalize(axis), angle) * Matrix.CreateTranslation(pivot);
        }
    }
}
