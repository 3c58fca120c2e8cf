/*
 * Builds a lit sphere mesh of 15 × 15 vertices with per-vertex normals, centred on a fixed
 * position and coloured once. Setup runs CreateIndices, then CreateSphereVertices, then
 * CalculateNormals. The normals pass needs both arrays to exist, and it also moves every vertex by
 * Position, so it must run only once.
 */
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// This class is used for creating different graphic objects.
    /// </summary>
    public partial class GraphicsFactory
    {
        internal class Sphere
        {
            public Vector3 Position { get; private set; }
            public short[] Indices { get; private set; }
            public int Nindices { get; private set; }
            public int Nvertices { get; private set; }
            public float Alpha { get; set; }
            /// <summary>
            /// Color is copied into the vertices during Setup, so setting it later does not
            /// recolour them; Position is likewise baked in at construction.
            /// </summary>
            public Color Color { get; set; }
            public bool Visible { get; set; }

            public VertexPositionColorNormal[] Vertices { get; private set; }

            // Specifies how round the sphere should be.
            private float spehereRes = 15f;

            public Sphere(float radius,Vector3 position, Color color)
            {
                Position = position;
                Color = color;
                Setup(radius);
                Visible = true;
            }


            /// <summary>
            /// Setup the vertices, indices and nomrals of the sphere
            /// </summary>
            private void Setup(float radius)
            {
                // With a resolution of 15 this gives 225 vertices and 1350 indices: six per grid
                // cell, including the wrap-around cells.
                Nvertices = Convert.ToInt32(spehereRes) * Convert.ToInt32(spehereRes);
                Nindices = Convert.ToInt32(spehereRes) * Convert.ToInt32(spehereRes) * 6;
                CreateIndices();
                CreateSphereVertices(radius);
                CalculateNormals();
            }

            /// <summary>
            /// Create the indices for a sphere
            /// </summary>
            private void CreateIndices()
            {
                Indices = new short[Nindices];
                int index = 0;

                for (int y = 0; y < spehereRes; y++)
                {
                    for (int z = 0; z < spehereRes; z++)
                    {
                        // Neighbours wrap back to 0 at the last step, so each of the 225 cells
                        // gets a quad, and every index stays below 225.
                        int y1 = y == spehereRes - 1 ? 0 : y + 1;
                        int z1 = z == spehereRes - 1 ? 0 : z + 1;

                        // Vertices are stored at y + z*15, so the index y*15 + z names the vertex
                        // whose longitude step is this loop's z and whose latitude step is this
                        // loop's y.
                        short i1 = (short)(y * spehereRes + z);
                        short i2 = (short)(y1 * spehereRes + z);
                        short i3 = (short)(y * spehereRes + z1);
                        short i4 = (short)(y1 * spehereRes + z1);
                        
                        // Each cell becomes two triangles that share the i2–i3 diagonal.
                        Indices[index++] = i1;
                        Indices[index++] = i2;
                        Indices[index++] = i3;

                        Indices[index++] = i3;
                        Indices[index++] = i2;
                        Indices[index++] = i4;
                    }
                }
            }

            private void CreateSphereVertices(float radius)
            {
                Vertices = new VertexPositionColorNormal[Nvertices];
                Vector3 offset = new Vector3(Math.Abs(radius), 0.0f, 0.0f);

                for (int y = 0; y < spehereRes; y++)
                {
                    // 24 degrees per step about Y with a resolution of 15; rotating about Z sweeps
                    // from pole to pole and then rotating about Y covers all of 360 degrees.
                    float stepTheta = 360.0f / spehereRes;

                    for (int z = 0; z < spehereRes; z++)
                    {
                        // Latitude z swings (r,0,0) about Z from -90° to +90° in 180/14 ≈ 12.9°
                        // steps. So z = 0 and z = 14 land on (0,-r,0) and (0,r,0), and each pole
                        // is repeated for all 15 longitudes.
                        float stepAlpha = 180.0f / (spehereRes - 1);

                        Matrix rotation = Matrix.CreateRotationZ(MathHelper.ToRadians(z * stepAlpha - 90.0f));
                        Matrix vertical = Matrix.CreateRotationY(MathHelper.ToRadians(y * stepTheta));

                        Vector3 transformedVertex = Vector3.Transform(Vector3.Transform(offset, rotation), vertical);

                        // Positions are still relative to the origin here; CalculateNormals adds
                        // Position afterwards.
                        Vertices[y + z * Convert.ToInt32(spehereRes)].Position = transformedVertex;
                        Vertices[y + z * Convert.ToInt32(spehereRes)].Color = Color;
                    }
                }
            }

            private void CalculateNormals()
            {

                for (int i = 0; i < Vertices.Length; i++)
                    Vertices[i].Position += Position;

                for (int i = 0; i < Vertices.Length; i++)
                    Vertices[i].Normal = new Vector3(0.0f, 0.0f, 0.0f);


                for (int i = 0; i < Indices.Length / 3; i++)
                {
                    int index1 = Indices[(i * 3) + 0];
                    int index2 = Indices[(i * 3) + 1];
                    int index3 = Indices[(i * 3) + 2];

                    // The cross product of two edges is perpendicular to the triangle, with a
                    // length of twice its area. Summing it into each corner therefore gives
                    // area-weighted vertex normals, and triangles with coincident pole vertices
                    // add zero.
                    Vector3 side1 = Vertices[index1].Position - Vertices[index3].Position;
                    Vector3 side2 = Vertices[index1].Position - Vertices[index2].Position;
                    Vector3 normal = Vector3.Cross(side1, side2);

                    Vertices[index1].Normal += normal;
                    Vertices[index2].Normal += normal;
                    Vertices[index3].Normal += normal;
                }

                for (int i = 0; i < Vertices.Length; i++)
                    Vertices[i].Normal.Normalize();
            }
        }
    }
}
