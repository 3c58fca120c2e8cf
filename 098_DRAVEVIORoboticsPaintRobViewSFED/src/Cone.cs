/*
 * Builds an axis-coloured cone: a 32-point base circle around a centre pushed along the rotated
 * axis, an apex, a triangle fan for drawing and six planes for ray picking. The constructor in
 * GraphicsFactory.cs calls SetComponentRotation, then CreateConePoints, then CreateBoundingBox.
 * That order matters because GetCirclePoints reads _componentRotation and _baseCircleCenter, and
 * the planes read _baseCirclePoints and _topPoint.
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
        internal partial class Cone
        {
            #region Construction methods

            /// <summary>
            /// _topPoint is an offset, not a position: the apex is _baseCircleCenter + _topPoint.
            /// Example: origin position, axis X, identity rotation, offset 10 and height 5 give
            /// centre (10,0,0) and apex (15,0,0).
            /// </summary>
            private void CreateConePoints(Vector3 position)
            {
                Vector3 rotatedAxisVector = Vector3.Transform(_axisVector, _rotation);
                _topPoint = rotatedAxisVector * _height;
                _baseCircleCenter = position + (rotatedAxisVector * _offset);
                _baseCirclePoints = GetCirclePoints();
            }

            /// <summary>
            /// Based on the axis. Set the different orientations for each 
            /// coordinate system.
            /// </summary>
            private void SetComponentRotation()
            {
                // The circle is generated in the XY plane, and these rotations turn it
                // perpendicular to the X or Y axis. For Z it already is, so the constructor's
                // Identity stays.
                if( _axisVector == Vector3.UnitX)
                {
                    _componentRotation = Matrix.CreateRotationY( (float)Math.PI * -0.5f );
                }
                else if( _axisVector == Vector3.UnitY)
                {
                    _componentRotation = Matrix.CreateRotationX((float)Math.PI * 0.5f);
                }
                else if( _axisVector == Vector3.UnitZ)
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
                // Vertex 0 is the apex and the base points follow at 1..32, which is the numbering
                // CreateConeIndices assumes.
                VertexPositionColor coneMidPoint = new VertexPositionColor(_baseCircleCenter + _topPoint, _color);
                _vertices = new List<VertexPositionColor>();
                _vertices.Add(coneMidPoint);

                foreach (Vector3 location in _baseCirclePoints)
                    _vertices.Add(new VertexPositionColor(location, _color));
            }

            private void CreateConeIndices()
            {
                _indices = new List<short>();
                
                // Makes 31 triangles (i, i+1, apex). The lines below close the fan with (32, 1,
                // apex), giving 32 triangles and 96 indices, with no base cap.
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
                // would and no point repeats. Sin goes to X and cos to Y, rounded to 4 decimals;
                // then the axis rotation, the cone's rotation and the move to the centre apply in
                // that order.
                double twoPiOver32OnTheUnitCircle = (MathHelper.TwoPi / _pointsOnCircle);

                for (int i = 1; i <= _pointsOnCircle; i++)
                {
                    Vector3 point = new Vector3((float)Math.Round(Math.Sin(twoPiOver32OnTheUnitCircle * i) * _radius, 4), (float)Math.Round(Math.Cos(twoPiOver32OnTheUnitCircle * i) * _radius, 4), 0);
                    point = Vector3.Transform(point, _componentRotation);
                    Vector3 result = _baseCircleCenter + Vector3.Transform(point, _rotation);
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

                // Indices 0, 8, 16, 24 pick four base points a quarter-circle apart, forming a
                // square inscribed in the base circle.
                for (int i = 0; i < 4; i++ )
                    cordinates.Add((_baseCirclePoints.Count / 4) * i);

                Vector3 v1 = _baseCirclePoints.ElementAt(cordinates[0]);
                Vector3 v2 = _baseCirclePoints.ElementAt(cordinates[1]);
                Vector3 v3 = _baseCirclePoints.ElementAt(cordinates[2]);
                Vector3 v4 = _baseCirclePoints.ElementAt(cordinates[3]);

                // The four sides extrude the square's edges along _topPoint, bb5 caps it at apex
                // height and bb6 is the base. Their normal directions depend only on point order
                // and are corrected by FixBoxNormals.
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
                for (int i = 0; i < cordinates.Count;i++)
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
                    // Normal * -D is the plane's point nearest the origin. A positive dot puts avg
                    // on the normal's side, so the plane is negated. Afterwards the centre is on
                    // the negative side of all six planes, which IntersectsBoundingPlanes treats
                    // as inside.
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
