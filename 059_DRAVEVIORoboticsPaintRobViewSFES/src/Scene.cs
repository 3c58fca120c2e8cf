using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Point = System.Drawing.Point;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    /// <summary>
    /// The shop floor editor's 3D view: a WinForms control over the shared graphics device with an
    /// input component, an orbit camera, the grid and the coordinate-system gizmo, and the
    /// components added by the editor. Every paint updates and draws them in the order added. The
    /// renderer is the XNA stand-in here, so the draws produce no picture; without a device (the
    /// designer) the control paints its name.
    /// </summary>
    public class Scene : Control, IScene
    {
        private GraphicsDeviceService _graphicsDeviceService;
        private readonly ServiceContainer _services = new ServiceContainer();
        private readonly List<I3DComponent> _components = new List<I3DComponent>();
        private ContentManager _contentManager;
        private BasicEffect _effect;
        private SpriteBatch _spriteBatch;
        private SpriteFont _spriteFont;
        private Vector3 _center = Vector3.Zero;
        private Vector3 _sceneDiameter = new Vector3(5000, 5000, 2000);
        private float _distanceFromCenter = 3000f;
        private Color _backColor = Color.White;

        public Scene()
        {
            Input = new InputComponent(this);
            Camera = new Camera(this, Input);
        }

        public InputComponent Input { get; private set; }

        public Camera Camera { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return _graphicsDeviceService == null ? null : _graphicsDeviceService.GraphicsDevice; }
        }

        public BasicEffect Effect
        {
            get { return _effect; }
        }

        public ContentManager ContentManager
        {
            get { return _contentManager; }
        }

        public Vector3 Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 SceneDiameter
        {
            get { return _sceneDiameter; }
            set { _sceneDiameter = value; }
        }

        /// <summary>How far the camera stands from the centre; half the scene's diagonal by default.</summary>
        public float DistanceFromCenter
        {
            get { return _distanceFromCenter; }
            set { _distanceFromCenter = value; }
        }

        /// <summary>Adds a component; it is initialized at once when the scene already has its device.</summary>
        public void AddComponent(I3DComponent component)
        {
            lock (_components)
            {
                _components.Add(component);
            }
            if (GraphicsDevice != null)
            {
                component.Initialize();
            }
        }

        public void RemoveComponent(I3DComponent component)
        {
            lock (_components)
            {
                _components.Remove(component);
            }
        }

        /// <summary>Sets the scene's extent from its bounds and looks at their middle.</summary>
        public void SetBounds(Vector3 min, Vector3 max)
        {
            _sceneDiameter = max - min;
            _center = (min + max) / 2;
            _distanceFromCenter = Math.Max(_sceneDiameter.Length() / 2, 1f);
            if (GraphicsDevice != null)
            {
                Camera.InitializeCameraToTarget(_center);
            }
        }

        protected override void OnCreateControl()
        {
            if (!DesignMode)
            {
                _graphicsDeviceService = GraphicsDeviceService.AddRef(Handle, Math.Max(ClientSize.Width, 1), Math.Max(ClientSize.Height, 1));
                _services.AddService<IGraphicsDeviceService>(_graphicsDeviceService);
                _contentManager = new ContentManager(_services, "Content");
                _effect = new BasicEffect(GraphicsDevice);
                _effect.VertexColorEnabled = true;
                _spriteBatch = new SpriteBatch(GraphicsDevice);
                _spriteFont = _contentManager.Load<SpriteFont>("Arial");
                Input.Initialize();
                Camera.Initialize();
                AddComponent(new GridComponent(this) { Visible = true });
                AddComponent(new CameraCoordinateSystemComponent(this, Camera) { Visible = true });
                lock (_components)
                {
                    foreach (I3DComponent component in _components)
                    {
                        component.Initialize();
                    }
                }
            }
            base.OnCreateControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (GraphicsDevice == null)
            {
                e.Graphics.Clear(System.Drawing.Color.White);
                TextRenderer.DrawText(e.Graphics, Name, Font, ClientRectangle, System.Drawing.Color.Black);
                return;
            }
            GraphicsDevice.Viewport = new Viewport(0, 0, Math.Max(ClientSize.Width, 1), Math.Max(ClientSize.Height, 1));
            Input.Update();
            Camera.Update();
            _effect.View = Camera.View;
            _effect.Projection = Camera.Projection;
            _effect.World = Matrix.Identity;
            GraphicsDevice.Clear(_backColor);
            I3DComponent[] components;
            lock (_components)
            {
                components = _components.ToArray();
            }
            foreach (I3DComponent component in components)
            {
                component.Update();
                DrawableComponent drawable = component as DrawableComponent;
                if (drawable != null && drawable.Visible)
                {
                    drawable.Draw();
                }
            }
            GraphicsDevice.Present(null, null, Handle);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (GraphicsDevice == null)
            {
                base.OnPaintBackground(pevent);
            }
        }

        public void DrawText(Vector2 position, string text, Color color)
        {
            if (_spriteBatch == null || text == null)
            {
                return;
            }
            _spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            _spriteBatch.DrawString(_spriteFont, text, position, color);
            _spriteBatch.End();
        }

        public void DrawText(Vector3 position, string text, Color color)
        {
            Vector3 screen = Project(position);
            DrawText(new Vector2(screen.X, screen.Y), text, color);
        }

        public void DrawPoint(Vector3 position, float size, Color color)
        {
            VertexPositionColor[] square = new VertexPositionColor[4];
            Vector3 screen = Project(position);
            float half = size / 2;
            Viewport viewport = GraphicsDevice.Viewport;
            square[0] = new VertexPositionColor(viewport.Unproject(new Vector3(screen.X - half, screen.Y - half, screen.Z), _effect.Projection, _effect.View, _effect.World), color);
            square[1] = new VertexPositionColor(viewport.Unproject(new Vector3(screen.X + half, screen.Y - half, screen.Z), _effect.Projection, _effect.View, _effect.World), color);
            square[2] = new VertexPositionColor(viewport.Unproject(new Vector3(screen.X - half, screen.Y + half, screen.Z), _effect.Projection, _effect.View, _effect.World), color);
            square[3] = new VertexPositionColor(viewport.Unproject(new Vector3(screen.X + half, screen.Y + half, screen.Z), _effect.Projection, _effect.View, _effect.World), color);
            DrawUserPrimitives(PrimitiveType.TriangleStrip, square, 0, 2, true);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int primitiveCount, bool vertexColors) where T : struct
        {
            if (primitiveCount <= 0)
            {
                return;
            }
            _effect.VertexColorEnabled = vertexColors;
            _effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserPrimitives(primitiveType, vertices, vertexOffset, primitiveCount);
            _effect.VertexColorEnabled = true;
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int vertexCount, short[] indices, int indexOffset, int primitiveCount, bool vertexColors, bool lighting) where T : struct
        {
            if (primitiveCount <= 0)
            {
                return;
            }
            _effect.VertexColorEnabled = vertexColors;
            _effect.LightingEnabled = lighting;
            _effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserIndexedPrimitives(primitiveType, vertices, vertexOffset, vertexCount, indices, indexOffset, primitiveCount);
            _effect.LightingEnabled = false;
            _effect.VertexColorEnabled = true;
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertices, int vertexOffset, int vertexCount, short[] indices, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration, float alpha) where T : struct
        {
            if (primitiveCount <= 0)
            {
                return;
            }
            float previousAlpha = _effect.Alpha;
            _effect.Alpha = alpha;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            _effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserIndexedPrimitives(primitiveType, vertices, vertexOffset, vertexCount, indices, indexOffset, primitiveCount);
            _effect.Alpha = previousAlpha;
        }

        public Vector3 Project(Vector3 position)
        {
            return GraphicsDevice.Viewport.Project(position, _effect.Projection, _effect.View, _effect.World);
        }

        public bool FindWindowRelativeLocation(out Point location)
        {
            location = Point.Empty;
            if (!IsHandleCreated)
            {
                return false;
            }
            location = PointToScreen(Point.Empty);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (_graphicsDeviceService != null)
            {
                _graphicsDeviceService.Release(disposing);
                _graphicsDeviceService = null;
            }
            base.Dispose(disposing);
        }
    }
}
