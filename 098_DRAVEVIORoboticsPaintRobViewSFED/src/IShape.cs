using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public partial class GraphicsFactory
    {
        /// <summary>
        /// Interface for the different shapes used in this graphis plugin.
        /// </summary>
        internal interface IShape
        {
            /// <summary>
            /// Vertices and Indices together form a triangle list, and the indices point into
            /// Vertices.
            /// </summary>
            List<VertexPositionColor> Vertices { get; }

            List<short> Indices { get; }

            void UpdatePosition(Vector3 newPosition);

            bool Visible { get; set; }

            /// <summary>
            /// Returns the distance along the ray to the nearest hit, or null when the ray misses.
            /// </summary>
            Nullable<float> Intersects(Ray ray);
        }
    }
}
