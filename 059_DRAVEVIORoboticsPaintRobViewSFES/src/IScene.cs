using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Point = System.Drawing.Point;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    /// <summary>
    /// What the scene's components draw through: the device, the shared effect (world, view and
    /// projection), the content, the scene's extent and the text/point/primitive helpers.
    /// </summary>
    public interface IScene
    {
        GraphicsDevice GraphicsDevice { get; }
        BasicEffect Effect { get; }
        ContentManager ContentManager { get; }
        Vector3 Center { get; }
        Vector3 SceneDiameter { get; }
        bool Focused { get; }

        void DrawText(Vector2 position, string text, Color color);
        void DrawText(Vector3 position, string text, Color color);
        void DrawPoint(Vector3 position, float size, Color color);
        void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int primitiveCount, bool vertexColors) where T : struct;
        void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int vertexCount, short[] indices, int indexOffset, int primitiveCount, bool vertexColors, bool lighting) where T : struct;
        void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int vertexCount, short[] indices, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration, float alpha) where T : struct;

        /// <summary>Screen position (pixels in the control) of a world point.</summary>
        Vector3 Project(Vector3 position);

        /// <summary>Where the scene's client area starts on the screen; false while it has no window.</summary>
        bool FindWindowRelativeLocation(out Point location);
    }
}
