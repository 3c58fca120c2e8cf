/*
 * Lets the user drag the first selected robot target along one axis of its coordinate frame with
 * the mouse. Update is called repeatedly. On a left press with no axis held, it finds which axis
 * of the drawn frame the cursor ray hits, builds a movement plane through the target from that
 * ray, and stores the hit point projected onto the axis line. While the button stays down, each
 * cursor move projects again and translates the target by the change. On release, a modified
 * target is committed as an edit command and the axis is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Plane = Microsoft.Xna.Framework.Plane;
using Ray = Microsoft.Xna.Framework.Ray;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    internal class RobtargetXyzMovement : IMovementControl
    {
        private RobTarget _robTarget;
        private Vector2 _mousePosition;
        private Plane _movementPlane;
        private CoordinateFrame _frame;
        private InputComponent _input;
        private SelectionComponent _selectionComponent;
        private Vector2 _previousCursorPosition = Vector2.Zero;
        private Vector2 _cursorPosition = Vector2.Zero;
        /// <summary>
        /// Last point projected onto the movement line, which is the reference each drag step is
        /// measured from; it is set when an axis is grabbed.
        /// </summary>
        private Vector3? _rayIntersectionPoint = null;

        /// <summary>
        /// Axis.None means no drag is in progress, and InMovement reports exactly this.
        /// </summary>
        private Axis _translationAxis = Axis.None;
        public Axis TranslationAxis
        {
            get { return _translationAxis; }
        }

        public RobtargetXyzMovement(InputComponent input, RobTarget target, SelectionComponent selectionComponent)
        {
            _selectionComponent = selectionComponent;
            _robTarget = target;
            _input = input;
            CreateCoordinateFrame();
        }

        private void CreateCoordinateFrame()
        {
            // The frame starts at the target's current position and rotation and is marked
            // selected; Update later moves it with the target.
            _frame = new CoordinateFrame(_robTarget.Position, _robTarget.Rotation, 80, 8, true)
            {
                Selected = true
            };
        }

        private void CreateRay()
        {
            Vector2 cursor = _input.GetMousePosition();
            _previousCursorPosition = _cursorPosition;
            _cursorPosition = cursor;
            Ray ray = _selectionComponent.CalculateCursorRay();
            _movementPlane = _robTarget.CreatePlaneFromRay(ray, TranslationAxis);
            _rayIntersectionPoint = GetRayPlaneIntersectionPoint(ray, _movementPlane);
        }

        public bool Update()
        {
            _mousePosition = _input.GetMousePosition();

            // Returns false without touching any state when this target is no longer the first
            // selected one, so the caller can tell this control no longer applies.
            if (_robTarget != _selectionComponent.RapidProgram.SelectedRobTargets.FirstOrDefault())
            {
                return false;
            }

            // Releasing the button ends the drag; an unmodified target just has its axis cleared.
            if (_robTarget != null && _robTarget.Selected && !_input.IsLeftButtonPressed())
            {
                if (_robTarget.IsModified)
                {
                    var differenceVector = new AxisInfo(TranslationAxis).Vector;
                    // Commits the current position through the command system; the target is then
                    // re-read from the selection because the command may leave a different object
                    // selected.
                    _selectionComponent.Execute(new Commands.EditTargetPositionCommand(_robTarget, _selectionComponent.RapidProgram, _robTarget.Position));
                    // update pointer to new tg in command manager
                    _robTarget = _selectionComponent.RapidProgram.SelectedRobTargets.First();
                }
                SetTranslationAxis(Axis.None);
            }

            // Only a press with no axis held starts a new grab, so an ongoing drag keeps its axis.
            if (TranslationAxis == Axis.None && _input.IsLeftButtonPressed())
            {
                FindTranslationAxis(_mousePosition);
            }

            // Cursor history is advanced on every call, so the move check compares consecutive
            // Update calls.
            _previousCursorPosition = _cursorPosition;
            _cursorPosition = _mousePosition;

            if (_robTarget != null && _robTarget.Selected && TranslationAxis != Axis.None)
            {
                bool hasCursorMoved = !_previousCursorPosition.Equals(_cursorPosition);
                if (hasCursorMoved)
                {
                    var ray = _selectionComponent.CalculateCursorRay();

                    // Uses the plane fixed at mouse-down, so the whole drag is measured against
                    // the same plane.
                    Vector3? intersectedPoint = GetRayPlaneIntersectionPoint(ray, _movementPlane);

                    if (intersectedPoint.HasValue)
                    {
                        intersectedPoint = FindPointClosestToMovementLine(intersectedPoint.Value, TranslationAxis);
                        // Only the increment since the last step is applied; e.g. previous point
                        // (0,0,0) and new point (5,0,0) translate the target by (5,0,0).
                        var vectorDifference = intersectedPoint - _rayIntersectionPoint;

                        _robTarget.Translate(vectorDifference.Value);
                        _frame.UpdatePosition(_robTarget.Position);

                        // Storing the new point keeps the next step from re-applying this
                        // movement.
                        _rayIntersectionPoint = intersectedPoint;
                    }
                }
            }

            return true;
        }

        private void FindTranslationAxis(Vector2 _mousePosition)
        {
            try
            {
                var ray = _selectionComponent.CalculateCursorRay();
                // find selection on mouse down

                if (_robTarget != null && TranslationAxis == Axis.None)
                {
                    Axis axisIntersection = _frame.Intersects(ray);
                    SetTranslationAxis(axisIntersection);

                    if (axisIntersection != Axis.None)
                    {
                        _movementPlane = _robTarget.CreatePlaneFromRay(ray, TranslationAxis);

                        Vector3? intersectedPoint = GetRayPlaneIntersectionPoint(ray, _movementPlane);

                        // If the ray misses the plane, .Value throws and the catch below logs a
                        // warning instead of propagating.
                        var closestPointOnLine = FindPointClosestToMovementLine(intersectedPoint.Value, TranslationAxis);
                        _rayIntersectionPoint = closestPointOnLine;
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Internal.LogWarningMessage("SelectionComponent", "Exception when selecting clicked object: " + e.Message);
            }
        }

        private void SetTranslationAxis(Axis moveAxis)
        {
            _translationAxis = moveAxis;
        }

        private RobTarget GetRobtargetAfter(RobTarget rt)
        {
            List<RobTarget> robTargets = _selectionComponent.RapidProgram.GetRobTargets().ToList();
            RobTarget robTarget;

            int robTargetIndex = robTargets.IndexOf(rt);

            if (robTargetIndex + 1 > (robTargets.Count - 1))
            {
                robTarget = null;
            }
            else
            {
                robTarget = robTargets[robTargetIndex + 1];
            }

            return robTarget;
        }

        private RobTarget GetRobtargetBefore(RobTarget rt)
        {
            List<RobTarget> robTargets = _selectionComponent.RapidProgram.GetRobTargets().ToList();
            RobTarget robTarget;

            int robTargetIndex = robTargets.IndexOf(rt);

            if (robTargetIndex - 1 < 0)
            {
                robTarget = null;
            }
            else
            {
                robTarget = robTargets[robTargetIndex - 1];
            }

            return robTarget;
        }

        private Vector3? GetRayPlaneIntersectionPoint(Ray ray, Plane plane)
        {
            // The distance along the ray is null when the ray is parallel to the plane or points
            // away from it.
            float? distance = ray.Intersects(plane);
            if (distance != null)
            {
                return ray.Position + (ray.Direction * distance.Value);
            }
            return null;
        }

        internal Vector3? FindPointClosestToMovementLine(Vector3 vector3, Axis axis)
        {
            // The line runs through the target along the chosen axis, rotated into the target's
            // orientation, 1000 units to each side; because the projection is not clamped, it acts
            // as an unbounded line.
            return GetClosestPointOnLineSegment((_robTarget.Position - Vector3.Transform(new AxisInfo(axis).Vector * 1000, _robTarget.Rotation)),
                                         _robTarget.Position + Vector3.Transform(new AxisInfo(axis).Vector * 1000, _robTarget.Rotation),
                                         vector3);
        }

        /// <summary>
        /// Projects P onto line AB with t = dot(AP,AB)/|AB|², without clamping t to the segment;
        /// e.g. A=(0,0,0), B=(10,0,0), P=(3,4,0) gives t=0.3 and returns (3,0,0).
        /// </summary>
        internal Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
        {
            Vector3 AP = P - A;       //Vector from A to P   
            Vector3 AB = B - A;       //Vector from A to B  

            float magnitudeAB = AB.LengthSquared();     //Magnitude of AB vector (it's length squared)     
            float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
            float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

            return A + AB * distance;     //Add the distance to A, return
        }

        public void Draw(IScene scene)
        {
            _frame.Draw(scene);
        }

        /// <summary>
        /// Reverts the target through its own Restore; the translation axis and frame position are
        /// left as they are.
        /// </summary>
        public void Abort()
        {
            _robTarget.Restore();
        }

        public bool InMovement()
        {
            return TranslationAxis != Axis.None;
        }
    }
}
