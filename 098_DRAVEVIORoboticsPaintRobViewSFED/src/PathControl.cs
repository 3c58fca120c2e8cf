/*
 * Builds two pickable cone handles at one point of a path, one aimed along the offset to the next
 * point and one along the offset to the previous point, each tagged with an Axis value.
 * PathControl owns both PathControlComponent objects and forwards position updates, ray tests and
 * drawing to each of them, and each component forwards these to its shapes. Intersects returns the
 * Axis of the nearest hit handle, or Axis.None. Draw marks every shape visible and ray tests skip
 * shapes that are not visible, so a handle can only be hit after it has been drawn.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class PathControl
    {
        /// <summary>
        /// One handle: the shapes that make it up, plus the Axis value reported when a ray hits any
        /// of them.
        /// </summary>
        private class PathControlComponent
        {
            private Axis _axisComponent;

            /// <summary>
            /// Holds no shapes when the direction passed in is zero, so that handle draws nothing
            /// and is never hit.
            /// </summary>
            List<GraphicsFactory.IShape> _components = new List<GraphicsFactory.IShape>();

            public PathControlComponent(Axis axis, Vector3 position, Vector3 direction, float height, float width)
            {
                _axisComponent = axis;
                CreateComponentList(axis, position, direction, height, width);
            }

            public Axis AxisComponent
            {
                get { return _axisComponent; }
                set { _axisComponent = value; }
            }

            /// <summary>
            /// Update Position (Move all Shapes)
            /// </summary>
            /// <param name="newPosition">The new position to update</param>
            public void UpdatePosition(Vector3 newPosition)
            {
                foreach (GraphicsFactory.IShape shape in _components)
                {
                    shape.UpdatePosition(newPosition);
                }
            }

            /// <summary>
            /// Check if any visible shape intersects with ray
            /// </summary>
            /// <param name="ray">The intersecting ray</param>
            /// <returns>The distance to the first intersecting shape, null otherwise</returns>
            public float? Intersects(Ray ray)
            {
                // Returns the distance of the first visible shape in list order that the ray hits,
                // which need not be the nearest of this component's shapes.
                float? distance;
                foreach (GraphicsFactory.IShape info in _components)
                {
                    if (info.Visible)
                    {
                        distance = info.Intersects(ray);
                        if (distance != null)
                        {
                            return distance;
                        }
                    }
                }
                return null;
            }

            private void CreateComponentList(Axis axis, Vector3 position, Vector3 direction, float height, float width)
            {
                AxisInfo aInfo = new AxisInfo(_axisComponent);

                Vector3 perp = aInfo.PerpendicularVector;

                // A zero direction means no neighbouring target on that side, because
                // RobtargetPathMovement passes Vector3.Zero then.
                if (!direction.Equals(Vector3.Zero))
                {
                    // With HEIGHT 75 and WIDTH 5 from PathControl, the last three arguments become
                    // 75, 10 and 37.5.
                    GraphicsFactory.IShape boom = new GraphicsFactory.Cone2(axis, position, direction, height, width * 2, height / 2);
                    _components.Add(boom);
                }
            }

            private void AddHeadShape(Axis axis, Vector3 position, Quaternion rotatation, float height, float width, Matrix rotationMatrix)
            {
            }

            internal void Draw(IScene scene)
            {
                foreach (GraphicsFactory.IShape info in _components)
                {
                    // The primitive count is the index count divided by 3; for example, 36 indices
                    // draw 12 triangles.
                    scene.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, info.Vertices.ToArray(), 0, info.Vertices.Count(), info.Indices.ToArray(), 0, info.Indices.Count() / 3, false, false);
                    // Setting Visible here is what lets Intersects test this shape.
                    info.Visible = true;
                }
            }
        }

        private List<PathControlComponent> _components = new List<PathControlComponent>();
        private Vector3 _position;
        /// <summary>
        /// Size values passed to both components at construction; changing them later does not
        /// resize existing shapes.
        /// </summary>
        int HEIGHT = 75;
        int WIDTH = 5;


        public PathControl(Vector3 position, Vector3 before, Vector3 after)
        {
            _position = position;
            // The after handle is added first, so it wins when both handles report the same hit
            // distance.
            _components.Add(new PathControlComponent(Axis.freeOnPathAfter, _position, after, HEIGHT, WIDTH));
            _components.Add(new PathControlComponent(Axis.freeOnPathBefore, _position, before, HEIGHT, WIDTH));
        }

        public void UpdatePosition(Vector3 position)
        {
            foreach (PathControlComponent pController in _components)
            {
                pController.UpdatePosition(position);
            }
        }

        /// <summary>
        /// Tests every component and keeps the smallest non-null distance; for example, a hit at 40
        /// on the after handle and 25 on the before handle returns Axis.freeOnPathBefore.
        /// </summary>
        public Axis Intersects(Ray ray)
        {
            float? closestDistance = null;
            Axis closestIndex = Axis.None;
            float? distance;

            for (int i = 0; i < _components.Count; i++)
            {
                distance = _components[i].Intersects(ray);
                if (distance != null)
                {
                    if (closestDistance != null)
                    {
                        // The strict comparison keeps the earlier component when distances are
                        // equal.
                        if (!(distance < closestDistance))
                        {
                            continue;
                        }
                    }
                    closestDistance = distance;
                    closestIndex = _components[i].AxisComponent;
                }
            }
            return closestIndex;
        }

        public void Draw(IScene scene)
        {
            foreach (PathControlComponent pController in _components)
            {
                pController.Draw(scene);
            }
        }
    }
}
