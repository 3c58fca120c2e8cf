/*
 * Defines a vertex with position, color and normal, plus the declaration the graphics device uses
 * to read each field.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    using System.Runtime.InteropServices;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionColorNormal
    {
        public Vector3 Position;
        public Color Color;
        public Vector3 Normal;
        /// <summary>
        /// Offsets mirror the packed field order: Position at bytes 0–11, the 4-byte Color at
        /// 12–15, Normal at 0x10, so reordering the fields breaks this declaration.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] { new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0), new VertexElement(0x10, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0) });
    }
}
