/*
 * Builds a cone oriented by a normalized direction _next rather than a rotation. The base centre
 * sits 20 units along _next from the position, the apex a further _height along _next, with a
 * 32-point base circle, a triangle fan and six picking planes. The constructor in
 * GraphicsFactory.cs normalizes _next, sets _componentRotation, then calls CreateConePoints and
 * CreateBoundingBox, so the circle has its rotation and centre before the planes read it.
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
        internal partial class Cone2
        {
            #region Construction methods


            private void CreateConePoints(Vector3 position)
            {
                // XNA's world matrix stores the negated forward vector as its Z row, so passing
                // -_next makes UnitZ transform to _next, and _topPoint becomes _next * _height.
                // Example: origin position, _next (1,0,0) and height 5 give centre (20,0,0),
                // offset (5,0,0) and apex (25,0,0).
                Matrix world = Matrix.CreateWorld(Vector3.Zero, -1 * _next, Vector3.UnitZ);
                _baseCircleCenter = position + _next * 20f;

                _topPoint = Vector3.UnitZ * _height;
                _topPoint = Vector3.Transform(_topPoint, world);

                _baseCirclePoints = GetCirclePoints();
            }

            /// <summary>
            /// Based on the axis. Set the different orientations for each 
            /// coordinate system.
            /// </summary>
            private void SetComponentRotation()
            {
                if (_axisVector == Vector3.UnitX)
                {
                    _componentRotation = Matrix.CreateRotationY((float)Math.PI * -0.5f);
                }
                else if (_axisVector == Vector3.UnitY)
                {
                    _componentRotation = Matrix.CreateRotationX((float)Math.PI * 0.5f);
                }
                else if (_axisVector == Vector3.UnitZ)
                {
                    //not needed
                }
            }

            #endregion


            #region create methods

            /// <summary>
            /// Create vertices for a cone
            /// </summary>
            private void CreateConeVertices()
            {
                // Vertex 0 is the apex at centre plus offset, and the base points follow at 1..32.
                VertexPositionColor coneMidPoint = new VertexPositionColor(_baseCircleCenter + _topPoint, _color);
                _vertices = new List<VertexPositionColor>();
                _vertices.Add(coneMidPoint);

                foreach (Vector3 location in _baseCirclePoints)
                    _vertices.Add(new VertexPositionColor(location, _color));
            }

            private void CreateConeIndices()
            {
                _indices = new List<short>();

                // Builds a fan of (i, i+1, apex) for i = 1..31; the lines after the loop close the
                // seam with (32, 1, apex). That gives 32 triangles and 96 indices, with no base
                // cap.
                for (int i = 1; i < _baseCirclePoints.Count; i++)
                {
                    _indices.Add((short)(i));
                    _indices.Add((short)(i + 1));
                    _indices.Add((short)(0));
                }

                _indices.Add((short)(_baseCirclePoints.Count));
                _indices.Add((short)(1));
                _indices.Add((short)(0));
            }

            /// <summary>
            /// Retrieve cpoints of a circle
            /// </summary>
            /// <returns>List of ponits</returns>
            private List<Vector3> GetCirclePoints()
            {
                List<Vector3> points = new List<Vector3>();
                // One step is 2π/32. i runs 1..32, so the last point at 2π stands where angle 0
                // would and no point repeats. Coordinates are rounded to 4 decimals.
                double twoPiOver32OnTheUnitCircle = (MathHelper.TwoPi / _pointsOnCircle);

                // Here the forward vector is _next itself. The matrix maps X and Y onto its right
                // and up vectors, both perpendicular to _next, so with identity _componentRotation
                // the circle lies across _next.
                Matrix world = Matrix.CreateWorld(Vector3.Zero, _next, Vector3.UnitZ);

                for (int i = 1; i <= _pointsOnCircle; i++)
                {
                    Vector3 point = new Vector3((float)Math.Round(Math.Sin(twoPiOver32OnTheUnitCircle * i) * _radius, 4), (float)Math.Round(Math.Cos(twoPiOver32OnTheUnitCircle * i) * _radius, 4), 0);
                    point = Vector3.Transform(point, _componentRotation);
                    Vector3 result = _baseCircleCenter + Vector3.Transform(point, world);
                    points.Add(result);
                }

                return points;
            }
            /// <summary>
            /// Create the bounding box around the cone
            /// </summary>
            private void CreateBoundingBox()
            {
                List<int> cordinates = new List<int>();

                // Indices 0, 8, 16, 24 pick four base points a quarter-circle apart, a square
                // inscribed in the base circle. The planes below extrude it along _topPoint into a
                // prism with a base, a cap and four sides.
                for (int i = 0; i < 4; i++)
                    cordinates.Add((_baseCirclePoints.Count / 4) * i);

                Vector3 v1 = _baseCirclePoints.ElementAt(cordinates[0]);
                Vector3 v2 = _baseCirclePoints.ElementAt(cordinates[1]);
                Vector3 v3 = _baseCirclePoints.ElementAt(cordinates[2]);
                Vector3 v4 = _baseCirclePoints.ElementAt(cordinates[3]);

                Plane bb1 = new Plane(v1, v2, v1 + _topPoint);
                Plane bb2 = new Plane(v2, v3, v2 + _topPoint);
                Plane bb3 = new Plane(v3, v4, v3 + _topPoint);
                Plane bb4 = new Plane(v4, v1, v4 + _topPoint);
                Plane bb5 = new Plane(v1 + _topPoint, v2 + _topPoint, v3 + _topPoint);
                Plane bb6 = new Plane(v1, v2, v3);

                _boundingPlanes = new List<Plane>() { bb1, bb2, bb3, bb4, bb5, bb6 };
                Vector3 avg = Vector3.Zero;

                // Eight points averaged give about _baseCircleCenter + _topPoint/2, the middle of
                // the prism.
                for (int i = 0; i < cordinates.Count; i++)
                {
                    avg += _baseCirclePoints[cordinates[i]];
                    avg += (_baseCirclePoints[cordinates[i]] + _topPoint);
                }

                avg /= cordinates.Count * 2;
                FixBoxNormals(avg);
            }


            /// <summary>
            /// Flips every bounding plane that has the given centre on its positive side.
            /// </summary>
            private void FixBoxNormals(Vector3 avg)
            {
                for (int i = 0; i < _boundingPlanes.Count; i++)
                {
                    // Normal * -D is the plane's point nearest the origin. Planes with the centre
                    // on their positive side are negated, so the centre ends on the negative side
                    // of all six, as IntersectsBoundingPlanes expects.
                    Vector3 u = _boundingPlanes[i].Normal * -_boundingPlanes[i].D;
                    Vector3 v = avg - u;
                    if (Vector3.Dot(v, _boundingPlanes[i].Normal) > 0)
                    {
                        Plane p = _boundingPlanes[i];
                        p.Normal = -_boundingPlanes[i].Normal;
                        p.D = -_boundingPlanes[i].D;
                        p.Normalize();
                        _boundingPlanes[i] = p;
                    }
                }
            }

            #endregion
        }
    }
}
