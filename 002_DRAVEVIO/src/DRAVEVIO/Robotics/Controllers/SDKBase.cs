using System;
using System.ComponentModel;
using System.IO;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Base of the SDK's public objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class SDKBase : IDisposable
    {
        /// <summary>
        /// Makes controller the current one of this thread (and its logged-on user the current
        /// user) until the returned context is disposed.
        /// </summary>
        internal static SDKCtrlContext GetContext(ControllerInternal controller)
        {
            return new SDKCtrlContext(controller);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// The controller context of one call into the SDK (see ControllerContext).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class SDKCtrlContext : IDisposable
    {
        private readonly ControllerContext _context;

        internal SDKCtrlContext(ControllerInternal controller)
        {
            _context = new ControllerContext(controller);
        }

        public void Dispose()
        {
            _context.Dispose();
        }
    }

    /// <summary>
    /// Base of the public objects that belong to one controller.
    /// </summary>
    public abstract class SDKControllerBoundBase : SDKBase
    {
        internal Controller _controller;
        private readonly string _name;

        internal SDKControllerBoundBase(Controller controller)
            : this(controller, null)
        {
        }

        internal SDKControllerBoundBase(Controller controller, string name)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
            _controller = controller;
            _name = name;
        }

        /// <summary>
        /// The controller this object belongs to.
        /// </summary>
        public Controller Controller
        {
            get { return _controller; }
        }

        public virtual string Name
        {
            get { return _name; }
        }

        internal ControllerInternal InternalController
        {
            get { return _controller.InternalController; }
        }

        internal EventServer EventServer
        {
            get { return InternalController.EventServer; }
        }

        /// <summary>
        /// The context of one call: this object's controller is current on the thread until
        /// it is disposed.
        /// </summary>
        internal IDisposable CurrentContext
        {
            get { return new ControllerContext(InternalController); }
        }
    }

    /// <summary>
    /// A stream to or from a controller.
    /// </summary>
    public abstract class ControllerBoundStream : Stream
    {
        private readonly Controller _controller;

        internal ControllerBoundStream(Controller controller)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
            _controller = controller;
        }

        public Controller Controller
        {
            get { return _controller; }
        }

        internal ControllerInternal InternalController
        {
            get { return _controller.InternalController; }
        }

        internal IDisposable CurrentContext
        {
            get { return new ControllerContext(InternalController); }
        }
    }

    /// <summary>
    /// An object with a name.
    /// </summary>
    public abstract class NamedObject : INamedObject
    {
        private readonly string _name;

        protected NamedObject(string name)
        {
            _name = name;
        }

        public virtual string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return _name ?? base.ToString();
        }
    }

    /// <summary>
    /// An object whose values can be set until it is made read-only.
    /// </summary>
    public abstract class ReadOnlyObject
    {
        private bool _readOnly;

        public bool IsReadOnly
        {
            get { return _readOnly; }
        }

        internal virtual void SetReadOnly()
        {
            _readOnly = true;
        }

        internal void DemandWriteAccess()
        {
            if (_readOnly)
                throw new InvalidOperationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.ObjectIsReadOnly);
        }
    }

    /// <summary>
    /// Service information read from a controller.
    /// </summary>
    public abstract class ServiceInfo : ReadOnlyObject
    {
    }
}
