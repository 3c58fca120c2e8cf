/*
 * Turns mouse drags over a screen rectangle into a rotation-only view matrix. Mouse positions are
 * mapped to normalized coordinates, lifted onto a virtual sphere, then remapped to the axes of the
 * selected camera view. Begin records the anchor point and freezes the current rotation. Update
 * builds a quaternion between the anchor and the current point and applies it on top of that
 * frozen rotation. ReadTrackBall polls the mouse and picks Begin or Update from the button state,
 * and GetViewMatrix reads the result.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
  using System;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Input;

  /// <summary>
  /// Represents a virtual trackball moved by means of mouse actions.
  /// </summary>
  public class Trackball
  {
        /// <summary>
        /// Screen area that supports virtual trackball
        /// </summary>
        private System.Drawing.Rectangle _screenRectangle;

        /// <summary>
        /// Vector camera position at the beginning of trackball action
        /// </summary>
        private Vector3 _startProjection;

        /// <summary>
        /// Vector camera position at the end of trackball action
        /// </summary>
        private Vector3 _currentProjection;

        /// <summary>
        /// Rotation vector at the beginning actual trackball action
        /// </summary>
        private Quaternion _startRotation;

        /// <summary>
        /// Rotation vector at the end of actual trackball action
        /// </summary>
        private Quaternion _currentRotation;

        /// <summary>
        /// Camera look at flag
        /// </summary>
        private CameraView _currentCameraView;

        /// <summary>
        /// The camera view stays at its default, Front, until SetCameraView is called, and SetSize
        /// must still supply a screen area.
        /// </summary>
        public Trackball()
        {
            _screenRectangle = new System.Drawing.Rectangle();
            this.Reset();
        }

        public void SetCameraView(CameraView cameraView)
        {
          _currentCameraView = cameraView;
        }
        /// <summary>
        /// Reset trackball
        /// </summary>
        public void Reset()
        {
            _startProjection = Vector3.Zero;
            _currentProjection = Vector3.Zero;
            _startRotation = Quaternion.Identity;
            _currentRotation = Quaternion.Identity;
        }

        /// <summary>
        /// Needs a non-empty rectangle before Begin or Update, since ScreenToNDC divides by its
        /// width and height.
        /// </summary>
        public void SetSize(System.Drawing.Rectangle screenRectangle)
        {
            _screenRectangle = screenRectangle;
        }

        private Vector2 ScreenToNDC(int mouseX, int mouseY)
        {
            float x = 0.0f;
            float y = 0.0f;

            // Flips Y so it grows upward; X then maps 0..Width to -1..1, e.g. Width 200 and mouseX
            // 150 give (300-200)/200 = 0.5.
            mouseY = _screenRectangle.Height - mouseY;
            // compute normalized screen coodinates
            x = ((2.0f * (float)mouseX - _screenRectangle.Width)) / _screenRectangle.Width;
            y = ((2.0f * (float)mouseY - _screenRectangle.Height -
                _screenRectangle.Y)) / _screenRectangle.Height;

            Vector2 normalized = new Vector2(x, y);

            return normalized;
        }

        /// <summary>
        /// ProjectToSphere a point
        /// </summary>
        private Vector3 ProjectToSphere(Vector2 ndc)
        {
            Vector3 v = new Vector3(ndc.X, ndc.Y, 0.0f);
            float d = ndc.Length();

            // Points at or beyond unit distance stay on the z=0 rim, e.g. (0.6, 0.8) has d=1 and
            // is kept as is.
            if (d >= 1.0f)
            {
                v.X = v.X / (float)Math.Sqrt(d);
                v.Y = v.Y / (float)Math.Sqrt(d);
            }
            else
            {
                // Inside the circle the height falls off linearly with distance, e.g. (0.3, 0.4)
                // gives d=0.5 and Z=0.5.
                v.Z = 1.0f - d;
            }

            return GetCameraViewRelation(v);
        }

        private Vector3 GetCameraViewRelation(Vector3 theVector)
        {
          Vector3 vector = theVector;

          // Reorders and negates axes according to the current view; Top leaves the vector
          // unchanged, and a value outside the enum also passes through.
          switch (_currentCameraView)
          {
            case CameraView.Front:
              vector = new Vector3(theVector.X, -theVector.Z, -theVector.Y);
              break;

            case CameraView.Back:
              vector = new Vector3(theVector.X, -theVector.Z, theVector.Y);
              break;

            case CameraView.Top:
              vector = new Vector3(theVector.X, theVector.Y, theVector.Z);
              break;

            case CameraView.Bottom:
              vector = new Vector3(theVector.X, -theVector.Y, theVector.Z);
              break;

            case CameraView.Left:
              vector = new Vector3(theVector.Z, theVector.X, -theVector.Y);
              break;

            case CameraView.Right:
              vector = new Vector3(theVector.Z, theVector.X, theVector.Y);
              break;
          }

          return vector;
        }

        private Quaternion GetQuaternionFromProjections(Vector3 vFrom, Vector3 vTo)
        {
            // Uses the cross product as the axis part and the dot product as the scalar part; the
            // result is not normalized, which GetQuaternion does before use.
            Vector3 cross = Vector3.Cross(vFrom, vTo);
            return new Quaternion(cross.X, cross.Y, cross.Z, Vector3.Dot(vFrom, vTo));
        }

        private Quaternion GetQuaternion()
        {
            Quaternion result = new Quaternion(_currentRotation.X, _currentRotation.Y, _currentRotation.Z, _currentRotation.W);

            result.Normalize();

            return result;
        }

        public Matrix GetViewMatrix()
        {
            Quaternion rotation = GetQuaternion();

            // Rotation only: the matrix carries no translation or scaling.
            Matrix viewMatrix = Matrix.CreateFromQuaternion(rotation);

            return viewMatrix;
        }

        public void Begin(int x, int y)
        {
            Vector2 transformed = ScreenToNDC(x, y);
            _startProjection = ProjectToSphere(transformed);
            // Freezing the rotation here lets Update recompute from the anchor each time instead
            // of accumulating per-move increments.
            _startRotation = _currentRotation;
        }

        public void Update(int x, int y)
        {
            Vector2 transformed = ScreenToNDC(x, y);
            _currentProjection = ProjectToSphere(transformed);

            _currentRotation = GetQuaternionFromProjections(_startProjection, _currentProjection) * _startRotation;
        }

        internal void ReadTrackBall(Scene scene)
        {
          MouseState theMouseState = Mouse.GetState();
          System.Drawing.Point point = scene.PointToClient(new System.Drawing.Point(theMouseState.X, theMouseState.Y));
          // Only a left-only press rotates; any other state re-anchors at the cursor, so the next
          // drag starts from where the button goes down without a jump.
          if (theMouseState.LeftButton == ButtonState.Pressed && theMouseState.RightButton == ButtonState.Released)
          {
            this.Update(point.X, point.Y);
          }
          else
          {
            this.Begin(point.X, point.Y);
          }
        }
    }
}
