/*
 * Builds a square-based box standing on one axis: eight corners around a position, eight vertices,
 * 36 triangle indices and six planes for ray picking. The constructor in GraphicsFactory.cs calls
 * PlaceCorners, then CreateBoundingBox. The getters build vertices and indices lazily, and
 * UpdatePosition re-places the corners and rebuilds planes and vertices. CreateCubeIndices looks
 * corners up in _vertices, so it needs the vertex list built first.
 */
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// This class is used for creating different graphic objects.
    /// </summary>
    public partial class GraphicsFactory
    {
        internal partial class Cube
        {

            #region construction methods
            /// <summary>
            /// Create the corners.
            /// </summary>
            /// <param name="position">Position with an offset.</param>
            private void PlaceCorners(Vector3 position)
            {
                // The base corners lie on two perpendicular unit axes at distance _delta (half the
                // width), so the cross-section is a square turned 45° whose diagonal equals the
                // width. Top corners add _axisVector * _height before rotation, so the height
                // follows the rotation too. Example: axis Z, width 10, height 4 and identity
                // rotation give bottom corners (-5,0,0), (0,5,0), (0,-5,0), (5,0,0), and top
                // corners the same with z = 4.
                topLeftFront    = position + Vector3.Transform( (_xComp * -_delta) + (_axisVector * _height), _rotation ) ;
                topLeftBack     = position + Vector3.Transform( (_yComp * _delta)  + (_axisVector * _height), _rotation ) ;
                topRightFront   = position + Vector3.Transform( (_yComp * -_delta) + (_axisVector * _height), _rotation ) ;
                topRightBack    = position + Vector3.Transform( (_xComp * _delta)  + (_axisVector * _height), _rotation ) ;

                bottomLeftFront     = position + Vector3.Transform((_xComp * -_delta), _rotation);
                bottomLeftBack      = position + Vector3.Transform((_yComp * _delta), _rotation);
                bottomRightFront    = position + Vector3.Transform((_yComp * -_delta), _rotation);
                bottomRightBack     = position + Vector3.Transform((_xComp * _delta), _rotation);
            }

            /// <summary>
            /// Creates the bounding box after creating the points(corners)
            /// </summary>
            private void CreateBoundingBox()
            {
                // face1, face2, face5 and face6 are the four sides, face3 is the top and face4 the
                // bottom. The order of the three corners only sets an initial normal direction,
                // which FixBoxNormals corrects.
                Plane face1 = new Plane(topLeftFront, topRightFront, bottomLeftFront);
                Plane face2 = new Plane(topRightBack, topLeftBack, bottomLeftBack);
                Plane face3 = new Plane(topRightFront, topLeftFront, topLeftBack);
                Plane face4 = new Plane(bottomLeftFront, bottomRightFront, bottomLeftBack);
                Plane face5 = new Plane(topLeftBack, topLeftFront, bottomLeftBack);
                Plane face6 = new Plane(topRightFront, topRightBack, bottomRightBack);

                _boundingPlanes = new List<Plane>() { face1, face2, face3, face4, face5, face6 };
                FixBoxNormals();
            }

            /// <summary>
            /// Flips every bounding plane that has the centre of the cube on its positive side.
            /// </summary>
            private void FixBoxNormals()
            {
                Vector3 avg;
                // The mean of all eight corners is the box centre; in the example above it is
                // (0,0,2) relative to the position.
                avg = (topLeftFront + topRightFront + topLeftBack + topRightBack + bottomLeftFront + bottomRightFront + bottomLeftBack + bottomRightBack);
                avg /= 8f;

                for (int i = 0; i < _boundingPlanes.Count; i++)
                {
                    // Normal * -D is the plane's point nearest the origin. When the centre is on
                    // the positive side the plane is negated, so every normal points away from the
                    // centre. IntersectsBoundingPlanes needs this because it treats the negative
                    // side as inside.
                    Vector3 u = _boundingPlanes[i].Normal * -_boundingPlanes[i].D;
                    Vector3 v = avg - u;
                    if (Vector3.Dot(v, _boundingPlanes[i].Normal) > 0)
                    {
                        Plane p = _boundingPlanes.ElementAt(i);
                        p.Normal = -_boundingPlanes[i].Normal;
                        p.D = -_boundingPlanes[i].D;
                        p.Normalize();
                        _boundingPlanes[i] = p;
                    }
                }
            }
            #endregion

            #region create methods
            /// <summary>
            /// This order fixes the vertex numbers 0 to 7 that CreateCubeIndices resolves by
            /// position.
            /// </summary>
            private List<VertexPositionColor> CreateCubeVertices()
            {

                return new List<VertexPositionColor>()
                {
                    new VertexPositionColor(topLeftFront,_color),
                    new VertexPositionColor(topRightFront,_color),
                    new VertexPositionColor(topLeftBack,_color),
                    new VertexPositionColor(topRightBack,_color),
                    new VertexPositionColor(bottomLeftFront,_color),
                    new VertexPositionColor(bottomRightFront,_color),
                    new VertexPositionColor(bottomLeftBack,_color),
                    new VertexPositionColor(bottomRightBack,_color)
                };
            }
            private List<short> CreateCubeIndices()
            {

                // Each corner is resolved to its index in _vertices by position. With distinct
                // corners this gives a fixed pattern, e.g. Front is 0,4,1 then 1,4,5: two
                // triangles per face, six faces, 36 indices. When corners coincide, as with width
                // 0, FindIndex returns the first match. UpdatePosition rebuilds _vertices but not
                // _indices; the pattern still holds because the corners keep their order.
                return new List<short>()
            {
                //Front
                (short)_vertices.FindIndex(v=> v.Position == topLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == topRightFront),

                (short)_vertices.FindIndex(v=> v.Position == topRightFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightFront),

                //Back
                (short)_vertices.FindIndex(v=> v.Position == topLeftBack),
                (short)_vertices.FindIndex(v=> v.Position == topRightBack),
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),

                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),
                (short)_vertices.FindIndex(v=> v.Position == topRightBack),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightBack),

                //Top
                (short)_vertices.FindIndex(v=> v.Position == topLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == topRightFront),
                (short)_vertices.FindIndex(v=> v.Position == topLeftBack),

                (short)_vertices.FindIndex(v=> v.Position == topLeftBack),
                (short)_vertices.FindIndex(v=> v.Position == topRightFront),
                (short)_vertices.FindIndex(v=> v.Position == topRightBack),

                //Bottom
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),

                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightBack),

                //Left
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == topLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),

                (short)_vertices.FindIndex(v=> v.Position == bottomLeftBack),
                (short)_vertices.FindIndex(v=> v.Position == topLeftFront),
                (short)_vertices.FindIndex(v=> v.Position == topLeftBack),

                //Right
                (short)_vertices.FindIndex(v=> v.Position == bottomRightFront),
                (short)_vertices.FindIndex(v=> v.Position == topRightFront),
                (short)_vertices.FindIndex(v=> v.Position == bottomRightBack),

                (short)_vertices.FindIndex(v=> v.Position == bottomRightBack),
                (short)_vertices.FindIndex(v=> v.Position == topRightFront),
                (short)_vertices.FindIndex(v=> v.Position == topRightBack),
                };

            }
            #endregion

        }
    }
}
