using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// This class handles the "focus-frame". The class contains a list with three components "CoordinateFrameComponent"
    /// - one for each coordinate axis. The class allow us to draw and modify all three axis at once or individually
    /// </summary>
    public class CoordinateFrame
    {
        private Vector3 _position;
        private Quaternion _rotation;
        private List<CoordinateFrameComponent> _components = new List<CoordinateFrameComponent>();
        private float _height;
        private float _width;

        public CoordinateFrame(Vector3 position, Quaternion rotation, float height, float width)
            : this(position, rotation, height, width, false) { }

        public CoordinateFrame(Vector3 position, Quaternion rotation, float height, float width,
            bool includeCone)
        {
            _position = position;
            _rotation = rotation;
            _height= height;
            _width=width;
            // The three axes share position, rotation and size; only the axis and its derived
            // shapes differ.
            _components.Add(new CoordinateFrameComponent(Axis.X, _position, _rotation, _height, _width, includeCone));
            _components.Add(new CoordinateFrameComponent(Axis.Y, _position, _rotation, _height, _width, includeCone));
            _components.Add(new CoordinateFrameComponent(Axis.Z, _position, _rotation, _height, _width, includeCone));
            Selected = false;
        }

        public bool Selected { get; set; }

        /// <summary>
        /// Updates the coordinate frame position
        /// </summary>
        public void UpdatePosition(Vector3 position)
        {
            // The shapes and line vertices move; the stored position is left as built at
            // construction.
            foreach (CoordinateFrameComponent component in _components)
            {
                component.UpdatePosition(position);
            }
        }
        /// <summary>
        /// Checks if the Coordinateframe intersects with a ray.
        /// </summary>
        public Axis Intersects(Ray ray)
        {
            // Null means no axis has been hit yet, so the first non-null distance is always taken.
            float? minDist = null;
            Axis axisComponentToReturn = Axis.None;
            foreach (CoordinateFrameComponent component in _components)
            {
                var dist = component.Intersects(ray);
                if (dist != null)
                {
                    // Keeps the nearest hit; on equal distances the earlier axis in X, Y, Z order
                    // wins because the test uses >=.
                    if (minDist != null && dist >= minDist) { continue; }
                    minDist = dist;
                    axisComponentToReturn = component.AxisComponent;
                }
            }
            // Axis.None is returned when the ray misses every axis or the frame holds no
            // components.
            return axisComponentToReturn;
        }

        /// <summary>
        /// Draw all three axis. 
        /// </summary>
        /// <param name="scene">The current scene (3d view) all the graphics wil be drwn to</param>
        public void Draw(IScene scene)
        {
            foreach (CoordinateFrameComponent component in _components)
            {
                component.Draw(scene, Selected);
            }
        }

        public class CoordinateFrameComponent {
            private Axis _axisComponent;
            private List<GraphicsFactory.IShape> _components = new List<GraphicsFactory.IShape>();
            // This list is a list of all the lines than can be drawn in between the base and head shapes. 
            private List<VertexPositionColor> _normalVertices;
            private Quaternion _rotation;
            private float _height;
            /// <summary>
            /// Each CoordinateFrameComponent consits of a base shape and, optionally, its head shapes. The constructor
            /// calls a helper method for defining the shapes. The constructor is the will define everything that
            /// is shared by the shapes.
            /// </summary>
            public CoordinateFrameComponent(Axis axis, Vector3 position, 
                Quaternion rotatation, float height, float width, bool includeCone)
            {
                _axisComponent = axis;
                _rotation = rotatation;
                _height = height;
                CreateComponentList(axis, position, rotatation, height, width, includeCone);
                // The line vertices use the height truncated to an int, so a height of 2.7 gives
                // lines built for 2, while the solid shapes keep the full 2.7.
                _normalVertices = GraphicsFactory.CreateCoordinateFrameComponentVertices(axis, position, rotatation, (int)height);
            }
            public Axis AxisComponent { get { return _axisComponent; } }

            /// <summary>
            /// A wrapper for the UpdatePosition method of the shapes. It will update the position
            /// of each shape
            /// </summary>
            public void UpdatePosition(Vector3 newPosition)
            {
                // The line vertices used by DrawNormal are rebuilt at the new position so the
                // line form follows the shapes.
                foreach (GraphicsFactory.IShape component in _components)
                {
                    component.UpdatePosition(newPosition);
                }
                _normalVertices = GraphicsFactory.CreateCoordinateFrameComponentVertices(_axisComponent, newPosition, _rotation, (int)_height);
            }
            /// <summary>
            /// Return the distance between the ray and the first shape of the focus-frame component that the ray
            /// intersects. Otherwise return null. 
            /// </summary>
            /// <param name="ray">The given ray in 3D space</param>
            /// <returns>The distance or null if no distance found</returns>
            public float? Intersects(Ray ray)
            {
                // Shapes are tested in insertion order (base box, then head box and cones), and
                // the first hit is returned, which need not be the closest shape on this axis.
                foreach (var component in _components)
                {
                    var dist = component.Intersects(ray);
                    if (dist != null)
                    {
                        return dist;
                    }
                }
                return null;
            }
            #region helper methods
            /// <summary>
            /// A helper method for defining the shapes. It defines the vertices and the indices with the help
            /// of the GraphicsFactory class. 
            /// </summary>
            private void CreateComponentList(Axis axis, Vector3 position,
                Quaternion rotatation, float height, float width, bool includeCone)
            {
                Vector3 axisPerpendicular = new AxisInfo(_axisComponent).PerpendicularVector;
                // Rotating half a turn about a vector perpendicular to the axis flips the axis
                // direction, so the second head points the opposite way from the first.
                Matrix axisRotationMatrix = Matrix.CreateFromAxisAngle(axisPerpendicular, (float)Math.PI);
                // The flip is applied first, then the frame rotation, so the mirrored head follows
                // the frame orientation.
                axisRotationMatrix = axisRotationMatrix * Matrix.CreateFromQuaternion(rotatation);

                AddBaseShape(axis, position, rotatation, height, width, axisRotationMatrix);

                if (includeCone)
                {
                    AddHeadShape(axis, position, rotatation, height, width, axisRotationMatrix);
                }
            }

            private void AddBaseShape(Axis axis, Vector3 position,
                Quaternion rotatation, float height, float width, Matrix rotationMatrix)
            {
                GraphicsFactory.IShape cube = new GraphicsFactory.Cube(axis, position, rotatation, height, width);
                _components.Add(cube);
            }

            private void AddHeadShape(Axis axis, Vector3 position,
                Quaternion rotatation, float height, float width, Matrix rotationMatrix)
            {
                // This box uses the flipped orientation, making a second base that extends in the
                // opposite direction.
                GraphicsFactory.IShape cube = new GraphicsFactory.Cube(axis, position, Quaternion.CreateFromRotationMatrix(rotationMatrix), height, width);
                _components.Add(cube);

                // The cone is twice as wide as the box and half the box height.
                GraphicsFactory.IShape cone = new GraphicsFactory.Cone(axis, position, rotatation, height, width * 2, height / 2);
                _components.Add(cone);

                // Same cone as above but in the flipped orientation, giving a head at the opposite
                // end.
                GraphicsFactory.IShape cone2 = new GraphicsFactory.Cone(axis, position, Quaternion.CreateFromRotationMatrix(rotationMatrix), height, width * 2, height / 2);
                _components.Add(cone2);
            }
            #endregion
            #region draw methods
            internal void Draw(IScene scene, bool selected)
            {
                if (selected)
                {
                    // Both path axes currently draw the same as the other selected axes.
                    if (AxisComponent == Axis.freeOnPathBefore || AxisComponent == Axis.freeOnPathAfter)
                    {
                        DrawSelectedOnPath(scene);
                    }
                    else
                    {
                        DrawSelected(scene);
                    }
                }
                else
                {
                    DrawNormal(scene);
                }
            }

            private void DrawSelectedOnPath(IScene scene)
            {
                DrawSelected(scene);
            }

            private void DrawSelected(IScene scene)
            {
                foreach (GraphicsFactory.IShape shape in _components)
                {
                    // Indices are read as a triangle list, so the primitive count is the index
                    // count divided by three.
                    scene.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, shape.Vertices.ToArray(), 0,
                        shape.Vertices.Count(), shape.Indices.ToArray(), 0, shape.Indices.Count() / 3, false, false);
                    // The shape is marked visible only after it has been drawn as a solid.
                    shape.Visible = true;
                }
            }

            private void DrawNormal(IScene scene)
            {
                // A line list takes two vertices per line, so an odd trailing vertex is not drawn.
                scene.DrawUserPrimitives(PrimitiveType.LineList, _normalVertices.ToArray(),
                     0, _normalVertices.Count / 2, true);
            }
            #endregion
        }
    }
}
