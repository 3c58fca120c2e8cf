namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A WinForms control that renders through the shared graphics device (SFE_Scene's
    /// GraphicsDeviceService). Derived classes load their content in Initialize and render in Draw,
    /// which runs on every paint. In the designer, where no device exists, the control paints its
    /// name instead.
    /// </summary>
    public abstract class GraphicsDeviceControl : Control
    {
        private GraphicsDeviceService _graphicsDeviceService;

        private readonly ServiceContainer _services = new ServiceContainer();

        public GraphicsDevice GraphicsDevice
        {
            get { return _graphicsDeviceService == null ? null : _graphicsDeviceService.GraphicsDevice; }
        }

        /// <summary>The services content managers ask for (IGraphicsDeviceService).</summary>
        public ServiceContainer Services
        {
            get { return _services; }
        }

        protected override void OnCreateControl()
        {
            if (!DesignMode)
            {
                _graphicsDeviceService = GraphicsDeviceService.AddRef(Handle, ClientSize.Width, ClientSize.Height);
                _services.AddService<IGraphicsDeviceService>(_graphicsDeviceService);
                Initialize();
            }
            base.OnCreateControl();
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

        /// <summary>Sets which faces the device culls for the following draw calls.</summary>
        public void SetCullMode(CullMode cullMode)
        {
            GraphicsDevice.RasterizerState = new RasterizerState { CullMode = cullMode };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (GraphicsDevice == null)
            {
                PaintWithoutDevice(e.Graphics, Text.Length > 0 ? Text : GetType().Name);
                return;
            }
            // The back buffer only grows with the control; the viewport always covers the control.
            if (ClientSize.Width > GraphicsDevice.PresentationParameters.BackBufferWidth ||
                ClientSize.Height > GraphicsDevice.PresentationParameters.BackBufferHeight)
            {
                _graphicsDeviceService.ResetDevice(ClientSize.Width, ClientSize.Height);
            }
            GraphicsDevice.Viewport = new Viewport(0, 0, Math.Max(ClientSize.Width, 1), Math.Max(ClientSize.Height, 1));
            Draw();
            GraphicsDevice.Present(null, null, Handle);
        }

        /// <summary>The device paints the whole area, so the background is not erased first.</summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (GraphicsDevice == null)
            {
                base.OnPaintBackground(pevent);
            }
        }

        private void PaintWithoutDevice(Graphics graphics, string text)
        {
            graphics.Clear(System.Drawing.Color.CornflowerBlue);
            using (Brush brush = new SolidBrush(System.Drawing.Color.Black))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(text, Font, brush, ClientRectangle, format);
            }
        }

        protected abstract void Initialize();

        protected abstract void Draw();
    }
}
