/*
 * Builds the geometry and ray hit tests for simple 3D markers drawn with XNA: a Cube and a Cone
 * that share the IShape contract, and a separate lit Sphere. Each shape computes its corner or
 * circle points from a position, an axis turned by a quaternion, and its sizes. From those points
 * it derives a vertex list, a triangle index list and, for the Cube and Cone, six planes whose
 * normals point outward. Intersects walks those planes to find the nearest face a ray hits inside
 * the volume, so picking uses the planes while drawing uses the vertex and index lists. For the
 * Cube and Cone, UpdatePosition rebuilds points, planes and vertices, while the index lists are
 * built once and reused.
 */
using DRAVEVIO.Robotics.Paint.RobView.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    /// <summary>
    /// Groups the shape classes so they share the palette and GetBrushColor; it holds no instance
    /// state of its own.
    /// </summary>
    public class GraphicsFactory
    {
        /// <summary>
        /// Fifteen colors indexed by brush number minus one, wrapping every fifteen brushes.
        /// </summary>
        public static Color[] DefaultColors = new Color[]{ Color.Maroon, Color.Red, Color.Orange,
          Color.Yellow, Color.Green, Color.Blue, Color.Purple, Color.Gray, Color.Silver,
          Color.Gold, Color.Goldenrod, Color.IndianRed, Color.Cyan, Color.Tan, Color.Teal};

        /// <summary>
        /// Returned for the off brush; a Cone also starts with this transparent color until
        /// UpdateBrushColor is called.
        /// </summary>
        private static Color OffBrushColor = Color.Transparent;

        /// <summary>
        /// The off brush gets OffBrushColor, and any other number n picks DefaultColors[(n - 1) %
        /// 15]. For example, brush 1 gives index 0 (Maroon), brush 6 gives index 5 (Blue) and brush
        /// 16 wraps back to index 0. The formula expects numbers from 1 upward, since C# % keeps
        /// the sign of a negative left side.
        /// </summary>
        private static Color GetBrushColor(int currentBrushNumber)
        {
          if (currentBrushNumber == RapidProgram.OFF_BRUSH)
          {
            return OffBrushColor;
          }
        //select one of the 15 default colors
        return DefaultColors[(currentBrushNumber - 1) % DefaultColors.Length];
      }


    /// <summary>
    /// Contract shared by Cube and Cone so callers can move, draw and pick them the same way;
    /// Intersects returns the distance along the ray, or null.
    /// </summary>
    internal interface IShape
        {
            void UpdatePosition(Vector3 newPosition);
            bool Visible { set; get; }
            List<VertexPositionColor> Vertices { get; }
            List<short> Indices { get; }
            float? Intersects(Ray ray);
        }

        /// <summary>
        /// Box-shaped marker along one axis. Its cross-section is a square whose corners lie at
        /// plus and minus half the width on the two unit axes other than the marker axis, so seen
        /// along the axis it is a diamond, extruded by height along that axis.
        /// </summary>
        internal class Cube : IShape
        {

            /// <summary>
            /// World-space corners. LeftFront and RightBack sit at minus and plus half width on
            /// _xComp, LeftBack and RightFront at plus and minus half width on _yComp, and the top
            /// four are the bottom four moved by height along the rotated axis.
            /// </summary>
            Vector3 topLeftFront, topLeftBack, topRightFront, topRightBack;
            Vector3 bottomLeftFront, bottomLeftBack, bottomRightFront, bottomRightBack;
            Color _color;
            List<VertexPositionColor> _vertices;
            List<short> _indices;
            List<Plane> _boundingPlanes;
            /// <summary>
            /// The two unit directions across the marker axis along which the corners are spread.
            /// </summary>
            Vector3 _xComp, _yComp;
            /// <summary>
            /// _delta is half the width and _height the extent along the axis.
            /// </summary>
            float _delta, _height;
            Quaternion _rotation;
            Vector3 _position;
            Vector3 _axisVector;

            /// <summary>
            /// Takes the axis direction and color from AxisInfo, picks the cross directions, then
            /// places corners and planes; vertices and indices wait until first read.
            /// </summary>
            public Cube(Axis axis, Vector3 position, Quaternion rotation, float height, float width)
            {
                AxisInfo axisInfo = new AxisInfo(axis);



                _axisVector = axisInfo.Vector;
                _color = axisInfo.Color;
                // A width of 2, for example, puts each corner 1 unit from the axis.
                _delta = width / 2.0f;
                _xComp = Vector3.UnitX;
                _yComp = Vector3.UnitY;

                // Uses the two unit axes other than the marker axis: Z keeps X and Y, Y replaces Y
                // with Z, and X replaces X with Z. An axis vector equal to none of the three keeps
                // X and Y.
                if (_axisVector == Vector3.UnitZ)
                    _yComp = Vector3.UnitY;
                else
                  if (_axisVector == Vector3.UnitY)
                    _yComp = Vector3.UnitZ;
                  else
                      if (_axisVector == Vector3.UnitX)
                        _xComp = Vector3.UnitZ;


                _height = height;
                _rotation = rotation;
                _position = position;

                // Corners must exist first, because CreateBoundingBox builds every plane from
                // them.
                PlaceCorners(_position);
                CreateBoundingBox();

            }
            /// <summary>
            /// Visible and ForceDraw default to false.
            /// </summary>
            public bool Visible { get; set; }
            public bool ForceDraw { get; set; }
            /// <summary>
            /// Built on first read from the current corners and then kept; UpdatePosition replaces
            /// it.
            /// </summary>
            public List<VertexPositionColor> Vertices
            {
                get
                {
                    if (_vertices == null)
                    {
                        _vertices = CreateCubeVertices();
                    }
                    return _vertices;
                }
            }

            /// <summary>
            /// Built on first read by searching _vertices, so Vertices must have been read before
            /// this, or _vertices is still null. Corner slots in the vertex list never change, so
            /// these indices stay valid after UpdatePosition.
            /// </summary>
            public List<short> Indices
            {
                get
                {
                    if (_indices == null)
                    {
                        _indices = CreateCubeIndices();
                    }
                    return _indices;
                }
            }

            /// <summary>
            /// Recomputes corners from the new position with the stored rotation and sizes, then
            /// the planes and vertices; vertex order is unchanged, so the cached indices still
            /// match.
            /// </summary>
            public void UpdatePosition(Vector3 newPosition)
            {
                PlaceCorners(newPosition);
                CreateBoundingBox();
                _vertices = CreateCubeVertices();
            }

            /// <summary>
            /// Returns the distance to the nearest face whose hit point lies strictly inside all
            /// five other planes, or null if no face qualifies. Because every normal points
            /// outward, a point is inside a plane when it sits on the negative side of that plane's
            /// normal.
            /// </summary>
            public float? Intersects(Ray ray)
            {
                float[] distances = new float[_boundingPlanes.Count];

                float? minimumDistance = null;
                int nDistances = 0;

                for (int p = 0; p < _boundingPlanes.Count; p++)
                {
                    Plane currentPlane = _boundingPlanes.ElementAt(p);

                    // XNA gives null when the ray does not reach the plane, for example when the
                    // ray runs parallel to it.
                    float? distance = ray.Intersects(currentPlane);

                    if (distance != null)
                    {
                        // Only faces nearer than the best accepted hit so far are checked further;
                        // while nothing is accepted, every reached face is checked.
                        if (!minimumDistance.HasValue || distance < minimumDistance)
                        {
                            Vector3 hit = ray.Position + ray.Direction * (float)distance;

                            bool pass = true;
                            // Tests the hit against each other plane; the face the hit was found
                            // on just records 0.
                            for (int d = 0; d < _boundingPlanes.Count; d++)
                            {
                                if (d == p)
                                {
                                    distances[nDistances++] = 0;
                                    continue;
                                }

                                Plane compPlane = _boundingPlanes.ElementAt(d);

                                // Point on the plane at -D along its unit normal; dotting the
                                // normal with (that point - hit) gives -(Normal·hit + D). For
                                // example, with normal (1,0,0) and D = -2 (the plane x = 2), a hit
                                // at x = 1.5 gives 0.5 (inside) and a hit at x = 3 gives -1.
                                Vector3 toHit = (compPlane.Normal * -compPlane.D) - hit;
                                float dist = Vector3.Dot(compPlane.Normal, toHit);

                                // A hit on or outside another plane, including one exactly on an
                                // edge, rejects this face and resets the counter for the next
                                // face.
                                if (dist <= 0)
                                {
                                    pass = false; nDistances = 0;
                                    break;
                                }
                                distances[nDistances++] = dist;
                            }

                            // pass stays true only when the inner loop ran to its end, which
                            // stores one entry per plane, so the count equals the plane count
                            // here.
                            if (pass)
                            {
                                minimumDistance = distance;
                                if (nDistances != _boundingPlanes.Count)
                                {
                                    throw new Exception();
                                }
                                nDistances = 0;
                            }
                        }
                    }
                }
                return minimumDistance;
            }

            /// <summary>
            /// Offsets each corner along the cross directions and axis before rotating, so the
            /// shape turns about position. For axis Z, width 2, height 5 and no rotation, the
            /// bottom corners are position + (-1,0,0), (0,1,0), (0,-1,0) and (1,0,0), and the top
            /// corners add (0,0,5).
            /// </summary>
            void PlaceCorners(Vector3 position)
            {
                topLeftFront = position + Vector3.Transform(_xComp * -_delta + _axisVector * _height, _rotation);

                topLeftBack = position + Vector3.Transform(_yComp * _delta + _axisVector * _height, _rotation);

                topRightFront = position + Vector3.Transform(_yComp * -_delta + _axisVector * _height, _rotation);

                topRightBack = position + Vector3.Transform(_xComp * _delta + _axisVector * _height, _rotation);

                bottomLeftFront = position + Vector3.Transform(_xComp * -_delta, _rotation);

                bottomLeftBack = position + Vector3.Transform(_yComp * _delta, _rotation);

                bottomRightFront = position + Vector3.Transform(_yComp * -_delta, _rotation);

                bottomRightBack = position + Vector3.Transform(_xComp * _delta, _rotation);
            }

            /// <summary>
            /// Each plane passes through three corners of its face; front, back, left and right are
            /// the sides between adjacent corners, and top and bottom are the ends. Point order
            /// sets which way each normal faces, so FixBoxNormals turns them afterwards.
            /// </summary>
            void CreateBoundingBox()
            {
                Plane front = new Plane(topLeftFront, topRightFront, bottomLeftFront);

                Plane back = new Plane(topRightBack, topLeftBack, bottomLeftBack);

                Plane top = new Plane(topRightFront, topLeftFront, topLeftBack);

                Plane bottom = new Plane(bottomLeftFront, bottomRightFront, bottomLeftBack);

                Plane left = new Plane(topLeftBack, topLeftFront, bottomLeftBack);

                Plane right = new Plane(topRightFront, topRightBack, bottomRightBack);

                _boundingPlanes = new List<Plane> { front, back, top, bottom, left, right };

                FixBoxNormals();
            }

            /// <summary>
            /// Flips any plane whose normal points toward the centroid of the eight corners, so
            /// every normal points out of the box, which Intersects relies on.
            /// </summary>
            void FixBoxNormals()
            {
                //Fix the box so that normals are all pointing out
                Vector3 avg = topLeftFront + topRightFront +
                               topLeftBack + topRightBack +
                               bottomLeftFront + bottomRightFront +
                               bottomLeftBack + bottomRightBack;
                avg = avg / 8.0f;

                for (int i = 0; i < _boundingPlanes.Count; i++)
                {
                    // XNA planes satisfy Normal·P + D = 0, so with a unit normal the point Normal
                    // * -D lies on the plane.
                    Vector3 pointOnPlane = _boundingPlanes[i].Normal * -_boundingPlanes[i].D;

                    // A positive dot means the centroid is on the normal's side, so this normal
                    // points inward.
                    if (Vector3.Dot(avg - pointOnPlane, _boundingPlanes[i].Normal) > 0)
                    {
                        // Plane is a struct, so this is a copy that must be stored back into the
                        // list after flipping.
                        var item = _boundingPlanes.ElementAt(i);

                        item.Normal = -_boundingPlanes[i].Normal;
                        item.D = -_boundingPlanes[i].D;

                        item.Normalize();
                        _boundingPlanes[i] = item;
                    }
                }
            }

            /// <summary>
            /// Fixed order, all in the axis color: the four top corners, then the four bottom ones,
            /// so topLeftFront is index 0 and bottomRightBack index 7.
            /// </summary>
            private List<VertexPositionColor> CreateCubeVertices()
            {
                return new List<VertexPositionColor>
                {
                    new VertexPositionColor(topLeftFront, _color),
                    new VertexPositionColor(topRightFront, _color),
                    new VertexPositionColor(topLeftBack, _color),
                    new VertexPositionColor(topRightBack, _color),

                    new VertexPositionColor(bottomLeftFront, _color),
                    new VertexPositionColor(bottomRightFront, _color),
                    new VertexPositionColor(bottomLeftBack, _color),
                    new VertexPositionColor(bottomRightBack, _color),
                };
            }

            /// <summary>
            /// Two triangles per face, 36 indices in all, each looked up by position; with the
            /// CreateCubeVertices order, the first triangle is 0, 4, 1. With zero width, corners
            /// coincide and FindIndex returns the first match.
            /// </summary>
            private List<short> CreateCubeIndices()
            {
                return new List<short> {
                (short) _vertices.FindIndex(v => v.Position == topLeftFront),
                (short) _vertices.FindIndex(v => v.Position == bottomLeftFront),
                (short) _vertices.FindIndex(v => v.Position == topRightFront),


                (short) _vertices.FindIndex(v => v.Position == topRightFront),
                (short) _vertices.FindIndex(v => v.Position == bottomLeftFront),
                (short) _vertices.FindIndex(v => v.Position == bottomRightFront),


                (short) _vertices.FindIndex(v => v.Position == topLeftBack),
                (short) _vertices.FindIndex(v => v.Position == topRightBack),
                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),

                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),
                (short) _vertices.FindIndex(v => v.Position == topRightBack),
                (short) _vertices.FindIndex(v => v.Position == bottomRightBack),

                (short) _vertices.FindIndex(v => v.Position == topLeftFront),
                (short) _vertices.FindIndex(v => v.Position == topRightFront),
                (short) _vertices.FindIndex(v => v.Position == topLeftBack),

                (short) _vertices.FindIndex(v => v.Position == topLeftBack),
                (short) _vertices.FindIndex(v => v.Position == topRightFront),
                (short) _vertices.FindIndex(v => v.Position == topRightBack),

                (short) _vertices.FindIndex(v => v.Position == bottomLeftFront),
                (short) _vertices.FindIndex(v => v.Position == bottomRightFront),
                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),

                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),
                (short) _vertices.FindIndex(v => v.Position == bottomRightFront),
                (short) _vertices.FindIndex(v => v.Position == bottomRightBack),

                (short) _vertices.FindIndex(v => v.Position == bottomLeftFront),
                (short) _vertices.FindIndex(v => v.Position == topLeftFront),
                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),

                (short) _vertices.FindIndex(v => v.Position == bottomLeftBack),
                (short) _vertices.FindIndex(v => v.Position == topLeftFront),
                (short) _vertices.FindIndex(v => v.Position == topLeftBack),

                (short) _vertices.FindIndex(v => v.Position == bottomRightFront),
                (short) _vertices.FindIndex(v => v.Position == bottomRightBack),
                (short) _vertices.FindIndex(v => v.Position == topRightFront),

                (short) _vertices.FindIndex(v => v.Position == topRightFront),
                (short) _vertices.FindIndex(v => v.Position == bottomRightBack),
                (short) _vertices.FindIndex(v => v.Position == topRightBack),
            };
            }
        }

        /// <summary>
        /// Marker made of a ring of points around a base center plus an apex along the rotated
        /// axis. Only the side surface is triangulated, and the hit test uses a square prism
        /// inscribed in the base circle.
        /// </summary>
        internal class Cone : IShape
        {
            List<VertexPositionColor> _vertices;
            List<short> _indices;
            List<Vector3> _baseCirclePoints;
            Vector3 _baseCircleCenter;
            Vector3 _topPoint;
            Color _color;
            float _radius;
            /// <summary>
            /// Points on the base circle; the index and plane code take the count from the point
            /// list.
            /// </summary>
            int _pointsOnCircle = 32;
            List<Plane> _boundingPlanes;
            Vector3 _axisVector;
            /// <summary>
            /// Extra turn that lays the circle, built in the XY plane, across the marker axis;
            /// stays identity for Z.
            /// </summary>
            Matrix _componentRotation;
            Vector3 _position;
            Quaternion _rotation;

            float _offset, _height;

            /// <summary>
            /// The component rotation is set before the points, because GetCirclePoints applies it.
            /// </summary>
            public Cone(Axis axis, Vector3 position, Quaternion rotation, float offset,
                        float radius, float height)
            {
                AxisInfo axisInfo = new AxisInfo(axis);

                _axisVector = axisInfo.Vector;
                _color = OffBrushColor;
                _position = position;
                _rotation = rotation;
                _offset = offset;
                _height = height;
                _radius = radius;

                _componentRotation = Matrix.Identity;
                SetComponentRotation();

                CreateConePoints(_position);
                CreateBoundingBox();
            }

            /// <summary>
            /// Built on first read; UpdatePosition rebuilds it, but UpdateBrushColor does not.
            /// </summary>
            public List<VertexPositionColor> Vertices
            {
                get
                {
                    if (_vertices == null)
                    {
                        CreateConeVertices();
                    }
                    return _vertices;
                }
            }

            /// <summary>
            /// Depends only on the circle point count, which does not change, so it stays valid
            /// after moves.
            /// </summary>
            public List<short> Indices
            {
                get
                {
                    if (_indices == null)
                    {
                        CreateConeIndices();
                    }
                    return _indices;
                }
            }

            public bool ForceDraw { get; set; }

            public bool Visible { get; set; }

            /// <summary>
            /// Points come first, because both the vertices and the planes read _baseCirclePoints
            /// and _topPoint.
            /// </summary>
            public void UpdatePosition(Vector3 newPosition)
            {
                _position = newPosition;
                CreateConePoints(_position);
                CreateConeVertices();
                CreateBoundingBox();
            }

            /// <summary>
            /// Changes only the stored color; the vertex list keeps the old color until Vertices is
            /// first read or UpdatePosition rebuilds it.
            /// </summary>
            public void UpdateBrushColor(int newBrushNumber)
            {
                _color = GetBrushColor(newBrushNumber);
            }

            /// <summary>
            /// Same test as Cube.Intersects, run against the six planes of the inscribed square
            /// prism, so the result approximates the cone rather than its exact surface.
            /// </summary>
            public float? Intersects(Ray ray)
            {
                float[] distances = new float[_boundingPlanes.Count];

                float? minDist = null;
                int nDists = 0;

                for (int p = 0; p < _boundingPlanes.Count; p++)
                {
                    Plane plane = _boundingPlanes.ElementAt(p);
                    float? dist = ray.Intersects(plane);

                    if (dist != null)
                    {
                        if (minDist == null || dist < minDist)
                        {
                            Vector3 hit = ray.Position + ray.Direction * (float)dist;

                            bool success = true;
                            for (int d = 0; d < _boundingPlanes.Count; d++)
                            {
                                if (d == p)
                                {
                                    distances[nDists++] = 0;
                                    continue;
                                }

                                Plane comp_plane = _boundingPlanes.ElementAt(d);

                                Vector3 to_hit = (comp_plane.Normal * -comp_plane.D) - hit;
                                float d2 = Vector3.Dot(comp_plane.Normal, to_hit);

                                if (d2 <= 0)
                                {
                                    success = false; nDists = 0;
                                    break;
                                }
                                distances[nDists++] = d2;
                            }
                            if (success)
                            {
                                minDist = dist;
                                if (nDists != _boundingPlanes.Count)
                                {
                                    throw new Exception();
                                }
                                nDists = 0;
                            }
                        }
                    }
                }
                return minDist;
            }

            /// <summary>
            /// _topPoint is an offset from the base center, not a position. With no rotation, axis
            /// Z, offset 1 and height 3, the base center is position + (0,0,1) and the apex is
            /// position + (0,0,4).
            /// </summary>
            void CreateConePoints(Vector3 position)
            {
                Vector3 tiltedAxisVector = Vector3.Transform(_axisVector, _rotation);

                _topPoint = tiltedAxisVector * _height;

                _baseCircleCenter = position + tiltedAxisVector * _offset;

                // _baseCircleCenter must already be set, since GetCirclePoints builds around it.
                _baseCirclePoints = GetCirclePoints();
            }

            /// <summary>
            /// Turns -90° about Y for the X axis and 90° about X for the Y axis, which moves the
            /// circle's Z normal onto the axis line; other axis vectors keep the identity set in
            /// the constructor.
            /// </summary>
            private void SetComponentRotation()
            {
                if (_axisVector == Vector3.UnitX)
                {
                    _componentRotation = Matrix.CreateRotationY(MathHelper.ToRadians(-90));
                }
                else
                if (_axisVector == Vector3.UnitY)
                {
                    _componentRotation = Matrix.CreateRotationX(MathHelper.ToRadians(90));
                }
            }

            /// <summary>
            /// Apex at index 0, then the circle points at 1 to 32 in angle order, which
            /// CreateConeIndices relies on.
            /// </summary>
            private void CreateConeVertices()
            {
                VertexPositionColor topPoint = new VertexPositionColor(_baseCircleCenter + _topPoint, _color);

                _vertices = new List<VertexPositionColor>();

                _vertices.Add(topPoint);
                foreach (Vector3 p in _baseCirclePoints)
                {
                    _vertices.Add(new VertexPositionColor(p, _color));
                }
            }

            /// <summary>
            /// Fans triangles (p, p + 1, apex) around the ring: 32 triangles and 96 indices for 32
            /// points, with the base left open.
            /// </summary>
            private void CreateConeIndices()
            {
                _indices = new List<short>();
                for (int p = 1; p < _baseCirclePoints.Count; p++)
                {
                    _indices.Add((short)(p));
                    _indices.Add((short)(p + 1));
                    _indices.Add(0);
                }
                //Last triangle connets the final and first point
                _indices.Add((short)(_baseCirclePoints.Count));
                _indices.Add(1);
                _indices.Add(0);
            }

            /// <summary>
            /// Steps i from 1 to 32 by 2π/32 radians (11.25°), so the last point at 2π repeats the
            /// starting direction. For radius 1 and i = 8, the point is (sin 90°, cos 90°, 0) = (1,
            /// 0, 0) before rotation.
            /// </summary>
            private List<Vector3> GetCirclePoints()
            {
                List<Vector3> points = new List<Vector3>();

                double angleStep = MathHelper.TwoPi / _pointsOnCircle;
                
                for (int i = 1; i <= _pointsOnCircle; i++)
                {
                    // Coordinates are rounded to four decimals before rotating.
                    Vector3 temp = new Vector3((float)Math.Round(Math.Sin(angleStep * i) * _radius, 4), (float)Math.Round(Math.Cos(angleStep * i) * _radius, 4), 0.0f);
                    // Lays the circle across the axis first, then applies the marker rotation and
                    // moves it to the base center.
                    temp = Vector3.Transform(temp, _componentRotation);
                    Vector3 point = _baseCircleCenter + Vector3.Transform(temp, _rotation);

                    points.Add(point);
                }

                return points;
            }
            
            /// <summary>
            /// Approximates the cone with a square prism. Four circle points a quarter turn apart,
            /// at list indices 0, 8, 16 and 24 for 32 points, form the base; the same points moved
            /// by _topPoint form the top.
            /// </summary>
            void CreateBoundingBox()
            {
                List<int> avgPositions = new List<int>();

                for (int p = 0; p < 4; p++)
                {
                    avgPositions.Add(_baseCirclePoints.Count / 4 * p);
                }

                Vector3 vec1 = _baseCirclePoints.ElementAt(avgPositions[0]);
                Vector3 vec2 = _baseCirclePoints.ElementAt(avgPositions[1]);
                Vector3 vec3 = _baseCirclePoints.ElementAt(avgPositions[2]);
                Vector3 vec4 = _baseCirclePoints.ElementAt(avgPositions[3]);

                // Each side plane runs through two neighboring base points and the first of them
                // raised by _topPoint, so it is parallel to the axis.
                Plane side1 = new Plane(vec1,
                                         vec2,
                                         vec1 + _topPoint);

                Plane side2 = new Plane(vec2,
                                         vec3,
                                         vec2 + _topPoint);

                Plane side3 = new Plane(vec3,
                                         vec4,
                                         vec3 + _topPoint);

                Plane side4 = new Plane(vec4,
                                         vec1,
                                         vec4 + _topPoint);
                // Cap at apex height through three raised corners.
                Plane side5 = new Plane(vec1 + _topPoint,
                                         vec2 + _topPoint,
                                         vec3 + _topPoint);

                // Base plane through three base corners.
                Plane side6 = new Plane(vec1,
                                         vec2,
                                         vec3);

                _boundingPlanes = new List<Plane> { side1, side2, side3, side4, side5, side6 };

                // Centroid of the prism's eight corners, used to turn every normal outward.
                Vector3 avg = Vector3.Zero;

                for (int q = 0; q < avgPositions.Count; q++)
                {
                    avg += _baseCirclePoints[avgPositions[q]];

                    avg += (_baseCirclePoints[avgPositions[q]] + _topPoint);
                }

                // Divides by 8: four base corners plus four raised corners.
                avg /= (avgPositions.Count * 2);

                FixBoxNormals(avg);
            }


            /// <summary>
            /// Same outward flip as Cube.FixBoxNormals, with the centroid passed in.
            /// </summary>
            private void FixBoxNormals(Vector3 avg)
            {

                for (int i = 0; i < _boundingPlanes.Count; i++)
                {
                    Vector3 pointOnPlane = _boundingPlanes[i].Normal * -_boundingPlanes[i].D;

                    // A positive dot means the centroid is on the normal's side, so the plane is
                    // flipped and stored back as a struct copy.
                    if (Vector3.Dot(avg - pointOnPlane, _boundingPlanes[i].Normal) > 0)
                    {
                        Plane item = _boundingPlanes[i];
                        item.Normal = -_boundingPlanes[i].Normal;
                        item.D = -_boundingPlanes[i].D;

                        item.Normalize();

                        _boundingPlanes[i] = item;
                    }
                }
            }
        }
      
        /// <summary>
        /// Lit sphere built from a latitude-longitude grid with per-vertex normals; it does not
        /// implement IShape and has no move or hit test. Color is written into the vertices only at
        /// construction.
        /// </summary>
        internal class Sphere
        {
            public Vector3 Position { get; private set; }

            public short[] Indices { get; private set; }

            public int Nindices { get; private set; }

            public int Nvertices { get; private set; }

            public float Alpha { get; set; }

            public Color Color { get; set; }

            public bool Visible { get; set; }

            public VertexPositionColorNormal[] Vertices { get; private set; }

            /// <summary>
            /// 15 rows by 15 columns, giving 225 vertices and 1350 indices.
            /// </summary>
            private float sphereRes = 15;

            /// <summary>
            /// Visible starts true here, unlike on Cube and Cone.
            /// </summary>
            public Sphere(float radius, Vector3 position, Color color)
            {
                Position = position;
                Color = color;
                Setup(radius);
                Visible = true;
            }

            /// <summary>
            /// Indices come first because CalculateNormals walks them, and the vertices must exist
            /// before their normals.
            /// </summary>
            void Setup(float radius)
            {
                Nvertices = (int)sphereRes * (int)sphereRes;
                Nindices = (int)sphereRes * (int)sphereRes * 6;
                CreateIndices();
                CreateSphereVertices(radius);
                CalculateNormals();
            }

            /// <summary>
            /// Two triangles for each grid cell, joining row i and column j to the next row and
            /// column; ip and jp wrap 14 back to 0. The vertex number is row * 15 + column, so cell
            /// (1, 2) uses 17, 32, 18 and 33.
            /// </summary>
            void CreateIndices()
            {
                Indices = new short[Nindices];

                int idx = 0;
                for (int i = 0; i < sphereRes; ++i)
                {
                    for (int j = 0; j < sphereRes; ++j)
                    {
                        int ip = (i == sphereRes - 1.0) ? 0 : i + 1;
                        int jp = (j == sphereRes - 1.0) ? 0 : j + 1;
                        short v0 = (short)(i * sphereRes + j);
                        short v2 = (short)(ip * sphereRes + j);
                        short v3 = (short)(i * sphereRes + jp);
                        short v1 = (short)(ip * sphereRes + jp);
                        Indices[idx++] = v0;
                        Indices[idx++] = v2;
                        Indices[idx++] = v3;
                        Indices[idx++] = v3;
                        Indices[idx++] = v2;
                        Indices[idx++] = v1;
                    }
                }
            }

            /// <summary>
            /// Stores each point at j + i * 15, with i as the latitude row, matching the numbering
            /// in CreateIndices. Rows 0 and 14 are the poles, so all 15 points in each of those
            /// rows coincide.
            /// </summary>
            void CreateSphereVertices(float radius)
            {
                Vertices = new VertexPositionColorNormal[Nvertices];
                // Math.Abs makes a negative radius act like a positive one.
                var generatePoint = new Vector3((float)Math.Abs(radius), 0, 0);

                for (int j = 0; j < sphereRes; ++j)
                {
                    float thetaStep = 360f / sphereRes;
                    for (int i = 0; i < sphereRes; ++i)
                    {
                        // 180 / 14 ≈ 12.86° per row, so the 15 rows span exactly 180°.
                        float angleStep = 180f / (sphereRes - 1);
                        // Each vertex is the radius point turned about Z from pole to pole by
                        // i * angleStep - 90°, then about Y by j * 24°.
                        var r1 = Matrix.CreateRotationZ(MathHelper.ToRadians(i * angleStep - 90f));
                        var r2 = Matrix.CreateRotationY(MathHelper.ToRadians(j * thetaStep));
                        var vec = Vector3.Transform(Vector3.Transform(generatePoint, r1), r2);
                        Vertices[j + i * Convert.ToInt32(sphereRes)].Position = vec;
                        Vertices[j + i * Convert.ToInt32(sphereRes)].Color = Color;
                    }
                }
            }

            /// <summary>
            /// Moves the points to Position, sums each triangle's unnormalized cross product into
            /// its three vertices so larger faces weigh more, then normalizes the sums.
            /// </summary>
            void CalculateNormals()
            {
                for (int i = 0; i < Vertices.Length; i++)
                {
                    // Points were built around the origin; positions must be final before face
                    // normals are taken.
                    Vertices[i].Position += Position;
                }

                for (int i = 0; i < Vertices.Length; i++)
                {
                    Vertices[i].Normal = new Vector3(0, 0, 0);
                }

                for (int i = 0; i < Indices.Length / 3; i++)
                {
                    int index1 = Indices[i * 3];
                    int index2 = Indices[i * 3 + 1];
                    int index3 = Indices[i * 3 + 2];

                    Vector3 side1 = Vertices[index1].Position - Vertices[index3].Position;
                    Vector3 side2 = Vertices[index1].Position - Vertices[index2].Position;
                    Vector3 normal = Vector3.Cross(side1, side2);

                    Vertices[index1].Normal += normal;
                    Vertices[index2].Normal += normal;
                    Vertices[index3].Normal += normal;
                }

                // Normalize works in place because an array element is a variable; on a List
                // element it would change only a copy.
                for (int i = 0; i < Vertices.Length; i++)
                {
                    Vertices[i].Normal.Normalize();
                }
            }
        }
    }
}
