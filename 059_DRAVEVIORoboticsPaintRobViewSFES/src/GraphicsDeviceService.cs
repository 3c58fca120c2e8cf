namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    using System;
    using System.Threading;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

    /// <summary>
    /// Single graphics device shared by every scene view. AddRef and Release count the views using
    /// it, and the device is built only when the count goes from zero to one.
    /// </summary>
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        static GraphicsDeviceService m_SingletonInstance;
        static int m_ReferenceCount = 0;
        GraphicsDevice m_GraphicsDevice;
        PresentationParameters m_Parameters;

        event EventHandler<EventArgs> _deviceCreated;
        event EventHandler<EventArgs> _deviceDisposing;
        event EventHandler<EventArgs> _deviceReset;
        event EventHandler<EventArgs> _deviceResetting;

        /// <summary>Creates a new graphics device service</summary>
        GraphicsDeviceService(IntPtr windowHandle, int width, int height)
        {
            this.m_Parameters = new PresentationParameters();
            // Zero or negative sizes are clamped to one pixel, because a zero-sized back buffer
            // cannot be created.
            this.m_Parameters.BackBufferWidth = Math.Max(width, 1);
            this.m_Parameters.BackBufferHeight = Math.Max(height, 1);
            this.m_Parameters.BackBufferFormat = SurfaceFormat.Color;
            this.m_Parameters.IsFullScreen = false;
            this.m_Parameters.DeviceWindowHandle = windowHandle;
            this.m_Parameters.DepthStencilFormat = DepthFormat.Depth24;
            this.m_Parameters.PresentationInterval = PresentInterval.Immediate;

            //calculate used graphics profile
            bool reachSupported = GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.Reach);
            bool hiDefSupported = GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef);
            Logger.Internal.LogDebugMessage("GraphicsDeviceService", "Reach profile is {0}", reachSupported ? "supported" : "not supported");
            Logger.Internal.LogDebugMessage("GraphicsDeviceService", "HiDef profile is {0}", hiDefSupported ? "supported" : "not supported");
            // HiDef is preferred whenever the default adapter supports it, and Reach is the
            // fallback. The reachSupported result is only logged and never decides anything.
            if (hiDefSupported == true)
            {
                this.m_GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef, this.m_Parameters);
            }
            else
            {
                this.m_GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.Reach, this.m_Parameters);
            }                      
        }

        public event EventHandler<EventArgs> DeviceCreated
        {
            add { _deviceCreated += value; }
            remove { _deviceCreated -= value; }
        }

        public event EventHandler<EventArgs> DeviceDisposing
        {
            add { _deviceDisposing += value; }
            remove { _deviceDisposing -= value; }
        }

        public event EventHandler<EventArgs> DeviceReset
        {
            add { _deviceReset += value; }
            remove { _deviceReset -= value; }
        }

        public event EventHandler<EventArgs> DeviceResetting
        {
            add { _deviceResetting += value; }
            remove { _deviceResetting -= value; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return this.m_GraphicsDevice; }
        }

        /// <summary>
        /// Gets a reference to the singleton instance.
        /// </summary>
        public static GraphicsDeviceService AddRef(IntPtr windowHandle,
                                                   int width, int height)
        {
            // Increment the "how many controls sharing the device" reference count.
            if (Interlocked.Increment(ref m_ReferenceCount) == 1)
            {
                // If this is the first control to start using the
                // device, we must create the singleton instance.
                m_SingletonInstance = new GraphicsDeviceService(windowHandle,
                                                                width, height);
            }

            // Every caller after the first gets the existing instance, and the window handle and
            // size it passes are ignored.
            return m_SingletonInstance;
        }

        /// <summary>
        /// Releases a reference to the singleton instance.
        /// </summary>
        public void Release(bool disposing)
        {
            // Decrement the "how many controls sharing the device" reference count.
            if (Interlocked.Decrement(ref m_ReferenceCount) == 0)
            {
                // If this is the last control to finish using the
                // device, we should dispose the singleton instance.
                if (disposing)
                {
                    // Subscribers hear about disposal before the device is destroyed, so they can
                    // still release resources that belong to it.
                    if (_deviceDisposing != null)
                        _deviceDisposing(this, EventArgs.Empty);

                    this.m_GraphicsDevice.Dispose();
                }

                // The device is dropped even when disposing is false. The singleton instance
                // itself stays set, so a later AddRef that raises the count back to one replaces
                // it.
                this.m_GraphicsDevice = null;
            }
        }


        /// <summary>
        /// Resets the graphics device to whatever is the appropriate
        /// size after a control resize operation.
        /// </summary>
        public void ResetDevice(int width, int height)
        {
            if (_deviceResetting != null)
                _deviceResetting(this, EventArgs.Empty);

            // The back buffer only ever grows. Shrinking the control keeps the larger buffer, so
            // resizing back up needs no new allocation. For example, 800x600 followed by 400x700
            // gives 800x700.
            this.m_Parameters.BackBufferWidth = Math.Max(
                this.m_Parameters.BackBufferWidth, width);
            this.m_Parameters.BackBufferHeight = Math.Max(
                this.m_Parameters.BackBufferHeight, height);

            // Reset runs between the Resetting and Reset events, so handlers can drop
            // device-dependent state first and rebuild it afterwards.
            this.m_GraphicsDevice.Reset(this.m_Parameters);

            if (_deviceReset != null)
                _deviceReset(this, EventArgs.Empty);
        }
    }
}
