namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
    using Color = Microsoft.Xna.Framework.Color;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Vertex structure indicating position, color and normal.
    /// </summary>
    public struct VertexPositionColorNormal
    {
        #region Instance Fields

        /// <summary>
        /// The vertex positon.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The vertex color.
        /// </summary>
        public Color Color;

        /// <summary>
        /// The vertex normal.
        /// </summary>
        public Vector3 Normal;

        #endregion Instance Fields

        #region Static Readonly Fields

        /// <summary>
        /// The vertex declaration for position, color and normal format.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration =
            new VertexDeclaration(
            new VertexElement[]
                {
                    new VertexElement(
                        offset: 0,
                        elementFormat: VertexElementFormat.Vector3,
                        elementUsage: VertexElementUsage.Position,
                        usageIndex: 0),
                    new VertexElement(
                        offset: 12,
                        elementFormat: VertexElementFormat.Color,
                        elementUsage: VertexElementUsage.Color,
                        usageIndex: 0),
                    new VertexElement(
                        offset: 16,
                        elementFormat: VertexElementFormat.Vector3,
                        elementUsage: VertexElementUsage.Normal,
                        usageIndex: 0)
                });

        #endregion Static Readonly Fields
    }
}
