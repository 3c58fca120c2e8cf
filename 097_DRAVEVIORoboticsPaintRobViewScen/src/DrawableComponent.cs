namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// An object the Scene draws each frame (Scene.AddDrawableComponent). Draw is called in the order
    /// the components were added, and the tooltip texts of all components are joined under the mouse.
    /// </summary>
    public abstract class DrawableComponent
    {
        protected DrawableComponent()
        {
        }

        public bool Visible { get; set; }

        public string Name { get; set; }

        public Vector3 Rotation { get; set; }

        public Vector3 Translation { get; set; }

        /// <summary>Text shown while the mouse is over the component; empty for none.</summary>
        public virtual string ToolTipText
        {
            get { return string.Empty; }
        }

        public abstract void Draw();
    }
}
