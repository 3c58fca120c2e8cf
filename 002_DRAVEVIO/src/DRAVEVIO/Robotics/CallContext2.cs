#region Using.Statements
using System;

#endregion

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Contains call context information for use in inter process calls.
    /// </summary>
    public static class CallContext2
    {
        /// <summary>
        /// set the client id
        /// </summary>
        [ThreadStatic]
        private static int _clientId;

        /// <summary>
        /// set a slow multiplier
        /// </summary>
        [ThreadStatic]
        private static float _slowMultiplier;

        /// <summary>
        /// set a timeout
        /// </summary>
        [ThreadStatic]
        private static int _timeout;

        /// <summary>
        /// the target
        /// </summary>
        [ThreadStatic]
        private static object _target;

        /// <summary>
        /// Gets or sets the clientId.
        /// The parameter is used to identify the calling client.
        /// </summary>
        /// <value>The client id.</value>
        public static int ClientId
        {
            get
            {
                return _clientId;
            }

            set
            {
                _clientId = value;
            }
        }

        /// <summary>
        /// Gets or sets the slow multiplier.
        /// The parameter is used to identify a slower data rate.
        /// </summary>
        /// <value>The slow multiplier.</value>
        /// <exception cref="ArgumentOutOfRangeException">value must be greater than or equal to 1</exception>
        public static float SlowMultiplier
        {
            get
            {
                // Each field is [ThreadStatic], so a thread that never set this value reads 0, a
                // value the setter itself would reject.
                return _slowMultiplier;
            }

            set
            {
                // 1.0 is the smallest accepted multiplier. A smaller value throws and leaves this
                // thread's current value unchanged.
                if (value < 1.0f)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _slowMultiplier = value;
            }
        }

        /// <summary>
        /// Gets or sets the timeout.
        /// The parameter is used to specify the timeout in ms.
        /// </summary>
        /// <value>The timeout.</value>
        /// <exception cref="ArgumentOutOfRangeException">value must be greater than or equal to zero</exception>
        public static int Timeout
        {
            get
            {
                return _timeout;
            }

            set
            {
                // Zero is accepted and only negative values throw. The value is kept per thread,
                // so a timeout set on one thread has no effect on another.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _timeout = value;
            }
        }
        
        /// <summary>
        /// Activate's the sandbox mode
        /// </summary>
        /// <param name="target">the sandbox target</param>
        public static void Activate(object target)
        {
            // Only one target is kept per thread. A later call replaces it, and passing null
            // clears it for the calling thread.
            _target = target;
        }

        /// <summary>
        /// Is the sandbox mode??
        /// </summary>
        /// <param name="target">the sandbox target</param>
        /// <returns>Whether the passed in object is the sandbox target</returns>
        public static bool IsActive(object target)
        {
            // This compares identity, not equality, so an equal but distinct object returns false.
            // On a thread that never called Activate, only null matches.
            return object.ReferenceEquals(target, _target);
        }
    } // class
} // namespace
