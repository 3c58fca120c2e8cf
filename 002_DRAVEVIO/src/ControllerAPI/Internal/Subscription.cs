/*
 * Tracks a controller subscription by a numeric cookie and removes it from the connection on
 * request. Subscription<T> adds a weak event source and a tag for the listeners of one event
 * argument type. A nonzero Cookie marks an active subscription, and Unsubscribe sets it back to
 * zero.
 */
using RS = RobotStudio.Services.RobApi;
using System;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// A subscription base class.
    /// </summary>
    internal class SubscriptionBase
    {
        #region Private Internal Properties

        /// <summary>
        /// Zero means there is no active subscription, and Unsubscribe returns at once in that
        /// case.
        /// </summary>
        public uint Cookie;

        private object _lockObject = new object();

        private RS.RobControllerConnection _connection;

        #endregion

        #region Private Internal Methods

        internal SubscriptionBase(RS.RobControllerConnection connection)
        {
            _connection = connection;
        }

        /// <summary>   Releases all control for this instance   </summary>
        internal void Unsubscribe()
        {
            try
            {
                lock (_lockObject)
                {
                    if (Cookie == 0)
                        return;

                    // Under the lock, a second caller finds Cookie already zero and returns, so
                    // TryUnsubscribe runs once per cookie value. The wait is capped at 3000 ms and
                    // its outcome is not checked, so Cookie is cleared even after a timeout. With
                    // a null connection the call is skipped and Cookie is still cleared.
                    _connection?.TryUnsubscribe(Cookie).Wait(3000);
                    Cookie = 0;
                }
            }
            catch (Exception exception)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(exception);
            }
        }
        #endregion
    }

    /// <summary>
    /// Methods for handling a subscription
    /// </summary>
    internal class Subscription<T>
         : SubscriptionBase
        where T : EventArgs
    {
        #region Public Internal Properties

        /// <summary>
        /// Readonly, so the same event source lasts as long as the subscription object.
        /// </summary>
        public readonly WeakEventSource<T> WeakEvent = new WeakEventSource<T>();

        public string Tag;

        #endregion

        #region Public Internal Methods

        internal Subscription(RS.RobControllerConnection connection)
            : base(connection)
        {
        }

        #endregion
    }
}
