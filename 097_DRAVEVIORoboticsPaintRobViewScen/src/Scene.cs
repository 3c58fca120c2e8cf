using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;
using Diagnostics = System.Diagnostics;

namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
    public class Scene : GraphicsDeviceControl
    {
        private const int FRAMERATE = 16;

        //! contains last time that FPS was reset
        private DateTime _lastFPSReset = DateTime.MinValue;

        //! current calculated FPS
        private int _fps;

        //! contains rendered frames since last reset
        private int _fpsCounter;

        //! our effect
        private BasicEffect _effect;

        //! center of the displayed scene
        private Vector3 _center = Vector3.Zero;

        //! contains the distance of the virtual camera from _center
        private float _distanceFromCenter = 5000;

        //! contains all objects which have to be drawn
        private List<DrawableComponent> _drawableComponents = new List<DrawableComponent>();

        //! contains previous mouse state (need for mouse move)
        private MouseState _prevMouseState;

        //! this trackball is needed for rotations
        private Trackball _trackBall;

        //! needed by xna
        private ContentManager _contentManager;

        //! needed by xna
        private SpriteBatch _spriteBatch;

        //! font which is used to display text
        private SpriteFont _spriteFont;

        //! 2D pixel texture which is needed for drawing points and lines
        private Texture2D _pixelTexture;

        //! point texture
        private Texture2D _pointTexture;

        //! needed from xna to check if certain objects are visible
        private BoundingFrustum _boundingFrustum;

        //! offset for plane projections (that control difference between workcel and RAPID directions)
        private Vector3 _cameraOffset = Vector3.Zero;

        //! up vector - depends on camera view
        private Vector3 _upVector = Vector3.Up;

        //! contains the current background color
        private Color _backColor;

        //! contains the vertices that show the coordinate axes
        private readonly VertexPositionColor[] _axisLineVertices = new[]
                         {
                            new VertexPositionColor(new Vector3(0, 0, 0), Color.Red),
                            new VertexPositionColor(new Vector3(1, 0, 0), Color.Red),
                            new VertexPositionColor(new Vector3(0, 0, 0), Color.Green),
                            new VertexPositionColor(new Vector3(0, 1, 0), Color.Green),
                            new VertexPositionColor(new Vector3(0, 0, 0), Color.Blue),
                            new VertexPositionColor(new Vector3(0, 0, 1), Color.Blue)
                         };

        //! contains the current camera position
        private Vector3 _cameraPosition;

        //! contains the current camera view
        private CameraView _currentCameraView;

        //! true if mouse is within the visualizer, false otherwise
        private bool _mouseActive = true;

        //! thread that is used to trigger the drawing process
        private Thread _updateThread;

        //! needed for thread safety and avoiding runtime exceptions
        private object _lockObject = new object();

        //! internal use. stopwatch needed for the update thread
        private Diagnostics.Stopwatch _stopWatch = new Diagnostics.Stopwatch();

        private ToolTip _toolTip;

        //! true if the ground grid should be visible, false otherwise
        private bool _showGrid = true;

        //! show/hide current fps
        private bool _showFPS = false;

        //! show/hide the center of rotation point
        private bool _showCenter = false;

        //! show/hide the zero point
        private bool _showZero = false;

        //! contains the virtual scene size or diameter
        private Vector3 _sceneDiameter = Vector3.Zero;

        //! specifies if mouse input (rotation, panning, zooming) is allowed
        private bool _enableMouseInteraction = true;

        //! event is set after one complete frame has been drawn
        private AutoResetEvent _drawFrameComplete = new AutoResetEvent(false);

        //! true if update thread is active, false otherwise
        private bool _updating;

        //! internally used to free the object (dispose)
        private bool _disposed;

        //! previous check time
        private DateTime m_LastHoverCheck = DateTime.Now;

        //! stores the position of the mouse pointer when last evaluating
        //! for a tooltip context menu update.
        private MouseState m_LastToolTipState = Mouse.GetState();
        
        //! needed by the designer
        private System.ComponentModel.IContainer components;

        #region Constructors

        public Scene()
        {
            InitializeComponent();

            // setup custom mouse events
            MouseEnter += Visualizer_MouseEnter;
            MouseLeave += Visualizer_MouseLeave;

            // The tooltip is added to the components container, so Dispose releases it.
            _toolTip = new ToolTip(components);
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.UseFading = false;

            _prevMouseState = Mouse.GetState();
            _trackBall = new Trackball();

            // set up background color for graphics device
            System.Drawing.Color color = System.Drawing.Color.FromName("Control");
            // The clear color starts as the Windows Control system color, so the scene matches the
            // surrounding form.
            _backColor = new Color(color.R, color.G, color.B);
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Protected Methods

        //! This is called when the control needs to initialize its graphics.
        //! It can be overridden by derived classes if they need to load content
        //! or create other graphics resources.
        protected override void Initialize()
        {
            // use custom font present in the project
            _contentManager = new ContentManager(Services, @"Content");
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _spriteFont = _contentManager.Load<SpriteFont>("Arial");

            _pixelTexture = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            // A white pixel lets the sprite batch tint it to any color for points and lines.
            _pixelTexture.SetData(new[] {Color.White});

            _pointTexture = _contentManager.Load<Texture2D>("PointMarker");

            _effect = new BasicEffect(GraphicsDevice);

            // enable colors
            _effect.VertexColorEnabled = true;

            // This frustum comes from the default matrices. Draw replaces its matrix every frame
            // before any visibility test.
            _boundingFrustum = new BoundingFrustum(_effect.World * _effect.View * _effect.Projection);

            // set up view - use front view
            CurrentCameraView = CameraView.Front;
        }

        //! starts the thread that keeps refreshing the scene
        public void StartUpdates()
        {
            // Repeated calls start only one thread.
            if (_updateThread == null)
            {
                _updateThread = new Thread(UpdateThread);
                // As a background thread it does not keep the process alive after the forms close.
                _updateThread.IsBackground = true;
                _updateThread.Name = Name;
                _updateThread.Start();
            }
        }

        //! this method calls invalidate for every frame
        //! the graphics device has to be used within the ui thread
        //! the thread stops its work once the control is disposed
        private void UpdateThread()
        {
            _updating = true;
            while (_disposed == false)
            {
                // Invalidate must run on the UI thread because the graphics device belongs to it.
                // The thread then blocks until Draw signals that the frame is finished, so at most
                // one frame is ever queued.
                this.BeginInvokeCheckDisposed(() => Invalidate());
                _drawFrameComplete.WaitOne();

                // try to control the frame rate
                if (_stopWatch.ElapsedMilliseconds < FRAMERATE)
                {
                    // The stopwatch only runs inside Draw, so this sleeps for whatever is left of
                    // the frame budget. For example, a 5 ms draw leads to an 11 ms sleep, for
                    // roughly 60 frames per second. A draw of 16 ms or more skips the sleep.
                    Thread.Sleep((int) (FRAMERATE - _stopWatch.ElapsedMilliseconds));
                }
                // Draw starts the stopwatch again for each frame, so it must be reset here.
                // Otherwise the elapsed time would keep adding up and the sleep would never happen
                // again.
                _stopWatch.Reset();
            }
            _updating = false;
        }

        #endregion

        #region Public Properties

        //! [in] overrides BackColor. causes _backColor to update
        public override System.Drawing.Color BackColor
        {
            get { return System.Drawing.Color.FromArgb(_backColor.A, _backColor.R, _backColor.G, _backColor.B); }
            set
            {
                base.BackColor = value;
                // The XNA copy keeps alpha, and the getter rebuilds the color from it. Draw clears
                // the device with this copy.
                _backColor = new Color(value.R, value.G, value.B, value.A);
                Invalidate();
            }
        }

        //! [in] assign true/false to enable or disable mouse input (panning, zooming, rotation)
        public bool EnableMouseInteraction
        {
            get { return _enableMouseInteraction; }
            set { _enableMouseInteraction = value; }
        }

        //! [in] true/false to show the grid
        public bool ShowGrid
        {
            get { return _showGrid; }
            set
            {
                _showGrid = value;
                Invalidate();
            }
        }

        //! [in/out] get/set virtual scene size
        public Vector3 SceneDiameter
        {
            get { return _sceneDiameter; }
            set { _sceneDiameter = value; }
        }

        //! [in] Center of rotation
        public Vector3 Center
        {
            get { return _center; }
            // The camera position is not recomputed here. A new Center only takes full effect at
            // the next DistanceFromCenter or CurrentCameraView assignment.
            set { _center = value; }
        }

        //! [in] distance of the camera to the Center
        public float DistanceFromCenter
        {
            get { return _distanceFromCenter; }
            set
            {
                _distanceFromCenter = value;
                // The camera is placed again at once, because Draw only reads the cached
                // _cameraPosition.
                _cameraPosition = CalculateCameraPosition(_center, _distanceFromCenter);
                Invalidate();
            }
        }

        //! add object that should be drawn
        //! ideally this shouldn't happen once the update thread has started to call invalidate
        public void AddDrawableComponent(DrawableComponent drawable)
        {
            lock (_drawableComponents)
            {
                _drawableComponents.Add(drawable);
            }
        }

        //! assign or read the current camera view
        public CameraView CurrentCameraView
        {
            get { return _currentCameraView; }
            set
            {
                _currentCameraView = value;
                _trackBall.SetCameraView(_currentCameraView);
                _trackBall.Reset();
                // Changing the view discards any pan and resets the rotation. The camera is then
                // placed again for the new view.
                _cameraOffset = Vector3.Zero;
                _cameraPosition = CalculateCameraPosition(_center, _distanceFromCenter);
                Invalidate();
            }
        }

        //! XNA needs this
        public ContentManager ContentManager
        {
            get { return _contentManager; }
        }

        //! XNA needs this
        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
        }

        //! XNA needs this
        public SpriteFont SpriteFont
        {
            get { return _spriteFont; }
        }

        //! read the used trackball instance
        public Trackball TrackBall
        {
            get { return _trackBall; }
        }

        //! read the effect which is used by the scene
        public BasicEffect Effect
        {
            get { return _effect; }
        }

        #endregion

        #region Mouse Events

        //! is called when the mouse leaves the control
        private void Visualizer_MouseLeave(object sender, EventArgs e)
        {
            _mouseActive = false;
        }

        //! is called when the mouse enters the control
        private void Visualizer_MouseEnter(object sender, EventArgs e)
        {
            _mouseActive = true;
        }

        //! is called when the size of the scene was changed
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The trackball gets the control's client rectangle, the space in which ReadTrackBall
            // reads the mouse.
            _trackBall.SetSize(new System.Drawing.Rectangle(0, 0, Width, Height));
        }

        #endregion

        #region Utility Methods
        
        //! creates a translation matrix which translates to the given center
        public Matrix CreateCenterTranslation()
        {
            return Matrix.CreateTranslation(-_center);
        }

        //! creates a matrix to translate to the given camera position
        private Matrix CreateCameraOffsetTranslation()
        {
            Vector3 temp = _cameraOffset;
            switch (_currentCameraView)
            {
                // The center is remapped into each view's screen axes, so the pan offset and the
                // center combine in the same frame. For Front, world Z maps to screen Y.
                case CameraView.Front:
                    temp.X -= _center.X;
                    temp.Y += _center.Z;
                    temp.Z += _center.Y;
                    break;
                case CameraView.Back:
                    temp.X += _center.X;
                    temp.Y += _center.Z;
                    temp.Z -= _center.Y;
                    break;
                case CameraView.Top:
                    temp.X += _center.X;
                    temp.Y += _center.Y;
                    temp.Z += _center.Z;
                    break;
                case CameraView.Bottom:
                    temp.X -= _center.X;
                    temp.Y += _center.Y;
                    temp.Z -= _center.Z;
                    break;
                case CameraView.Left:
                    temp.X -= _center.Y;
                    temp.Y += _center.Z;
                    temp.Z -= _center.X;
                    break;
                case CameraView.Right:
                    temp.X += _center.Y;
                    temp.Y += _center.Z;
                    temp.Z += _center.X;
                    break;
            }
            return Matrix.CreateTranslation(temp);
        }

        #endregion

        #region Drawing

        //! draws the whole scene
        //! \attention normally this should not be raised manually - instead force a UpdateThread call when you want to fresh the view
        protected override void Draw()
        {
            CalculateFPS();

            // Only the time spent drawing is measured here. UpdateThread uses it to pace the
            // frames.
            _stopWatch.Start();

            GraphicsDevice.Clear(_backColor);

            // handle camera input, only if thread is running
            if (_enableMouseInteraction && _mouseActive && _updateThread != null)
            {
                _trackBall.ReadTrackBall(this);
                ReadMouse();
            }

            // states needed for sprite batch
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // build the world matrix
            _effect.World = Matrix.Identity * CreateCenterTranslation() * _trackBall.GetViewMatrix();

            // build the view matrix
            _effect.View = Matrix.CreateLookAt(_cameraPosition, _center, _upVector) * CreateCameraOffsetTranslation();

            // build the projection matrix
            // field of view is one radian
            _effect.Projection = Matrix.CreatePerspectiveFieldOfView(1,
                                                                     GraphicsDevice.Viewport.AspectRatio, 1, 50000);

            _effect.TextureEnabled = false;
            _effect.VertexColorEnabled = true;
            _effect.LightingEnabled = false;

            // frustum is used to check if objects are within bounds
            _boundingFrustum.Matrix = _effect.World * _effect.View * _effect.Projection;

            // This Begin must come before DrawGrid, the components and the point helpers, because
            // they all queue sprites into this batch.
            _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            DrawGrid(_sceneDiameter);

            // zero and center points
            DrawZero();
            DrawCenter();

            // now draw the content objects
            foreach (DrawableComponent d in _drawableComponents)
            {
                d.Draw();
            }

            // The tooltip is checked after the components have drawn. ToolTipText is read from
            // them in the same order.
            DisplayTooltip();

            // also draw the axes
            DrawAxis();

            // also draw some additional information
            DisplayFPS(_spriteBatch);

            _spriteBatch.End();

            _stopWatch.Stop();

            // This releases UpdateThread so it can request the next frame.
            _drawFrameComplete.Set();
        }

        //! Display a tooltip if the mouse pointer is hovering over a scene object.
        private void DisplayTooltip()
        {
            // Only update tooltip when mouse is moving
            if (DateTime.Now.Subtract(m_LastHoverCheck).TotalMilliseconds >= 500)
            {
                // The tooltip updates only if the pointer has moved since a tooltip was last
                // shown. The stored state changes only when text is shown.
                if (m_LastToolTipState.X != Mouse.GetState().X || 
                    m_LastToolTipState.Y != Mouse.GetState().Y)
                {
                    string text = String.Empty;

                    foreach (DrawableComponent d in _drawableComponents)
                    {
                        // The texts of all components are joined without a separator. An empty
                        // result hides the tooltip.
                        text += d.ToolTipText;
                    }

                    if (!String.IsNullOrEmpty(text))
                    {
                        // The tooltip appears 15 pixels right of the pointer and stays for up to
                        // 10 seconds.
                        _toolTip.Show(text, this,
                            PointToClient(new System.Drawing.Point(Mouse.GetState().X + 15, Mouse.GetState().Y)), 10000);
                        m_LastToolTipState = Mouse.GetState();
                        _toolTip.Active = true;
                    }
                    else
                    {
                        _toolTip.Active = false;
                    }
                }

                m_LastHoverCheck = DateTime.Now;
            }
        }

        //! Displays the current FPS as text
        private void DisplayFPS(SpriteBatch spriteBatch)
        {
            if (_showFPS)
            {
                DrawText(new Vector2(0, 0), "FPS = " + _fps.ToString(), _spriteFont, Color.Blue, spriteBatch);
            }
        }

        //! Simple method for calculating the FPS
        //! \return current FPS
        private int CalculateFPS()
        {
            double elapsedTime = DateTime.Now.Subtract(_lastFPSReset).TotalMilliseconds;

            // Frames are counted inside a one-second window, and the count becomes the displayed
            // value when the window rolls over. The first call starts with MinValue, so it resets
            // at once and shows 0.
            if (elapsedTime > 1000)
            {
                _lastFPSReset = DateTime.Now;
                _fps = _fpsCounter;
                _fpsCounter = 0;
            }
            else
            {
                _fpsCounter++;
            }

            return _fps;
        }

        //! Draws the coordinate axes in the left lower corner of the screen
        //! concerning the camera (rotates with camera rotation)
        private void DrawAxis()
        {
            // store original viewport
            Viewport original = GraphicsDevice.Viewport;

            // put viewport to lower left corner
            Viewport viewport = new Viewport();
            viewport.X = 0;
            // This is an 80 x 80 pixel viewport in the bottom-left corner of the control.
            viewport.Y = Height - 80;
            viewport.Width = 80;
            viewport.Height = 80;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1;
            GraphicsDevice.Viewport = viewport;

            // world is just rotation - no translation
            _effect.World = Matrix.Identity * _trackBall.GetViewMatrix();
            // The camera sits 3 units from the origin, and the unit-length axes fit within the
            // near plane of 1 and the far plane of 30.
            Vector3 cameraPosition = CalculateCameraPosition(Vector3.Zero, 3);

            // adapt view so that axes can be seen properly
            _effect.View = Matrix.CreateLookAt(cameraPosition, Vector3.Zero, _upVector);

            // adapt projection so that axes can be seen properly
            _effect.Projection = Matrix.CreatePerspectiveFieldOfView(1, GraphicsDevice.Viewport.AspectRatio, 1, 30);

            // now draw the axis lines
            _effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _axisLineVertices, 0,
                                              _axisLineVertices.Length/2);

            // restore original viewport
            GraphicsDevice.Viewport = original;
        }

        //! Draws a flat grid in the X/Y Plane
        //! \param diameter contains the size of the conents which are displayed in the scene (used to draw the grid)
        private void DrawGrid(Vector3 diameter)
        {
            try
            {
                if (_showGrid)
                {
                    // now draw the grid
                    _effect.CurrentTechnique.Passes[0].Apply();

                    int diff = 500;

                    // 4 vertices per square
                    int numVertices = (int) (Math.Max(Math.Max(diameter.X, diameter.Y), diameter.Z)/diff)*4;

                    // this is a quick hack for making sure that the vertices array is not empty (causes runtime error)
                    numVertices = Math.Max(numVertices, 44);

                    VertexPositionColor[] points = new VertexPositionColor[numVertices];

                    int numSquares = numVertices/4; // 4 vertices per square
                    float diff2 = diff;
                    // With 44 vertices there are 11 squares, so the side length is 10 * 500 = 5000
                    // units.
                    float sideLength = (numSquares - 1)*diff2/1.0f;
                    float start_x = (Center.X - (sideLength + diff2)/2.0f);
                    float start_y = (Center.Y - (sideLength + diff2)/2.0f);
                    // The start is snapped to a multiple of 500 by truncating toward zero. With a
                    // center X of 0, -2750 / 500 = -5.5, which becomes -5, giving -2500.
                    start_x = ((int) ((start_x/diff2))*diff2);
                    start_y = ((int) ((start_y/diff2))*diff2);
                    float z = (0);
                    float dx = 0;
                    for (int i = 0; i < numVertices; i++)
                    {
                        // Each pass writes four vertices: one line parallel to Y at x = start +
                        // dx, and one line parallel to X at y = start + dx. Together they build
                        // both sets of grid lines.
                        points[i++] = new VertexPositionColor(new Vector3(start_x + dx, start_y, z), Color.Silver);
                        points[i++] = new VertexPositionColor(new Vector3(start_x + dx, start_y + sideLength, z), Color.Silver);
                        points[i++] = new VertexPositionColor(new Vector3(start_x + (0), start_y + dx, z), Color.Silver);
                        points[i] = new VertexPositionColor(new Vector3(start_x + sideLength, start_y + dx, z), Color.Silver);
                        dx += diff;
                    }
                    // LineList uses two vertices per line, so 44 vertices draw 22 lines.
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, points, 0, numVertices/2);

                    // Labels start at the second group of four vertices. Each group gives its x
                    // value from its Y-parallel line and its y value from its X-parallel line.
                    for (int i = 4; i < numVertices; i += 4)
                    {
                        // DrawText only queues the label in the sprite batch. This is why Draw has
                        // to call Begin on the batch before DrawGrid.
                        DrawText(points[i].Position, "x=" + points[i].Position.X.ToString(), _spriteFont, Color.LightSlateGray, _spriteBatch);
                        DrawText(points[i + 2].Position, "y=" + points[i + 2].Position.Y.ToString(), _spriteFont, Color.LightSlateGray, _spriteBatch);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building the grid is logged and only the grid is skipped. The
                // rest of the frame still draws.
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        //! draw a 3d dimensional cube with the given origin, color and size
        //! \param origin cube origin
        //! \param color cube color
        //! \param size cube size
        public void DrawCube(Vector3 origin, Color color, int size)
        {
            VertexPositionColor[] vertices = new VertexPositionColor[8];
            // Size is a half-extent, so the cube edge is 2 * size. For example, a size of 5 gives
            // a 10-unit cube centered on origin.
            vertices[0] = new VertexPositionColor(new Vector3(origin.X - size, origin.Y - size, origin.Z - size),
                                                  color);
            vertices[1] = new VertexPositionColor(new Vector3(origin.X - size, origin.Y + size, origin.Z - size),
                                                  color);
            vertices[2] = new VertexPositionColor(new Vector3(origin.X + size, origin.Y + size, origin.Z - size),
                                                  color);
            vertices[3] = new VertexPositionColor(new Vector3(origin.X + size, origin.Y - size, origin.Z - size),
                                                  color);
            vertices[4] = new VertexPositionColor(new Vector3(origin.X - size, origin.Y - size, origin.Z + size),
                                                  color);
            vertices[5] = new VertexPositionColor(new Vector3(origin.X - size, origin.Y + size, origin.Z + size),
                                                  color);
            vertices[6] = new VertexPositionColor(new Vector3(origin.X + size, origin.Y + size, origin.Z + size),
                                                  color);
            vertices[7] = new VertexPositionColor(new Vector3(origin.X + size, origin.Y - size, origin.Z + size),
                                                  color);

            // Back faces are culled only while the cube is drawn. The mode is set back to None
            // afterwards so other geometry is not affected.
            SetCullMode(CullMode.CullClockwiseFace);

            _effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length,
                                                     _indices3DPoint, 0, _indices3DPoint.Length/3);
            SetCullMode(CullMode.None);
        }

        // indices array for the cube vertices
        private short[] _indices3DPoint = new short[]
                        {0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 4, 5, 1, 4, 1, 0, 3, 2, 6, 3, 6, 7, 1, 5, 6, 1, 6, 2, 4, 0, 3, 4, 3, 7};

        //! draw a line between the given two points
        //! \param start line start
        //! \param end line end
        //! \param thickness line thickness
        //! \param color line color
        //! \param spriteBatch sprite batch
        public void DrawLine(Vector3 start, Vector3 end, float thickness, Color color, SpriteBatch spriteBatch)
        {
            // Project the points from 3D space onto the screen
            Vector3 startVector3 = GraphicsDevice.Viewport.Project(start, _effect.Projection, _effect.View,
                                                             _effect.World);
            Vector3 endVector3 = GraphicsDevice.Viewport.Project(end, _effect.Projection, _effect.View,
                                                           _effect.World);

            // The projected Z is depth in the range 0 to 1. The line is drawn only if both ends
            // are before the far plane.
            if (startVector3.Z < 1f && endVector3.Z < 1f)
            {
                // the start vector3 is the origin of the line we're drawing
                Vector2 startVector2 = new Vector2(startVector3.X, startVector3.Y);

                // create another 2D vector that represents the end of the line we're drawing
                Vector2 endVector2 = new Vector2(endVector3.X, endVector3.Y);

                // The length is the distance between the start and end vectors
                float length = Vector2.Distance(startVector2, endVector2);

                // Calculate the angle, in radians, of the line we're going to draw
                float angle = (float) Math.Atan2(endVector2.Y - startVector2.Y, endVector2.X - startVector2.X);

                if (startVector3.Z >= 1f || endVector3.Z >= 1f)
                {
                    angle += (float) Math.PI;
                }

                // use sprite batch to draw a one pixel wide image so that we can properly stretch it into a thin, long image, representing our line
                spriteBatch.Draw(_pixelTexture, Vector2.Zero + startVector2, null, color, angle, new Vector2(0, 0.5f),
                                 new Vector2(length, thickness), SpriteEffects.None, 1);
            }
        }

        //! draw the given texture at the given position
        //! \param position position
        //! \param texture texture
        //! \param spriteBatch sprite batch
        public void DrawTexture(Vector3 position, Texture2D texture, SpriteBatch spriteBatch)
        {
            if (IsPointVisible(position))
            {
                Vector3 screenSpace = GraphicsDevice.Viewport.Project(position, _effect.Projection, _effect.View,
                                                               _effect.World);
                // The texture is offset by half its size so that it is centered on the projected
                // point.
                spriteBatch.Draw(texture,
                                 new Vector2(screenSpace.X - texture.Width/2, screenSpace.Y - texture.Height/2),
                                 Color.White);
            }
        }

        //! draw the given text at the given position
        //! \param position position
        //! \param text text
        //! \param font sprite font
        //! \param color text color
        //! \param spriteBatch sprite batch
        public void DrawText(Vector2 position, string text, SpriteFont font, Color color, SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(font, text, position, color);
        }

        //! draw the given text at the given position
        //! \param position position
        //! \param text text
        //! \param font sprite font
        //! \param color text color
        //! \param spriteBatch sprite batch
        public void DrawText(Vector3 position, string text, SpriteFont font, Color color, SpriteBatch spriteBatch)
        {
            DrawText(position, Vector2.Zero, text, font, color, spriteBatch);
        }

        //! draw the given text at the given position (includes 2D offset)
        //! \param position position
        //! \param offset2D 2dim offset for position
        //! \param text text
        //! \param font sprite font
        //! \param color text color
        //! \param spriteBatch sprite batch
        public void DrawText(Vector3 position, Vector2 offset2D, string text, SpriteFont font, Color color, SpriteBatch spriteBatch)
        {
            if (IsPointVisible(position))
            {
                Vector3 screenSpace = GraphicsDevice.Viewport.Project(position, _effect.Projection, _effect.View,
                                                                _effect.World);
                DrawText(new Vector2(screenSpace.X + offset2D.X, screenSpace.Y + offset2D.Y), text, font, color, spriteBatch);
            }
        }

        //! Draws a point at position (0,0,0) in the scene
        private void DrawZero()
        {
            if (_showZero)
            {
                DrawPoint(Vector3.Zero, 5, Color.Black);
            }
        }

        //! Draws a point at the center of rotation
        private void DrawCenter()
        {
            if (_showCenter)
            {
                DrawPoint(_center, 5, Color.Black);
            }
        }

        //! Draw a point at the given position in the scene with the given color
        //! \param pos position
        //! \param size point size
        //! \param color point color
        public void DrawPoint(Vector3 pos, float size, Color color)
        {
            if (IsPointVisible(pos))
            {
                Vector3 screenSpace = GraphicsDevice.Viewport.Project(pos, _effect.Projection, _effect.View,
                                                               _effect.World);
                // The 1x1 texture is scaled to size pixels, with its origin at its middle, so the
                // square is centered on the point.
                _spriteBatch.Draw(_pixelTexture, new Vector2(screenSpace.X, screenSpace.Y), null, color, 0, new Vector2(.5f, .5f), new Vector2(size, size), SpriteEffects.None, 1);
            }
        }

        //! Updates the camera position offset depending on the mouse input
        private void ReadMouse()
        {
            // read mouse input
            MouseState mouseState = Mouse.GetState();

            float WheelFactor = 7;

            // safety check
            WheelFactor = WheelFactor < 0.05f ? 0.05f : WheelFactor;

            // check if right mouse button is pressed
            if (mouseState.RightButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released)
            {
                // check x and y difference -> translate camera movement
                _cameraOffset.X += WheelFactor*(mouseState.X - _prevMouseState.X);
                // The Y difference is inverted because screen Y grows downward, so dragging up
                // moves the view up.
                _cameraOffset.Y += WheelFactor*(_prevMouseState.Y - mouseState.Y);
            }

            // Holding both buttons turns vertical mouse movement into zoom along the offset's Z.
            if (mouseState.RightButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Pressed)
            {
                _cameraOffset.Z += WheelFactor*(mouseState.Y - _prevMouseState.Y);
            }

            // save mouse state (for next comparison)
            _prevMouseState = mouseState;
        }

        //! \return true if the given point is visible in the current camera view, false otherwise
        public bool IsPointVisible(Vector3 point)
        {
            // Intersects counts as visible, so only points fully outside the frustum are rejected.
            return (_boundingFrustum.Contains(point) != ContainmentType.Disjoint);
        }

        //! calculates the camera position depending on the center of rotation, the distance from the center of rotation and the current camera view
        private Vector3 CalculateCameraPosition(Vector3 center, float distance)
        {
            Vector3 p = Vector3.Zero;
            switch (_currentCameraView)
            {
                case CameraView.Front:
                    // Front places the camera on the +Y side of the center. Back, Left and Right
                    // use their matching axis, and all four use +Z (Backward) as up. Top and
                    // Bottom look along Z.
                    p = new Vector3(center.X, center.Y + distance, center.Z);
                    // This method also sets _upVector as a side effect. Callers must set
                    // _currentCameraView before calling it, or the position and up vector will
                    // describe the old view.
                    _upVector = Vector3.Backward;
                    break;
                case CameraView.Back:
                    p = new Vector3(center.X, center.Y - distance, center.Z);
                    _upVector = Vector3.Backward;
                    break;
                case CameraView.Top:
                    p = new Vector3(center.X, center.Y, center.Z + distance);
                    _upVector = Vector3.Up;
                    break;
                case CameraView.Bottom:
                    p = new Vector3(center.X, center.Y, center.Z - distance);
                    _upVector = Vector3.Up;
                    break;
                case CameraView.Left:
                    p = new Vector3(center.X - distance, center.Y, center.Z);
                    _upVector = Vector3.Backward;
                    break;
                case CameraView.Right:
                    p = new Vector3(center.X + distance, center.Y, center.Z);
                    _upVector = Vector3.Backward;
                    break;
            }
            return p;
        }

        #endregion
        
        #region From IDisposable
        
        //! dipose all used stuff
        protected override void Dispose(bool disposing)
        {
            // The flag is set before the event is signalled. The update thread may be blocked in
            // WaitOne, and once woken it must see the flag and leave its loop.
            _disposed = true;
            _drawFrameComplete.Set();

            MouseEnter -= Visualizer_MouseEnter;
            MouseLeave -= Visualizer_MouseLeave;
  
            // Dispose blocks here until the update thread has left its loop. This keeps it from
            // queueing an Invalidate on a control that is being torn down.
            while (_updating)
            {
                // wait until update thread has finished
                Thread.Sleep(50);
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
