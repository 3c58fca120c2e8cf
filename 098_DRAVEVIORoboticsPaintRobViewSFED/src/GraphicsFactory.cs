using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using LabelInfo = DRAVEVIO.Robotics.Paint.RobView.DrawableComponents.LabelInfo;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// This class is used for creating different graphic objects.
    /// </summary>
    public partial class GraphicsFactory
    {
        #region Internal Methods
        /// <summary>
        /// Creates a component of a coordinate frame, meaning the vertices for one of the lines in a coordinate frame.
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static List<VertexPositionColor> CreateCoordinateFrameComponentVertices(Axis axis, Vector3 position, Quaternion rotation, int size)
        {
            // Returns one line-list segment of two vertices, from the frame origin to the tip of
            // the requested axis.
            List<VertexPositionColor> vertices = new List<VertexPositionColor>();
            AxisInfo axisInfo = new AxisInfo(axis);
            Vector3 axisVector = axisInfo.Vector;
            Color color = axisInfo.Color;

            // The tip offset is the unit direction of position plus size along the axis, so the
            // line is about size long rather than exactly size.
            Vector3 normalized = position;
            Vector3 addition = axisVector * size;
            normalized.Normalize();
            normalized += addition;

            // The offset is rotated on its own and only then moved to the origin, so the rotation
            // turns the axis about the frame origin and not about the world origin.
            normalized = Vector3.Transform(normalized, rotation);
            normalized += position;

            vertices.Add(new VertexPositionColor(position, color));
            vertices.Add(new VertexPositionColor(normalized, color));

            return vertices;
        }

        /// <summary>
        /// Creates a pyramid from the given origin to the the given destination. The tip of the pyramid will be at the destination.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="destination"></param>
        /// <param name="color"></param>
        /// <param name="length"></param>
        /// <param name="label"></param>
        /// <param name="labelInfo"></param>
        /// <returns>An array containing the vertices for a pyramid.</returns>
        internal static VertexPositionColor[] CreatePyramidVertices(Vector3 origin, Vector3 destination, Color color, int length, string label, out LabelInfo labelInfo)
        {
            // Normalised so that the front and back points are each exactly half of length away
            // from the midpoint.
            Vector3 direction = destination - origin;
            direction.Normalize();

            Vector3 middle = Vector3.Lerp(origin, destination, 0.5F);
            // length is an int, so length / 2 is integer division: a length of 5 puts front and
            // back 2 units from the midpoint, 4 apart.
            Vector3 front = Vector3.Transform(middle, Matrix.CreateTranslation(direction * (length / 2)));
            Vector3 back = Vector3.Transform(middle, Matrix.CreateTranslation(-direction * (length / 2)));

            // The base half-width is a fifth of length, so a length of 10 gives a base 2 units
            // from the axis at each corner.
            float size = length * 0.2F;

            // A fixed point off to the side of front is used as a reference for the cross product,
            // giving a base plane at right angles to the front-back line.
            Vector3 camerav = front + new Vector3(100, 100, 100);
            Vector3 position = front;
            Vector3 targetw = back;

            Vector3 directionx = (Vector3.Cross((camerav - position), (targetw - position)));
            directionx.Normalize();

            // directiony lies at right angles to both directionx and the axis, so the four base
            // corners form a square around front.
            Vector3 directiony = (Vector3.Cross(directionx, (targetw - position)));
            directiony.Normalize();

            Vector3 topLeftF = front + size * -directiony;
            Vector3 topRightF = front + size * directionx;
            Vector3 bottomRightF = front + size * directiony;
            Vector3 bottomLeftF = front + size * -directionx;

            // A line list of 8 pairs: the first four pairs join each base corner to the tip at
            // back, and the last four close the square base.
            VertexPositionColor[] points = new VertexPositionColor[16] { 
                // Edges from the base corners to the tip
                new VertexPositionColor(topLeftF, color), new VertexPositionColor(back, color), new VertexPositionColor(topRightF, color), new VertexPositionColor(back, color),
                new VertexPositionColor(bottomRightF, color), new VertexPositionColor(back, color), new VertexPositionColor(bottomLeftF, color), new VertexPositionColor(back, color),

                // Edges of the base
                new VertexPositionColor(topLeftF, color), new VertexPositionColor(topRightF, color), new VertexPositionColor(topRightF, color), new VertexPositionColor(bottomRightF, color),
                new VertexPositionColor(bottomRightF, color), new VertexPositionColor(bottomLeftF, color), new VertexPositionColor(bottomLeftF, color), new VertexPositionColor(topLeftF, color)
            };

            // The label sits at the midpoint between origin and destination, not at the tip.
            labelInfo = new LabelInfo(label, middle);
            return points;
        }

        /// <summary>
        /// Creates the vertices for a coordinate frame.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="qRotation"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static VertexPositionColor[] CreateCoordinateFrameVertices(Vector3 position, Quaternion qRotation, int size)
        {
            // The rotation turns the axis offsets about the frame origin; the origin is added back
            // afterwards.
            Matrix rotation = Matrix.CreateFromQuaternion(qRotation);

            Vector3 startX = position;
            Vector3 endX = startX;
            Vector3 startY = startX;
            Vector3 endY = startX;
            Vector3 startZ = startX;
            Vector3 endZ = startX;

            // Each end starts from the unit direction of position, and size is then added along a
            // single world axis.
            endX.Normalize();
            endY.Normalize();
            endZ.Normalize();

            endX.X += (float)size;
            endY.Y += (float)size;
            endZ.Z += (float)size;

            endX = Vector3.Transform(endX, rotation);
            endY = Vector3.Transform(endY, rotation);
            endZ = Vector3.Transform(endZ, rotation);

            // The ends are moved by position only after rotation, so the frame turns about its own
            // origin.
            endX += startX;
            endY += startX;
            endZ += startX;

            // x: Red          y: Green          z: Blue
            return new VertexPositionColor[] { new VertexPositionColor(startX, Color.Red), new VertexPositionColor(endX, Color.Red),
                new VertexPositionColor(startX, Color.Green), new VertexPositionColor(endY, Color.Green),
                new VertexPositionColor(startX, Color.Blue), new VertexPositionColor(endZ, Color.Blue) };
        }

        /// <summary>
        /// Creates the path (line) between the startPosition and endPosition. The path is not necessary a straight line when converting the poition to degrees. 
        /// Because of this, the path needs to be interpolated when the position is converted to degrees.
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="startOrientation"></param>
        /// <param name="endPosition"></param>
        /// <param name="endOrientation"></param>
        /// <param name="brushEvents"></param>
        /// <param name="defaultBrushThickness"></param>
        /// <param name="currentBrushNumber"></param>
        /// <param name="vertices">The vertices of the painted path.</param>
        /// <param name="indices"></param>
        internal static void CreateInterpolatedBrushPath(Vector3 startPosition, Quaternion startOrientation,
            Vector3 endPosition, Quaternion endOrientation, IEnumerable<BrushEventComponent> brushEvents, float defaultBrushThickness, ref int currentBrushNumber,
            ref List<VertexPositionColor> vertices, ref List<short> indices)
        {
            // orientationDelta is a component-wise difference, and the loop spreads it over the
            // steps by plain linear addition.
            Vector3 positionDelta = endPosition - startPosition;
            Quaternion orientationDelta = endOrientation - startOrientation;

            int divisor = 1;
            // About one step per unit of distance, with at least one step: a move of 10.7 units
            // gives 10 steps, and a move of 0.3 units gives 1.
            int steps = (int)Math.Max(positionDelta.Length() / divisor, 1.0f);

            /*
             * For the brush thickness: Create new pairs of startpoints and endpoints which have the size of the brush width, then connect the pairs with triangles.
             * The brush (of the paint gun) and the tracking camera has a 30 degree difference, therefore the width is not the same. However, it is a lot easier
             * making the same width.
            */
            Vector3 lastLineEnd = startPosition;
            Vector3 currentLineEnd = Vector3.Zero;
            Quaternion lastOrientation = startOrientation;

            // Segment i runs from zeroToMaxL[i] to oneToMaxR[i] with orientation oneToMaxOr[i];
            // keys always cover 0 to steps - 1 with no gaps.
            Dictionary<int, Vector3> zeroToMaxL = new Dictionary<int, Vector3>();
            Dictionary<int, Vector3> oneToMaxR = new Dictionary<int, Vector3>();
            Dictionary<int, Quaternion> oneToMaxOr = new Dictionary<int, Quaternion>();

            // Only steps - 1 segments are made here; the last one is set below so that it ends
            // exactly on endPosition whatever rounding has built up.
            for (int i = 0; i < steps - 1; i++)
            {
                currentLineEnd = lastLineEnd + positionDelta / steps;

                zeroToMaxL[i] = lastLineEnd;
                oneToMaxR[i] = currentLineEnd;
                oneToMaxOr[i] = lastOrientation;

                // The orientation is added after it is stored, so segment i uses the orientation
                // at its own start.
                lastOrientation += QuaternionDivision(orientationDelta, steps);

                lastLineEnd = currentLineEnd;
            }

            // The final segment is keyed steps - 1, which replaces nothing because the loop
            // stopped one key earlier.
            zeroToMaxL[steps - 1] = lastLineEnd;
            oneToMaxR[steps - 1] = endPosition;
            oneToMaxOr[steps - 1] = endOrientation;

            // Only every sixth segment is emitted. Each step reuses the previous step's end edge,
            // so the skipped segments are still covered by the stretched quads.
            int subDivision = 6;
            int j = 0;

            // With trigger events, the brush in use at the start is drawn up to the first trigger
            // plane, and each event's brush is then drawn from its plane to the next.
            if (brushEvents.Count() > 0)
            {
                int start = 0;
                int end = 0;

                // The first segment whose end has crossed the first trigger plane; if no end
                // crosses it, the current brush runs to the last segment.
                end = TrigPlaneCrossing(brushEvents.First().TrigAxisVector, brushEvents.First().TrigValue, oneToMaxR);
                if (end < 0)
                {
                    KeyValuePair<int, Vector3> l = oneToMaxR.Last();
                    end = l.Key;
                }

                // When a brush is already on, its stretch also stops at the first segment whose
                // start crosses the plane, if that comes earlier.
                if (currentBrushNumber != 0)
                {
                    int stepStart = TrigPlaneCrossing(brushEvents.ElementAt(0).TrigAxisVector, brushEvents.ElementAt(0).TrigValue, zeroToMaxL);
                    if (stepStart < 0)
                    {
                        stepStart = 0;
                    }

                    if (stepStart < end)
                    {
                        end = stepStart;
                    }
                }

                j = start;
                while (j < end)
                {
                    CreatePathStep(zeroToMaxL[j], oneToMaxR[j], oneToMaxOr[j], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);
                    j = j + subDivision;
                }
                // The segment at end is always drawn, even when the stride of 6 has stepped past
                // it, so the stretch reaches the trigger point.
                CreatePathStep(zeroToMaxL[end], oneToMaxR[end], oneToMaxOr[end], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);

                // Iterate through all trigger events
                for (int k = 0; k < brushEvents.Count();k++ )
                {
                    /* Change brush number according to trigger events. */
                    currentBrushNumber = brushEvents.ElementAt(k).Number;

                    /* Create position from old brush to specific trigger cross. */
                    start = TrigPlaneCrossing(brushEvents.ElementAt(k).TrigAxisVector, brushEvents.ElementAt(k).TrigValue, zeroToMaxL);
                    // Segment starts are searched first and segment ends second; if the plane is
                    // never crossed, the brush begins at segment 0.
                    if (start < 0)
                    {
                        start = TrigPlaneCrossing(brushEvents.ElementAt(k).TrigAxisVector, brushEvents.ElementAt(k).TrigValue, oneToMaxR);
                        if (start < 0)
                        {
                            start = 0;
                        }
                    }

                    if (k + 1 < brushEvents.Count())
                    {
                        end = TrigPlaneCrossing(brushEvents.ElementAt(k + 1).TrigAxisVector, brushEvents.ElementAt(k + 1).TrigValue, oneToMaxR);
                        if (end < 0)
                        {
                            KeyValuePair<int, Vector3> l = oneToMaxR.Last();
                            end = l.Key;
                        }
                    }
                    else
                    {
                        // The last event's brush runs to the final segment.
                        end = oneToMaxR.Last().Key;
                    }
                    j = start;
                    while (j < end)
                    {
                        CreatePathStep(zeroToMaxL[j], oneToMaxR[j], oneToMaxOr[j], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);
                        j = j + subDivision;
                    }
                    CreatePathStep(zeroToMaxL[end], oneToMaxR[end], oneToMaxOr[end], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);
                }
            }
            else
            {
                // Without events the whole move uses currentBrushNumber, and the ref value is left
                // as it was.
                j = 0;
                while (j < zeroToMaxL.Count)
                {
                    CreatePathStep(zeroToMaxL[j], oneToMaxR[j], oneToMaxOr[j], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);
                    j = j + subDivision;
                }

                // The final segment is always emitted so that the ribbon reaches endPosition.
                CreatePathStep(zeroToMaxL[zeroToMaxL.Count - 1], oneToMaxR[oneToMaxR.Count - 1], oneToMaxOr[oneToMaxOr.Count - 1], GetBrushThicknessInMillimetres(currentBrushNumber, defaultBrushThickness), GetBrushColor(currentBrushNumber), ref vertices, ref indices);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the brush thickness from GraphicalMotionPath-object and converts it to millimetres. A brush can have specified thickness.
        /// </summary>
        /// <param name="currentBrushNumber">The brush from which to get the thickness.</param>
        /// <param name="defaultBrushThickness">Default brush thickness if not specified.</param>
        /// <returns></returns>
        private static float GetBrushThicknessInMillimetres(int currentBrushNumber, float defaultBrushThickness)
        {
            // Brush numbers are 1-based indexes into the brush table, and 0 means the brush is off
            // and draws with no width.
            float thickness = defaultBrushThickness;
            if (currentBrushNumber == 0)
            {
                thickness = 0.0f;
            }
            else if (MotionPath.BrushTable != null && MotionPath.BrushTable.Brushes != null && MotionPath.BrushTable.Brushes.Count > currentBrushNumber - 1)
            {
                IBrush currentBrush = MotionPath.BrushTable.Brushes[currentBrushNumber - 1];

                if (currentBrush != null && currentBrush.Description != null)
                {
                    // Only digits are captured, so "Thickness = 2.5 mm" reads as 2. The Unit group
                    // can match an empty string, which then falls to the default case.
                    Match match = Regex.Match(currentBrush.Description, @"(?i)Thickness( *)?=( *)?(?<Thickness>[\d]+)( *)?(?<Unit>[\w]*)");
                    if (match.Success)
                    {
                        thickness = float.Parse(match.Groups["Thickness"].Value);

                        if (match.Groups["Unit"].Success)
                        {
                            // The unit match is case-sensitive, so "M" or "FT" is treated as
                            // millimetres.
                            switch (match.Groups["Unit"].Value)
                            {
                                case "m":
                                    thickness *= 1000;
                                    break;
                                case "foot":
                                case "feet":
                                case "ft":
                                   // 1 (US survey) foot = 0.3048006096012192 metres
                                        double footConverter = 0.3048006096012192;
                                        // A value in feet is converted and then truncated to whole
                                        // millimetres: 10 ft gives 3048.006 and is stored as 3048.
                                        double tempThickness = thickness * footConverter * 1000;
                                        thickness = (int)tempThickness;
                                        break;
                                default:
                                        /* Do nothing, assume millimetres if unit is unknown. */
                                        break;
                            }
                        }
                    }
                    else if (currentBrush != null && currentBrush.Values.Count() > 2)
                    {
                        thickness = (float)currentBrush.Values[2];
                    }
                }
            }

            return thickness;
        }

        /// <summary>
        /// Gets a Color from the given currentBrushNumber
        /// </summary>
        /// <param name="currentBrushNumber">The brush number from which to get the color.</param>
        /// <returns></returns>
        private static Color GetBrushColor(int currentBrushNumber)
        {
            // The off brush is checked before single-colour mode, so an off path keeps its own
            // colour in either mode.
            if (currentBrushNumber == 0)
            {
                return MotionPath.OffBrushColor;
            }

            if (MotionPath.AdvancedSingleColorMode)
            {
                return MotionPath.SingleColorModeColor;
            }

            // Colours cycle through the default palette: with 8 colours, brush 9 gets the same
            // colour as brush 1.
            return MotionPath.DefaultColors[(currentBrushNumber - 1) % MotionPath.DefaultColors.Length];
        }

        /// <summary>
        /// Checks where in the array of vertices the trigger plane crosses.
        /// This is done be checking the sign of the dot product between every single vertice in the array
        /// With the normal unit vector of the trigger plane. When the sign changes the track has changed from one side
        /// of the plane to the other, thus crossing it.
        /// </summary>
        /// <param name="trigPlane">The normal unit vector of the trigger plane.</param>
        /// <param name="trigvalue">The value of the trigger, e.g where along its axis the plane is.</param>
        /// <param name="stepArray">An array of vertices for a path.</param>
        private static int TrigPlaneCrossing(Vector3 trigPlane, float trigvalue, Dictionary<int, Vector3> stepArray)
        {
            float dotLaterVector;
            // Every point is compared with the first point's side of the plane. The result is the
            // first key whose projection reaches or passes trigvalue, so a path that starts on the
            // plane returns key 0.
            float dotFirstVector = Vector3.Dot(stepArray[0], trigPlane);
            foreach (KeyValuePair<int, Vector3> i in stepArray)
            {
                dotLaterVector = Vector3.Dot(i.Value, trigPlane);
                if ((dotFirstVector <= trigvalue) && (trigvalue <= dotLaterVector))
                {
                    return i.Key;
                }
                if ((trigvalue <= dotFirstVector) && (dotLaterVector <= trigvalue))
                {
                    return i.Key;
                }
            }
            // -1 means the path never reaches the plane; callers replace it with a boundary key.
            return -1;
        }

        /// <summary>
        /// Divides every component by number, and does not normalise the result.
        /// </summary>
        private static Quaternion QuaternionDivision(Quaternion inputQ, int number)
        {
            Quaternion returnQ = new Quaternion();
            returnQ.X = inputQ.X / number;
            returnQ.Y = inputQ.Y / number;
            returnQ.Z = inputQ.Z / number;
            returnQ.W = inputQ.W / number;

            return returnQ;
        }

        /// <summary>
        /// Creates a path step for the currently drawed motionpath. The width of the path can be specified because of the 30 degree difference of the tracker and the brush.
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <param name="rotation"></param>
        /// <param name="thickness"></param>
        /// <param name="color"></param>
        /// <param name="vertices"></param>
        /// <param name="indices"></param>
        private static void CreatePathStep(Vector3 startPos, Vector3 endPos, Quaternion rotation,
            float thickness, Color color, ref List<VertexPositionColor> vertices, ref List<short> indices)
        {
            List<VertexPositionColor> pathStepVertices = new List<VertexPositionColor>();

            // The ribbon's width lies along the local X axis of the given rotation, and half the
            // thickness goes to each side of the centre line.
            Vector3 xDirectionVector = Vector3.UnitX;
            xDirectionVector = Vector3.Transform(xDirectionVector, rotation);
            xDirectionVector *= (thickness / 2.0f);

            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();

            // Only the first step in an empty list adds a start edge. Later steps add just an end
            // edge and share the previous end edge as their start.
            if (vertices.Count == 0)
            {
                v1 = startPos + xDirectionVector;
                v2 = startPos - xDirectionVector;

                pathStepVertices.Add(new VertexPositionColor(v1, color));
                pathStepVertices.Add(new VertexPositionColor(v2, color));
            }

            Vector3 v3 = endPos + xDirectionVector;
            Vector3 v4 = endPos - xDirectionVector;

            pathStepVertices.Add(new VertexPositionColor(v3, color));
            pathStepVertices.Add(new VertexPositionColor(v4, color));
            // The indices must be added together with the two or four vertices of this step, so
            // that the index pattern stays in line with the vertex count.
            UpdateIndices(ref indices);
            vertices.AddRange(pathStepVertices);
        }

        private static void UpdateIndices(ref List<short> indices)
        {
            int currentIndicesCount = indices.Count;
            // Each call adds 6 indices over 4 vertices, with a base of 2 per earlier call: the
            // second call, with 6 existing indices, gives 2,3,4 and 4,3,5. The casts to short
            // limit a ribbon to 32767 vertices.
            indices.Add((short)((currentIndicesCount / 3 / 2) * 2));
            indices.Add((short)((currentIndicesCount / 3 / 2) * 2 + 1));
            indices.Add((short)((currentIndicesCount / 3 / 2) * 2 + 2));

            indices.Add((short)((currentIndicesCount / 3 / 2) * 2 + 2));
            indices.Add((short)((currentIndicesCount / 3 / 2) * 2 + 1));
            indices.Add((short)((currentIndicesCount / 3 / 2) * 2 + 3));
        }

        /// <summary>
        /// Finds the closest hit of the ray on one of the bounding planes, counting only hits that lie
        /// inside all the other planes.
        /// </summary>
        /// <param name="ray">The ray to test.</param>
        /// <param name="boundingPlanes">The planes bounding the shape.</param>
        /// <returns>The distance to the closest hit, or null if the ray misses the shape.</returns>
        private static Nullable<float> IntersectsBoundingPlanes(Ray ray, List<Plane> boundingPlanes)
        {
            Nullable<float> closest = null;

            for (int i = 0; i < boundingPlanes.Count; i++)
            {
                // A hit counts only if the point on this plane lies behind every other plane, so
                // the normals must point out of the shape.
                Nullable<float> distance = ray.Intersects(boundingPlanes.ElementAt(i));
                if (!distance.HasValue)
                    continue;

                // Hits that are no nearer than the best one so far are skipped before the costly
                // inside test.
                if (closest.HasValue && !(distance < closest))
                    continue;

                Vector3 hitPoint = ray.Position + ray.Direction * distance.Value;
                bool inside = true;

                for (int j = 0; j < boundingPlanes.Count; j++)
                {
                    if (j == i)
                        continue;

                    Plane other = boundingPlanes.ElementAt(j);
                    // A point on the plane, found from the normal and D; this holds because the
                    // planes are normalised.
                    Vector3 pointOnPlane = other.Normal * -other.D;
                    if (Vector3.Dot(other.Normal, pointOnPlane - hitPoint) <= 0f)
                    {
                        inside = false;
                        break;
                    }
                }

                if (inside)
                    closest = distance;
            }

            return closest;
        }
        #endregion


        internal partial class Cube : IShape
        {
            #region corners
            private Vector3 topLeftFront;
            private Vector3 topLeftBack;
            private Vector3 topRightFront;
            private Vector3 topRightBack;
            private Vector3 bottomLeftFront;
            private Vector3 bottomLeftBack;
            private Vector3 bottomRightFront;
            private Vector3 bottomRightBack;
            #endregion

            private Color _color;
            private List<VertexPositionColor> _vertices;
            private List<short> _indices;
            private List<Plane> _boundingPlanes;
            private Vector3 _xComp;
            private Vector3 _yComp;
            private float _delta;
            private float _height;
            private Quaternion _rotation;
            private Vector3 _position;
            private Vector3 _axisVector;


            /// <summary>
            /// Cube constructor
            /// </summary>
            /// <param name="axis"> Vector along which the cube will be aligned.</param>
            /// <param name="position">Position of object.</param>
            /// <param name="rotation">Rotation in Quaternion.</param>
            /// <param name="height">Height of component.</param>
            /// <param name="width">Width of component.</param>
            public Cube(Axis axis, Vector3 position, Quaternion rotation, float height, float width)
            {

                // The shape takes its colour from the axis it is built along.
                AxisInfo axisInfo = new AxisInfo(axis);
                _axisVector = axisInfo.Vector;
                _color = axisInfo.Color;

                _delta = width / 2f;

                _xComp = Vector3.UnitX;
                _yComp = Vector3.UnitY;

                // The cross section lies in the two axes other than _axisVector: Z keeps X and Y,
                // Y uses X and Z, and X uses Z and Y.
                if (_axisVector == Vector3.UnitZ)
                {
                    //already done
                }
                else if (_axisVector == Vector3.UnitY)
                {
                    _yComp = Vector3.UnitZ;
                }
                else if (_axisVector == Vector3.UnitX)
                {
                    _xComp = Vector3.UnitZ;
                }
                _height = height;
                _rotation = rotation;
                _position = position;

                // The corners must be placed before the bounding box is built, since the planes
                // are made from the corners.
                PlaceCorners(_position);
                CreateBoundingBox();
            }

            public bool Visible { get; set; }

            public bool ForceDraw { get; set; }


            /// <summary>
            /// List of vertices
            /// </summary>
            public List<VertexPositionColor> Vertices
            {
                get
                {
                    // The vertices are built lazily. Indices looks corners up in _vertices, so
                    // Vertices must be read before Indices.
                    if (_vertices == null)
                        _vertices = CreateCubeVertices();
                    return _vertices;
                }
            }

            /// <summary>
            /// Triangle indices
            /// </summary>
            public List<short> Indices
            {
                get
                {
                    if (_indices == null)
                        _indices = CreateCubeIndices();
                    return _indices;
                }
            }


            /// <summary>
            /// Update the position of the Cube
            /// </summary>
            /// <param name="newPosition">New position to be updated.</param>
            public void UpdatePosition(Vector3 newPosition)
            {
                PlaceCorners(newPosition);
                CreateBoundingBox();
                // The vertices are rebuilt at once; the index list keeps its order, because the
                // vertex order is fixed.
                _vertices = CreateCubeVertices();
            }

            /// <summary>
            /// Checks if the ray hits the cube.
            /// </summary>
            /// <param name="ray">The ray to test.</param>
            /// <returns>The distance to the closest hit, or null if there is none.</returns>
            public Nullable<float> Intersects(Ray ray)
            {
                return IntersectsBoundingPlanes(ray, _boundingPlanes);
            }

        }


        internal partial class Cone : IShape
        {
            private List<VertexPositionColor> _vertices;
            private List<short> _indices;
            private List<Vector3> _baseCirclePoints;
            private Vector3 _baseCircleCenter;
            private Vector3 _topPoint;
            private Color _color;
            private float _radius;
            private List<Plane> _boundingPlanes;
            private Vector3 _axisVector;
            private Matrix _componentRotation;
            private Vector3 _position;
            private Quaternion _rotation;
            private float _offset;
            private float _height;
            /// <summary>
            /// 32 points on the base circle; the bounding box below takes every quarter of them.
            /// </summary>
            private int _pointsOnCircle = 32;


            /// <summary>
            /// Cone constructor
            /// </summary>
            /// <param name="axis">Direction of the cone.</param>
            /// <param name="position">Position of the cone.</param>
            /// <param name="rotation">Rotation of the cone</param>
            /// <param name="offset">Starting offset along the direction axis.</param>
            /// <param name="radius">Radius.</param>
            /// <param name="height">Height.</param>
            public Cone(Axis axis, Vector3 position, Quaternion rotation, float offset, float radius, float height)
            {
                AxisInfo axisInfo = new AxisInfo(axis);
                _axisVector = axisInfo.Vector;
                _color = axisInfo.Color;

                _position = position;
                _rotation = rotation;
                _offset = offset;
                _height = height;
                _radius = radius;
                _componentRotation = Matrix.Identity;

                // The axis rotation must be set before the points, because the circle points are
                // built with it.
                SetComponentRotation();
                CreateConePoints(_position);
                CreateBoundingBox();
            }

            public List<VertexPositionColor> Vertices
            {
                get
                {
                    if (_vertices == null)
                        CreateConeVertices();
                    return _vertices;
                }
            }

            public List<short> Indices
            {
                get
                {
                    if (_indices == null)
                        CreateConeIndices();
                    return _indices;
                }
            }

            public bool ForceDraw { get; set; }

            public bool Visible { get; set; }


            public void UpdatePosition(Vector3 newPosition)
            {
                _position = newPosition;
                // The points come first, because both the vertices and the bounding planes are
                // built from them.
                CreateConePoints(_position);
                CreateConeVertices();
                CreateBoundingBox();
            }

            /// <summary>
            /// Checks if the ray hits the cone.
            /// </summary>
            /// <param name="ray">The ray to test.</param>
            /// <returns>The distance to the closest hit, or null if there is none.</returns>
            public Nullable<float> Intersects(Ray ray)
            {
                return IntersectsBoundingPlanes(ray, _boundingPlanes);
            }
        }


        internal partial class Cone2 : IShape
        {
            private List<VertexPositionColor> _vertices;
            private List<short> _indices;
            private List<Vector3> _baseCirclePoints;
            private Vector3 _baseCircleCenter;
            private Vector3 _topPoint;
            private Color _color;
            private float _radius;
            private List<Plane> _boundingPlanes;
            private Vector3 _axisVector;
            private Matrix _componentRotation;
            private Vector3 _position;
            private float _offset;
            private float _height;
            private int _pointsOnCircle = 32;
            private Vector3 _next;


            /// <summary>
            /// Cone constructor
            /// </summary>
            /// <param name="axis">Direction of the cone.</param>
            /// <param name="position">Position of the cone.</param>
            /// <param name="next">Direction the cone points away from.</param>
            /// <param name="offset">Starting offset along the direction axis.</param>
            /// <param name="radius">Radius.</param>
            /// <param name="height">Height.</param>
            public Cone2(Axis axis, Vector3 position, Vector3 next, float offset, float radius, float height)
            {
                AxisInfo axisInfo = new AxisInfo(axis);

                // Only the direction of next is kept, and its length is discarded.
                _next = next;
                _next.Normalize();
                _axisVector = axisInfo.Vector;
                _color = axisInfo.Color;

                _position = position;
                _offset = offset;
                _height = height;
                _radius = radius;
                _componentRotation = Matrix.Identity;

                // The component rotation must exist before the circle points are made.
                SetComponentRotation();
                CreateConePoints(_position);
                CreateBoundingBox();
            }

            public List<VertexPositionColor> Vertices
            {
                get
                {
                    if (_vertices == null)
                        CreateConeVertices();
                    return _vertices;
                }
            }

            public List<short> Indices
            {
                get
                {
                    if (_indices == null)
                        CreateConeIndices();
                    return _indices;
                }
            }

            public bool ForceDraw { get; set; }

            public bool Visible { get; set; }


            public void UpdatePosition(Vector3 newPosition)
            {
                _position = newPosition;
                CreateConePoints(_position);
                CreateConeVertices();
                CreateBoundingBox();
            }

            /// <summary>
            /// Checks if the ray hits the cone.
            /// </summary>
            /// <param name="ray">The ray to test.</param>
            /// <returns>The distance to the closest hit, or null if there is none.</returns>
            public Nullable<float> Intersects(Ray ray)
            {
                return IntersectsBoundingPlanes(ray, _boundingPlanes);
            }
        }
    }
}
