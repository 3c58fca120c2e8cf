/*
 * Orbit-style camera for a Z-up scene that turns mouse and keyboard input into view-matrix
 * changes. Update is meant to run once per frame: it reads the input component, picks at most one
 * action (rotate, pan, zoom or preset view) from the held Ctrl/Shift keys and buttons, moves the
 * position and target, then rebuilds the view matrix. Initialize must run before use, because it
 * sets the projection and the viewport size that Update uses to ignore the mouse outside the view.
 * Zoom and the initial placement keep the position finite and between MinDistance and MaxDistance
 * from the world origin, and rotation avoids looking almost straight along the up axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
  public class Camera : I3DComponent
  {

    public enum CameraView { Top, Bottom, Front, Back, Left, Right }
    /// <summary>
    /// These limits apply to the camera's distance from the world origin, not from the target;
    /// PositionBelowMaxLimit and PositionAboveMinLimit check them.
    /// </summary>
    private const float MaxDistance = 25000f;
    private const float MinDistance = 1f;

    #region private fields
    private Scene _scene;
    private Matrix projection;
    private Matrix view;
    private Vector2 _previousMousePoint;
    private int _previousMouseScrollWheelValue;
    private Vector2 _size;
    private InputComponent _inputComponent;
    private Vector3 cameraPosition = new Vector3(0, 0, 0);
    private Vector3 cameraTarget = new Vector3(0, 0, 0);
    /// <summary>
    /// Z is up: horizontal orbiting turns around this axis, and LegalCameraPosition measures tilt
    /// against it.
    /// </summary>
    private Vector3 cameraUpVector = new Vector3(0, 0, 1);
    private Vector3 defaultCameraPosition = new Vector3(2000, 5000, 3000);
    private Vector3 defaultCameraTarget = new Vector3(0, 0, 0);
    #endregion

    #region constructors
    public Camera(Scene scene, InputComponent inputComponent)
    {
      _scene = scene;
      _inputComponent = inputComponent;
    }
    #endregion

    #region public fields
    public Matrix View { get { return view; } }
    public Matrix Projection { get { return projection; } }
    public Vector3 Position { get { return cameraPosition; } }
    public Vector3 Target { get { return cameraTarget; } }
    #endregion

    #region public methods
    public void Initialize()
    {
      InitializeCamera();
    }

    private void InitializeCamera()
    {
      Viewport view = _scene.GraphicsDevice.Viewport;
      _size = new Vector2(view.Width, view.Height);
      // Uses a 45° field of view, near plane 1, far plane 50000 and the viewport's aspect ratio at
      // this moment; SetSize later does not recompute it.
      Matrix.CreatePerspectiveFieldOfView(
          MathHelper.PiOver4,
          view.AspectRatio, 1, 50000, out projection);
      // Only the position is reset here; the target keeps its current value, which is the origin
      // unless it was set earlier.
      cameraPosition = defaultCameraPosition;
      UpdateViewMatrix();
    }

		public void InitializeCameraToTarget(Vector3 target)
		{
			// A target with non-finite components falls back to the origin, and the result also
			// becomes the default that SetDefaultCenter returns to.
			if (LegalVectorValues(target))
      {
        cameraTarget = target;
      }
      else
      {
        cameraTarget = Vector3.Zero;
      }
      defaultCameraTarget = cameraTarget;
      Vector3 normalizedDiameter = _scene.SceneDiameter;
      normalizedDiameter.Normalize();
      // The camera is placed along (2,2,2) minus the unit scene diagonal, scaled by the scene's
      // distance. For example, diameter (3,0,4) gives the unit vector (0.6,0,0.8) and slope
      // (1.4,2,1.2); with DistanceFromCenter 1000 the position is (1400,2000,1200). This position
      // is absolute, not an offset from the target.
      Vector3 slope = Vector3.One * 2 - normalizedDiameter;
      // When the distance is not positive, the fixed default position is used instead.
      if (_scene.DistanceFromCenter > 0)
      {
        Vector3 newPosition = slope * _scene.DistanceFromCenter;
        EnsurePositionWithinLimits(newPosition);
      }
      else
      {
        cameraPosition = defaultCameraPosition;
      }
      UpdateViewMatrix();
		}

    /// <summary>
    /// Only stores the default target for SetDefaultCenter; the camera itself is not moved.
    /// </summary>
    public void UpdateDefaultCameraTarget(Vector3 target)
    {
      if (LegalVectorValues(target))
      {
        defaultCameraTarget = target;
      }
      else
      {
        defaultCameraTarget = Vector3.Zero;
      }
    }

    /// <summary>
    /// Steps the position by 10 units on every axis until its length from the origin lies inside
    /// the limits, stopping early if a component becomes non-finite. A non-finite result falls back
    /// to the default position.
    /// </summary>
    private void EnsurePositionWithinLimits(Vector3 newPosition)
    {
      while (PositionBelowMaxLimit(newPosition) == false && LegalVectorValues(newPosition))
      {
        newPosition -= (Vector3.One * 10);
      }
      while (PositionAboveMinLimit(newPosition) == false && LegalVectorValues(newPosition))
      {
        newPosition += (Vector3.One * 10);
      }
      if (LegalVectorValues(newPosition))
      {
        cameraPosition = newPosition;
      }
      else
      {
        cameraPosition = defaultCameraPosition;
      }
    }

    /// <summary>
    /// True only when all three components are finite, meaning neither NaN nor infinite.
    /// </summary>
    private bool LegalVectorValues(Vector3 vector)
		{
			if (Single.IsInfinity(vector.X) || Single.IsNaN(vector.X) == true)
			{
				return false;
			}
			if (Single.IsInfinity(vector.Y) || Single.IsNaN(vector.Y) == true)
			{
				return false;
			}
			if (Single.IsInfinity(vector.Z) || Single.IsNaN(vector.Z) == true)
			{
				return false;
			}
			return true;
		}

	    private bool PositionAboveMinLimit(Vector3 position)
	    {
	      return MinDistance < position.Length(); 
	    }

	    private bool PositionBelowMaxLimit(Vector3 position)
	    {
	      return position.Length() < MaxDistance;
	    }

    public void SetCenter(Vector3 center)
    {
      // Only the target moves. The view matrix changes at the next UpdateViewMatrix call, such as
      // the one at the end of Update.
      cameraTarget = center;
    }

    public void SetDefaultCenter()
    {
      // Re-runs the full placement, so the position is recomputed from the scene as well as the
      // target being restored.
      InitializeCameraToTarget(defaultCameraTarget);
    }

    public void Update()
    {
      Vector2 mousePoint = _inputComponent.GetMousePosition();

      // Outside the viewport, only the remembered scroll value is updated. Wheel movement made
      // elsewhere is therefore not applied as a zoom when the mouse returns, and the previous
      // mouse point stays unchanged.
      if (mousePoint.X < 0 ||
          mousePoint.Y < 0 ||
          mousePoint.X > _size.X ||
          mousePoint.Y > _size.Y)
      {
        _previousMouseScrollWheelValue = _inputComponent.MouseScrollWheelValue();
        return;
      }

      bool isShiftPressed = _inputComponent.ShiftKeyPressed();
      bool isControlPressed = _inputComponent.ControlKeyPressed();
      int mouseScrollWheelValue = _inputComponent.MouseScrollWheelValue();
      int numberPressed = _inputComponent.GetNumberPressed();
      // Order matters here: Ctrl+Shift+left, which rotates, must be tested before Ctrl+left, which
      // pans. Only the first matching action runs in a frame.
      if (isShiftPressed == true &&
          isControlPressed == true &&
          _inputComponent.IsLeftButtonPressed())
      {
        Rotate(mousePoint.X - _previousMousePoint.X,
               mousePoint.Y - _previousMousePoint.Y);
      }
      else if (isControlPressed == true && _inputComponent.IsLeftButtonPressed())
      {
        Pan(mousePoint.X - _previousMousePoint.X,
            mousePoint.Y - _previousMousePoint.Y);
      }
      else if (isControlPressed == true && _inputComponent.IsRightButtonPressed())
      {
        // Ctrl+right drag zooms by the horizontal mouse movement in pixels.
        Zoom(mousePoint.X - _previousMousePoint.X);
      }
      else if (isControlPressed == true && mouseScrollWheelValue != _previousMouseScrollWheelValue)
      {
        // Integer division scales the wheel delta down. For example, a change of 120 gives
        // Zoom(20), while a change of less than 6 gives Zoom(0).
        Zoom((mouseScrollWheelValue - _previousMouseScrollWheelValue) / 6);
      }
      else if (isControlPressed == true && numberPressed != -1)
      {
        // A value of -1 is treated as no number pressed; 1 to 6 choose a preset view.
        SetCameraView(numberPressed);
      }
      // Stored after every in-view frame, so the next frame's deltas measure movement since this
      // frame.
      _previousMousePoint = new Vector2(mousePoint.X, mousePoint.Y);
      _previousMouseScrollWheelValue = mouseScrollWheelValue;
      UpdateViewMatrix();
    }

    private void UpdateViewMatrix()
    {
      Matrix.CreateLookAt(ref cameraPosition, ref cameraTarget,
          ref cameraUpVector, out view);
    }

    private void SetCameraView(int numpadValue)
    {
      // Maps 1 to 6 onto Top, Bottom, Front, Back, Left and Right; any other number is ignored.
      switch (numpadValue)
      {
        case 1: SetCameraView(CameraView.Top); break;
        case 2: SetCameraView(CameraView.Bottom); break;
        case 3: SetCameraView(CameraView.Front); break;
        case 4: SetCameraView(CameraView.Back); break;
        case 5: SetCameraView(CameraView.Left); break;
        case 6: SetCameraView(CameraView.Right); break;
      }
    }

    /// <summary>
    /// Aims at the scene center and puts the camera twice DistanceFromCenter away along the chosen
    /// axis. The view matrix is not rebuilt here, so callers outside Update see the change only
    /// after the next UpdateViewMatrix call.
    /// </summary>
    public void SetCameraView(CameraView cameraView)
    {
      cameraTarget = _scene.Center;
      Vector3 newPosition;
      switch (cameraView)
      {
        case CameraView.Top:
          {
            // Looking exactly along Z would fail LegalCameraPosition, so the camera is nudged
            // toward -Y in steps of 10 until the tilt is accepted. For example, with
            // DistanceFromCenter 1000 the height is 2000, and factor stops at 290, the first step
            // where 2000 / sqrt(290² + 2000²) ≈ 0.9897 drops below 0.99.
            int factor = 10;
            while (true)
            {
              newPosition = (Target - new Vector3(0, factor, -_scene.DistanceFromCenter * 2));
              if (LegalCameraPosition(newPosition))
              {
                break;
              }
              factor += 10;
            }
            cameraPosition = newPosition;
          }
          break;

        case CameraView.Bottom:
          {
            int factor = 10;
            while (true)
            {
              // Same search as Top, but the camera sits 2×DistanceFromCenter below the target.
              newPosition = (Target - new Vector3(0, factor, +_scene.DistanceFromCenter * 2));
              if (LegalCameraPosition(newPosition))
              {
                break;
              }
              factor += 10;
            }
            cameraPosition = newPosition;
          }
          break;

        case CameraView.Front:
          // Front puts the camera on the -Y side. The four side views lie level with the target
          // and skip the legality search.
          cameraPosition = (Target - new Vector3(0, _scene.DistanceFromCenter * 2, 0));
          break;

        case CameraView.Back:
          cameraPosition = (Target - new Vector3(0, -_scene.DistanceFromCenter * 2, 0));
          break;

        case CameraView.Left:
          cameraPosition = (Target - new Vector3(_scene.DistanceFromCenter * 2, 0, 0));
          break;

        case CameraView.Right:
          cameraPosition = (Target - new Vector3(-_scene.DistanceFromCenter * 2, 0, 0));
          break;
      }
    }

    /// <summary>
    /// Decomposes the view matrix and keeps only its rotation, dropping scale and translation.
    /// </summary>
    public Matrix GetRotationMatrix()
    {
      Vector3 scale = Vector3.Zero;
      Vector3 unNeededVector = Vector3.Zero;
      Quaternion rotation = Quaternion.Identity;
      view.Decompose(out scale, out rotation, out unNeededVector);
      return Matrix.CreateFromQuaternion(rotation);
    }
    #endregion

    #region private methods
    private void Pan(Vector3 translate)
    {
      // Position and target shift by the same offset, so the viewing direction is unchanged.
      Matrix cameraTranslation = Matrix.CreateTranslation(translate);
      Vector3.Transform(ref cameraPosition, ref cameraTranslation, out cameraPosition);
      Vector3.Transform(ref cameraTarget, ref cameraTranslation, out cameraTarget);
    }

    private void Pan(float dX, float dY)
    {
      float sensitivity = 0.001f;
      Vector3 direction = Target - Position;
      float length = direction.Length();

      // Between distances 1000 and 6000, length × feelfactor equals 3000, so each pixel moves the
      // view about 3 units. Closer than 1000 the factor caps at 3, and farther than 6000 it floors
      // at 0.5. For example, length 3000 with dX 10 moves 10 × 3000 × 1 × 0.001 = 30 units.
      float feelfactor = (float)(3000 / length);
      if (feelfactor < 0.5)
        feelfactor = 0.5f;
      if (feelfactor > 3)
        feelfactor = 3f;

      // Screen-right and screen-up axes are built from the view direction and the Z-up vector.
      // Both are normalized, so only moveX and moveY set the distance moved.
      Vector3 cameraRight = Vector3.Cross(direction, cameraUpVector);
      cameraRight.Normalize();
      Vector3 cameraUp = Vector3.Cross(cameraRight, direction);
      cameraUp.Normalize();

      // A positive dX moves the camera along -right, and a positive dY moves it along screen-up.
      float moveX = -dX * length * feelfactor * sensitivity;
      float moveY = dY * length * feelfactor * sensitivity;
      Vector3 translate = (cameraRight * moveX) + (cameraUp * moveY);

      Pan(translate);
    }

    /// <summary>
    /// A positive dX moves toward the target and a negative one moves away, as a fraction of the
    /// current distance.
    /// </summary>
    private void Zoom(float dX)
    {
      float sensitivity = 0.01f;
      float minDistance = 0.0001f;
      float feelfactor = 1f;
      Vector3 direction = Target - Position;
      float length = direction.Length();

      feelfactor = (float)(1500f / length);
      if (feelfactor < 0.5)
        feelfactor = 0.5f;
      if (feelfactor > 2)
        feelfactor = 2f;

      // moveZ is the fraction of the distance to the target that is covered. For example, length
      // 1500 gives feelfactor 1, so dX 20 gives 0.2 and the camera moves 300 units closer.
      float moveZ = feelfactor * sensitivity * dX;

      // Don't fly past the target
      if ((dX > 0) && ((1 - moveZ) * length < minDistance))
      {
        // Caps the step so exactly minDistance is left to the target, keeping the direction from
        // collapsing to zero or flipping past the target.
        moveZ = (float)(length - minDistance) / length;
      }

      Vector3 newPosition = Position + direction * moveZ;
      // The limits measure distance from the origin, so a zoom that would leave the 1–25000 band
      // is dropped entirely rather than clamped.
      if (PositionAboveMinLimit(newPosition) && PositionBelowMaxLimit(newPosition))
      {
        cameraPosition = newPosition;
      }
    }

    /// <summary>
    /// Orbits the position around the fixed target: dY tilts about the camera-right axis and dX
    /// turns about the Z-up axis, each at 0.25 degrees per pixel.
    /// </summary>
    private void Rotate(float dX, float dY)
    {
      float vSensitivity = 0.5f;
      float hSensitivity = 0.5f;
      float moveSensitivity = 0.5f;
      Vector3 direction = Target - Position;
      Vector3 newCameraPositionWithOutMoveTarget = Position;
      Vector3 newCameraPositionWithMoveTarget = Position;
      Matrix rotation = Matrix.Identity;
      if (dY != 0)
      {
        double vAngle = dY * moveSensitivity * vSensitivity;
        // The tilt is capped at 25 degrees per call; for example, dY 200 would give 50 and is cut
        // to 25. The horizontal turn has no cap.
        if (vAngle > 25)
        {
          vAngle = 25.0;
        }
        else if (vAngle < -25)
        {
          vAngle = -25.0;
        }
        Vector3 cameraRight = Vector3.Cross(direction, cameraUpVector);
        cameraRight.Normalize();
        float vAngleInRadians = (float)((vAngle * Math.PI) / 180);
        rotation = Matrix.CreateFromAxisAngle(cameraRight, -vAngleInRadians);
        Vector3 finalDirection = Vector3.Transform(direction, rotation);
        newCameraPositionWithOutMoveTarget = Target - finalDirection;
      }
      if (dX != 0)
      {
        double hAngle = -dX * moveSensitivity * hSensitivity;
        Matrix rotation2 = Matrix.CreateFromAxisAngle(cameraUpVector,
            (float)((hAngle * Math.PI) / 180));
        // This turns the already tilted offset, so this candidate combines both motions; the
        // second candidate turns only the original position.
        Vector3 finalDirection = Vector3.Transform(Target - newCameraPositionWithOutMoveTarget,
            rotation2);
        newCameraPositionWithOutMoveTarget = Target - finalDirection;

        Vector3 temp = Vector3.Transform(Target - Position, rotation2);
        newCameraPositionWithMoveTarget = Target - temp;
      }
      // The combined move is preferred. If its tilt fails the 0.99 limit, the horizontal turn
      // alone is used; if that also fails, the position stays.
      if (LegalCameraPosition(newCameraPositionWithOutMoveTarget))
      {
        cameraPosition = newCameraPositionWithOutMoveTarget;
      }
      else if (LegalCameraPosition(newCameraPositionWithMoveTarget))
      {
        cameraPosition = newCameraPositionWithMoveTarget;
      }
    }

    private bool LegalCameraPosition(Vector3 newCameraPosition)
    {
      // Accepts a position only when the normalized view direction has a dot product with the up
      // vector strictly between -0.99 and 0.99, which is roughly more than 8 degrees from straight
      // up or down. CreateLookAt degenerates when the direction is parallel to the up vector.
      Vector3 newDirection = cameraTarget - newCameraPosition;
      newDirection.Normalize();
      float dotProduct = Vector3.Dot(newDirection, cameraUpVector);
      if ((-0.99 < dotProduct) && (dotProduct < 0.99))
      {
        return true;
      }
      return false;
    }
    #endregion

    internal void SetSize(Vector2 size)
    {
      // Updates only the bounds that Update uses to ignore the mouse; the projection's aspect
      // ratio stays as set in Initialize.
      _size = size;
    }
  }
}
