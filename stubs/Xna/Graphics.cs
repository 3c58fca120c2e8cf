// Stand-in for the XNA 4.0 renderer (Microsoft.Xna.Framework.Graphics): the renderer is a host
// that is not rebuilt here. The device, effects, sprite batch and models accept every call and
// draw nothing; only the viewport's projection math is real (picking and labels rest on it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum GraphicsProfile { Reach, HiDef }
    public enum SurfaceFormat { Color }
    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }
    public enum PresentInterval { Default, One, Two, Immediate }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum FillMode { Solid, WireFrame }
    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SpriteEffects { None, FlipHorizontally, FlipVertically }
    public enum BufferUsage { None, WriteOnly }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal }

    public class GraphicsAdapter
    {
        private static readonly GraphicsAdapter _default = new GraphicsAdapter();

        public static GraphicsAdapter DefaultAdapter { get { return _default; } }

        public bool IsProfileSupported(GraphicsProfile profile) { return true; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public DepthFormat DepthStencilFormat { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool IsFullScreen { get; set; }
        public PresentInterval PresentationInterval { get; set; }
    }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
        event EventHandler<EventArgs> DeviceCreated;
        event EventHandler<EventArgs> DeviceDisposing;
        event EventHandler<EventArgs> DeviceReset;
        event EventHandler<EventArgs> DeviceResetting;
    }

    public class BlendState
    {
        public static readonly BlendState Opaque = new BlendState();
        public static readonly BlendState AlphaBlend = new BlendState();
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState();
        public static readonly DepthStencilState None = new DepthStencilState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState { CullMode = CullMode.None };
        public static readonly RasterizerState CullClockwise = new RasterizerState { CullMode = CullMode.CullClockwiseFace };
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState { CullMode = CullMode.CullCounterClockwiseFace };

        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
    }

    /// <summary>The render area; Project/Unproject map between world and screen coordinates.</summary>
    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinDepth;
        public float MaxDepth;

        public Viewport(int x, int y, int width, int height)
        {
            X = x; Y = y; Width = width; Height = height; MinDepth = 0; MaxDepth = 1;
        }

        public float AspectRatio
        {
            get { return (Width == 0 || Height == 0) ? 0 : (float)Width / Height; }
        }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            Vector3 v = Vector3.Transform(source, m);
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            v /= w;
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix inverse = Matrix.Invert(world * view * projection);
            Vector3 ndc = new Vector3((source.X - X) / Width * 2f - 1f, 1f - (source.Y - Y) / Height * 2f, (source.Z - MinDepth) / (MaxDepth - MinDepth));
            Vector3 v = Vector3.Transform(ndc, inverse);
            float w = ndc.X * inverse.M14 + ndc.Y * inverse.M24 + ndc.Z * inverse.M34 + inverse.M44;
            return v / w;
        }
    }

    public class GraphicsDevice : IDisposable
    {
        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile graphicsProfile, PresentationParameters presentationParameters)
        {
            Adapter = adapter;
            GraphicsProfile = graphicsProfile;
            PresentationParameters = presentationParameters;
            Viewport = new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            RasterizerState = RasterizerState.CullCounterClockwise;
            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;
        }

        public GraphicsAdapter Adapter { get; private set; }
        public GraphicsProfile GraphicsProfile { get; private set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public bool IsDisposed { get; private set; }

        public void Clear(Color color) { }

        public void Reset(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
        }

        public void Present(Rectangle? sourceRectangle, Rectangle? destinationRectangle, IntPtr overrideWindowHandle) { }

        public void SetVertexBuffer(VertexBuffer vertexBuffer) { }

        public void DrawPrimitives(PrimitiveType primitiveType, int vertexStart, int primitiveCount) { }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct { }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct { }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct { }

        public void Dispose() { IsDisposed = true; }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public virtual void Dispose() { }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex)
        {
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public int Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public int UsageIndex { get; set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] _elements;

        public VertexDeclaration(params VertexElement[] elements) { _elements = elements; }

        public VertexElement[] GetVertexElements() { return (VertexElement[])_elements.Clone(); }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public struct VertexPositionColor : IVertexType
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    public class VertexBuffer : GraphicsResource
    {
        private Array _data;

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage bufferUsage)
        {
            GraphicsDevice = graphicsDevice;
            VertexCount = vertexCount;
            BufferUsage = bufferUsage;
        }

        public int VertexCount { get; private set; }
        public BufferUsage BufferUsage { get; private set; }

        public void SetData<T>(T[] data) where T : struct { _data = (T[])data.Clone(); }
    }

    public class Texture2D : GraphicsResource
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }

        public void SetData<T>(T[] data) where T : struct { }
    }

    /// <summary>A font with no glyphs: text is accepted and measured by character count.</summary>
    public class SpriteFont
    {
        public int LineSpacing { get { return 14; } }

        public Vector2 MeasureString(string text)
        {
            return new Vector2((text ?? string.Empty).Length * 7, LineSpacing);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public void Begin() { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState) { }
        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { }
    }

    public class EffectPass
    {
        public string Name { get; internal set; }
        public void Apply() { }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes) : base(passes) { }
    }

    public class EffectTechnique
    {
        private readonly EffectPassCollection _passes = new EffectPassCollection(new List<EffectPass> { new EffectPass { Name = "Pass0" } });

        public EffectPassCollection Passes { get { return _passes; } }
    }

    public class Effect : GraphicsResource
    {
        public Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            CurrentTechnique = new EffectTechnique();
        }

        public EffectTechnique CurrentTechnique { get; set; }
    }

    public class DirectionalLight
    {
        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 SpecularColor { get; set; }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1;
            DirectionalLight0 = new DirectionalLight();
            DirectionalLight1 = new DirectionalLight();
            DirectionalLight2 = new DirectionalLight();
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool VertexColorEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public bool TextureEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public Texture2D Texture { get; set; }
        public float Alpha { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public DirectionalLight DirectionalLight0 { get; private set; }
        public DirectionalLight DirectionalLight1 { get; private set; }
        public DirectionalLight DirectionalLight2 { get; private set; }

        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
            DirectionalLight0.Enabled = true;
            DirectionalLight1.Enabled = true;
            DirectionalLight2.Enabled = true;
        }
    }

    public class ModelBone
    {
        public ModelBone(string name, int index, Matrix transform, ModelBone parent)
        {
            Name = name;
            Index = index;
            Transform = transform;
            Parent = parent;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public Matrix Transform { get; set; }
        public ModelBone Parent { get; private set; }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        public ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }
    }

    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        public ModelEffectCollection(IList<Effect> effects) : base(effects) { }
    }

    public class ModelMesh
    {
        public ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, IList<Effect> effects)
        {
            Name = name;
            ParentBone = parentBone;
            BoundingSphere = boundingSphere;
            Effects = new ModelEffectCollection(effects);
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public ModelEffectCollection Effects { get; private set; }

        public void Draw() { }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        public ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }

        public bool TryGetValue(string meshName, out ModelMesh value)
        {
            foreach (ModelMesh mesh in this)
            {
                if (mesh.Name == meshName)
                {
                    value = mesh;
                    return true;
                }
            }
            value = null;
            return false;
        }
    }

    /// <summary>Bones (with their relative transforms) and meshes; drawing does nothing.</summary>
    public class Model
    {
        public Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        /// <summary>Each bone's transform times its parents' (child first), as row-vector matrices compose.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null || destinationBoneTransforms.Length < Bones.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(destinationBoneTransforms));
            }
            foreach (ModelBone bone in Bones)
            {
                destinationBoneTransforms[bone.Index] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    using Microsoft.Xna.Framework.Graphics;

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Loads assets below RootDirectory. No asset compiler or renderer exists here: a texture or font
    /// stands in blank (the renderer draws nothing with it anyway); a model needs its compiled file
    /// (RootDirectory/asset.xnb), whose geometry is not read, and is missing ("file not found") otherwise.
    /// </summary>
    public class ContentManager : IDisposable
    {
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentNullException(nameof(assetName));
            }
            GraphicsDevice device = null;
            IGraphicsDeviceService service = ServiceProvider == null ? null : ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            if (service != null)
            {
                device = service.GraphicsDevice;
            }
            object asset;
            if (typeof(T) == typeof(Texture2D))
            {
                asset = new Texture2D(device, 16, 16);
            }
            else if (typeof(T) == typeof(SpriteFont))
            {
                asset = new SpriteFont();
            }
            else if (typeof(T) == typeof(Model))
            {
                string root = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory ?? string.Empty);
                string file = System.IO.Path.Combine(root, assetName.Replace('\\', System.IO.Path.DirectorySeparatorChar) + ".xnb");
                if (!System.IO.File.Exists(file))
                {
                    throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
                }
                asset = new Model(new List<ModelBone>(), new List<ModelMesh>());
            }
            else
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". Asset type " + typeof(T).Name + " is not supported.");
            }
            return (T)asset;
        }

        public virtual void Unload() { }

        public void Dispose() { Unload(); }
    }
}

namespace Microsoft.Xna.Framework.Input
{
    using System.Linq;
    using Forms = System.Windows.Forms;

    public enum ButtonState { Released, Pressed }

    /// <summary>The mouse as the desktop reports it (screen coordinates).</summary>
    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheelValue, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton)
            : this()
        {
            X = x; Y = y; ScrollWheelValue = scrollWheelValue;
            LeftButton = leftButton; MiddleButton = middleButton; RightButton = rightButton;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public ButtonState RightButton { get; private set; }
    }

    public static class Mouse
    {
        private static int _wheel;

        internal static void AddWheel(int delta) { _wheel += delta; }

        public static MouseState GetState()
        {
            System.Drawing.Point p = Forms.Control.MousePosition;
            Forms.MouseButtons buttons = Forms.Control.MouseButtons;
            return new MouseState(p.X, p.Y, _wheel,
                (buttons & Forms.MouseButtons.Left) != 0 ? ButtonState.Pressed : ButtonState.Released,
                (buttons & Forms.MouseButtons.Middle) != 0 ? ButtonState.Pressed : ButtonState.Released,
                (buttons & Forms.MouseButtons.Right) != 0 ? ButtonState.Pressed : ButtonState.Released);
        }
    }

    public enum Keys
    {
        None = 0,
        Escape = 27,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163
    }

    public struct KeyboardState
    {
        private readonly Keys[] _pressed;

        public KeyboardState(params Keys[] keys) { _pressed = keys ?? new Keys[0]; }

        public bool IsKeyDown(Keys key) { return _pressed != null && _pressed.Contains(key); }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
        public Keys[] GetPressedKeys() { return _pressed == null ? new Keys[0] : (Keys[])_pressed.Clone(); }
    }

    /// <summary>The modifier keys as the desktop reports them (the only keys WinForms can poll).</summary>
    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            Forms.Keys modifiers = Forms.Control.ModifierKeys;
            var pressed = new System.Collections.Generic.List<Keys>();
            if ((modifiers & Forms.Keys.Shift) != 0) pressed.Add(Keys.LeftShift);
            if ((modifiers & Forms.Keys.Control) != 0) pressed.Add(Keys.LeftControl);
            return new KeyboardState(pressed.ToArray());
        }
    }
}
