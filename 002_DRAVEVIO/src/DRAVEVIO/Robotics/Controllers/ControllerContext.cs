using System;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Holds the current controler context.
    /// <remarks>
    /// Having some exposed methods that are not part of the C# API
    /// so it can be used from classes that want to reuse 
    /// code that issues calls to the Controller.
    /// 
    /// A controller context will hold a reference to the current 
    /// controller, and the Uas Id (or thread) that operations 
    /// will be performed under.
    /// A typical use of a ControllerContext is:
    /// 
    /// using(new ControllerContex())
    /// { 
    ///     ... your code goes here...
    /// }
    /// 
    /// The using statement calls the Dispose method when exiting the scope.
    /// Controller calls are made under the context defined at the level 
    /// that starts the api call. ControllerContexts are NOT POLULATED NOT automatically
    /// from the object that is making a call.
    /// 
    /// It's okay to have Controller Contexts nested. 
    /// This might be the case when you have some Factory for instance
    /// and the other pc sdk classes internally call ControllerContext.Use()
    /// setting some context before each call.
    /// In this case, the current thread is actually set under the new context.
    /// </remarks>
    /// </summary>
    internal class ControllerContext : IDisposable
    {
        #region Data

        // bridge to Controller.InternalController
        private DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal _controller = null;

        /// <summary>
        /// Each thread keeps its own current context. The initializer runs only for the first
        /// thread that touches the type; on other threads the field starts null, and Current
        /// replaces that null with Empty.
        /// </summary>
        [ThreadStatic]
        private static ControllerContext _ctx = ControllerContext.Empty;
        /// <summary>
        /// A single process-wide context with no controller. It is created lazily by Empty and is
        /// never replaced once set.
        /// </summary>
        static private ControllerContext _empty = null;
        /// <summary>
        /// The context that was current on this thread when this one was made current; Dispose
        /// makes it current again.
        /// </summary>
        private ControllerContext _outer = ControllerContext._ctx;
        /// <summary>
        /// The user id this thread's calls were made as before this context was made current;
        /// Dispose gives it back with the outer context.
        /// </summary>
        private int _outerUserId = Adapters.UasAdapter.ThreadId;
        #endregion

        #region Constuctors
        public ControllerContext() 
        {
            // Constructing a context makes it current for this thread straight away. The using
            // pattern depends on this, since no other call activates the context.
            ControllerContext.Use(this);
        }

        public ControllerContext(DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal controller)
        {
            // The controller must be assigned before Use, because Use reads it to look up the
            // current user.
            this._controller = controller;
            ControllerContext.Use(this);
        }
        #endregion

        #region Properties

        public static ControllerContext Empty 
        { 
            get 
            {
                // Two threads may both build a candidate here. CompareExchange keeps only the
                // first, so every caller gets the same instance. A losing candidate has still run
                // Use on its own thread from its constructor.
                if (ControllerContext._empty == null)
                {
                    ControllerContext ctrxCtx = new ControllerContext();
                    // A losing candidate has briefly made itself current on the calling thread.
                    System.Threading.Interlocked.CompareExchange(ref ControllerContext._empty, ctrxCtx, null);
                }
                return ControllerContext._empty;
            } 
        }

        public static ControllerContext Current 
        { 
            get 
            {
                // Dispose restores the context that was current when the disposed one was made.
                // When that was none, the thread falls back to Empty.
                if (ControllerContext._ctx == null)
                    ControllerContext._ctx = ControllerContext.Empty;

                return ControllerContext._ctx;
            } 
        }

        public int UserId
        {
            get 
            { 
                // This stores nothing on the instance. It reads and writes the adapter's
                // per-thread id, so every context on the same thread shares the value.
                return Adapters.UasAdapter.ThreadId;
            }
            set 
            { 
                Adapters.UasAdapter.ThreadId = value;
            }
        }

        public DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal InternalController
        {
            get
            { 
                return this._controller;
            }
        }

        #endregion

        #region Instance Methods
        /// <summary>
        /// Implements the dispose pattern
        /// </summary>
        public void Dispose()
        {
            // This restores the enclosing context and its user id, so a nested using block gives
            // the thread back to the outer one; disposing the outermost context leaves the slot
            // and the user id as they were before.
            ControllerContext._ctx = _outer;
            Adapters.UasAdapter.ThreadId = _outerUserId;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Override the current context 
        /// </summary>
        /// <param name="ctx">The controller context</param>
        public static void Use(ControllerContext ctx)
        {
            ControllerContext._ctx = ctx;

            // A context with no controller yields no user, so the thread id is reset to 0.
            // Switching to Empty therefore also clears the user id.
            ControllerUserInfo userinfo = GetCurrentUser(ctx);
            Adapters.UasAdapter.ThreadId = (userinfo != null ? userinfo.Id : 0);
        }

        /// <summary>
        /// Gets the currently active user in the UAS
        /// </summary>
        /// <param name="ctx">The controller context</param>
        /// <returns>The active user</returns>
        /// <remarks>
        /// We need an internal controller object to fetch the user for us.
        /// </remarks>
        private static ControllerUserInfo GetCurrentUser(ControllerContext ctx)
        {
            if (ctx.InternalController == null)
                {
                    return null; 
                }
            // This assumes the controller's Uas is not null. CurrentUser may be null, and Use
            // handles that case.
            return ctx.InternalController.Uas.CurrentUser;
        }
        #endregion
    }
}
