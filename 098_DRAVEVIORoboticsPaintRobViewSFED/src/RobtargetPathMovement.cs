/*
 * Lets the user drag the selected RobTarget along the line to its previous or next target in the
 * Rapid program. The constructor builds a PathControl from the offsets to the neighbouring
 * targets. On each Update, a left press with no axis set calls FindTranslationAxis, which picks a
 * handle, builds a movement plane and stores the starting grab point. While the button stays down,
 * each cursor move casts a ray onto that plane, projects the hit onto the line to the neighbour,
 * and translates the target by the change from the last point. Releasing the button commits a
 * modified target through an EditTargetPositionCommand and clears the axis.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    internal class RobtargetPathMovement : IMovementControl
    {
        private RobTarget _robTarget;
        private Vector2 _mousePosition;
        /// <summary>
        /// The last two cursor positions; a drag step only happens when they differ.
        /// </summary>
        private Vector2 _previousCursorPosition = Vector2.Zero;
        private Vector2 _cursorPosition = Vector2.Zero;
        /// <summary>
        /// Chosen when a handle is picked and reused for every later ray until the next pick.
        /// </summary>
        private Plane _movementPlane;
        /// <summary>
        /// The last projected point on the path line; each step moves the target by the difference
        /// to the new point, so the target keeps its offset from the cursor instead of jumping to
        /// it.
        /// </summary>
        private Vector3? _rayIntersectionPoint = null;
        private Axis _translationAxis = Axis.None;

        private InputComponent _input;
        private PathControl _pathControl;
        private SelectionComponent _selectionComponent;

        #region Construction

        public RobtargetPathMovement(InputComponent input, RobTarget target, SelectionComponent selectionComponent)
        {
            _selectionComponent = selectionComponent;
            _robTarget = target;
            _input = input;
            CreateCoordinateFrame();
        }

        #endregion

        #region Properties

        internal Axis TranslationAxis
        {
            get { return _translationAxis; }
        }

        /// <summary>
        /// Read through the selection component on every access, not stored.
        /// </summary>
        private RapidProgram RapidProgram
        {
            get
            {
                return _selectionComponent.RapidProgram;
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// Offsets are relative to the target; for a target at (100,0,0) with the next one at
        /// (100,50,0), after becomes (0,50,0). A missing neighbour leaves Vector3.Zero, and
        /// PathControl makes no handle for that side.
        /// </summary>
        private void CreateCoordinateFrame()
        {
            RobTarget robTargetBefore = RapidProgram.GetRobtargetBefore(_robTarget);
            RobTarget robTargetAfter = RapidProgram.GetRobtargetAfter(_robTarget);

            Vector3 before = Vector3.Zero;

            if (robTargetBefore != null)
            {
                before = robTargetBefore.Position - _robTarget.Position;
            }

            Vector3 after = Vector3.Zero;

            if (robTargetAfter != null)
            {
                after = robTargetAfter.Position - _robTarget.Position;
            }

            _pathControl = new PathControl(_robTarget.Position, before, after);
        }

        private void CreateRay()
        {
            Vector2 mousePosition = _input.GetMousePosition();

            _previousCursorPosition = _cursorPosition;
            _cursorPosition = mousePosition;

            //Create ray from the mouse position
            Ray mouseRay = _selectionComponent.CalculateCursorRay();

            _movementPlane = _robTarget.CreatePlaneFromRay(mouseRay, TranslationAxis);
            _rayIntersectionPoint = GetRayPlaneIntersectionPoint(mouseRay, _movementPlane);
        }

        

        public bool Update()
        {
            _mousePosition = _input.GetMousePosition();

            RobTarget _selectedRobtarget = _selectionComponent.RapidProgram.SelectedRobTargets.FirstOrDefault();

            // A reference comparison; when another target, or none, is first in the selection,
            // this control does nothing and returns false.
            if (_robTarget != (_selectedRobtarget))
            {
                return false;
            }


            //test mouse up
            if (_robTarget != null && _robTarget.Selected && !_input.IsLeftButtonPressed())
            {
                if (_robTarget.IsModified)
                {
                    Vector3 movement = new AxisInfo(TranslationAxis).Vector;
                    _selectionComponent.Execute(new Commands.EditTargetPositionCommand(_robTarget, _selectionComponent.RapidProgram, _robTarget.Position));
                    // Re-read from the selection after the command runs, so later updates compare
                    // against what the program now has selected.
                    _robTarget = _selectionComponent.RapidProgram.SelectedRobTargets.First();
                }
                SetTranslationAxis(Axis.None);
            }

            // Picking happens only while no axis is set; once one is set, later frames skip it
            // until release clears the axis.
            if (TranslationAxis == Axis.None && _input.IsLeftButtonPressed())
            {
                FindTranslationAxis(_mousePosition);
            }

            _previousCursorPosition = _cursorPosition;
            _cursorPosition = _mousePosition;

            if (_robTarget != null && _robTarget.Selected && TranslationAxis != Axis.None)
            {
                // When the cursor has not moved since the last update, no ray is cast and the
                // target stays put.
                bool isChanged = !_previousCursorPosition.Equals(_cursorPosition);

                if (isChanged)
                {
                    //Create ray from the mouse over to our scene
                    Ray mouseRay = _selectionComponent.CalculateCursorRay();

                    Vector3? rayTargetMovementPlaneIntersection = GetRayPlaneIntersectionPoint(mouseRay, _movementPlane);

                    if (rayTargetMovementPlaneIntersection != null)
                    {
                        RobTarget t = null;
                        if (TranslationAxis == Axis.freeOnPathAfter)
                        {
                            t = RapidProgram.GetRobtargetAfter(_robTarget);
                        }
                        else if (TranslationAxis == Axis.freeOnPathBefore)
                        {
                            t = RapidProgram.GetRobtargetBefore(_robTarget);
                        }
                        // The line runs from the selected target's current position to its
                        // neighbour, so it is rebuilt every step from where the target now is.
                        rayTargetMovementPlaneIntersection = GetClosestPointOnLineSegment(_selectionComponent.RapidProgram.SelectedRobTargets.First().Position, t.Position, (Vector3)rayTargetMovementPlaneIntersection);
                        // For a previous point (0,10,0) and a new point (0,14,0), the target moves
                        // by (0,4,0).
                        Vector3? translate = rayTargetMovementPlaneIntersection - _rayIntersectionPoint;

                        _robTarget.Translate(translate.Value);
                        // Keeps the handles drawn at the target as it moves.
                        _pathControl.UpdatePosition(_robTarget.Position);
                        _rayIntersectionPoint = rayTargetMovementPlaneIntersection;
                    }
                }
            }
            return true;
        }

        /// <summary> Find axis if one not already selected. </summary>
        private void FindTranslationAxis(Vector2 _mousePosition)
        {
            // Any exception while picking is logged as a warning; the axis keeps whatever value
            // was set before the exception.
            try
            {
                //Create ray from the mouse over to our scene
                Ray mouseRay = _selectionComponent.CalculateCursorRay();

                if (_robTarget != null
                    && TranslationAxis == Axis.None)
                {
                    Axis closestAxis = _pathControl.Intersects(mouseRay);

                    // Set even when nothing was hit, which leaves the control out of movement.
                    SetTranslationAxis(closestAxis);

                    if (closestAxis != Axis.None)
                    {
                        RobTarget t;
                        if (closestAxis == Axis.freeOnPathBefore)
                        {
                            t = RapidProgram.GetRobtargetBefore(_robTarget);
                        }
                        else
                        {
                            t = RapidProgram.GetRobtargetAfter(_robTarget);
                        }


                        _movementPlane = _robTarget.CreatePlaneFromRay(mouseRay, t.Position);

                        Vector3? rayTargetMovementPlaneIntersection = GetRayPlaneIntersectionPoint(mouseRay, _movementPlane);
                        // The grab point is projected onto the same line later steps use, so the
                        // first step measures only motion along it.
                        Vector3? rayIntersectionPoint = GetClosestPointOnLineSegment(_robTarget.Position, t.Position, (Vector3)rayTargetMovementPlaneIntersection);

                        _rayIntersectionPoint = rayIntersectionPoint;
                    }

                }
            }
            catch (Exception exception)
            {
                Logger.Internal.LogWarningMessage("SelectionComponent", "Exception when selecting clicked object: " + exception.Message);
            }
        }

        /// <summary> Set axis. </summary>
        private void SetTranslationAxis(Axis moveAxis)
        {
            _translationAxis = moveAxis;
        }

        /// <summary> Return intersection between plane and mouse object. </summary>
        private Vector3? GetRayPlaneIntersectionPoint(Ray ray, Plane plane)
        {
            // XNA returns null when the ray is parallel to the plane or the plane lies behind the
            // ray origin; callers then skip that step.
            float? distanceTarget = ray.Intersects(plane);

            if (distanceTarget != null)
            {
                return ray.Position + ray.Direction * (float)distanceTarget;
            }
            return null;
        }
        #endregion

        internal Vector3? FindPointClosestToMovementLine(Vector3 vector3, Axis axis)
        {
            // Builds a line reaching 1000 units each way along the axis vector rotated by the
            // target's rotation; for a unit X axis and no rotation at (0,0,0), it runs from
            // (-1000,0,0) to (1000,0,0).
            Vector3 start = _robTarget.Position - Vector3.Transform(new AxisInfo(axis).Vector * 1000, _robTarget.Rotation);
            Vector3 end = _robTarget.Position + Vector3.Transform(new AxisInfo(axis).Vector * 1000, _robTarget.Rotation);

            Vector3 closestPoint = GetClosestPointOnLineSegment(start, end, vector3);

            return closestPoint;
        }

        /// <summary>
        /// Get the closest point on a line segment from a point in space
        /// </summary>
        /// <param name="A">Start point on line segment</param>
        /// <param name="B">End point on line segment</param>
        /// <param name="P">The point in space</param>
        /// <returns>A point on the line closests to P</returns>
        internal Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
        {
            // Uses t = dot(AP, AB) / |AB|² and returns A + AB * t with t not clamped, so the point
            // lies on the infinite line through A and B. For A (0,0,0), B (10,0,0) and P (4,3,0),
            // t is 0.4 and the result is (4,0,0); P (15,2,0) gives t 1.5 and (15,0,0), beyond B.
            Vector3 AP = P - A;       //Vector from A to P   
            Vector3 AB = B - A;       //Vector from A to B  

            float magnitudeAB = AB.LengthSquared();     //Magnitude of AB vector (it's length squared)     
            float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
            float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

            return A + AB * distance; //The closest point
        }

        /// <summary>
        /// Checks if the movement For this instance is in It's movement State.
        /// </summary>
        /// <returns>True, if robtarget is in movement mode, otherwise false.</returns>
        public bool InMovement()
        {
            // True from the moment a handle is picked until the button release clears the axis.
            return !(TranslationAxis == Axis.None);
        }

        /// <summary>
        /// Aborts the current movement and restores the RobTargets component to it's original position and orientation
        /// </summary>
        public void Abort()
        {
            // Only the target is restored; the translation axis and the handle positions stay as
            // they are.
            _robTarget.Restore();
        }

        public void Draw(IScene scene)
        {
            _pathControl.Draw(scene);
        }
    }
}
