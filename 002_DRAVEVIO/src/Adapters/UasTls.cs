/// All interfaces under Adapters are unsupported and may be altered in future releases of RobotStudio.
namespace Adapters
{
    /// <summary>   A uas tls.   </summary>
    public static class UasTls
    {
        /// <summary>   Gets the t l s index.   </summary>
        ///
        /// <returns>   The t l s index.    </returns>
        public static uint getTlsIndex()
        {
            // Returns the value last passed to setTlsIndex, or 0 if it was never set. The value is
            // only stored here and not interpreted.
            return _dwIndex;
        }

        /// <summary>   Sets a t l s index.   </summary>
        ///
        /// <param name="dwIndex">  The t l s index.   </param>
        public static void setTlsIndex(uint dwIndex)
        {
            _dwIndex = dwIndex;
        }

        /// <summary>   Sets a thread user identifier.   </summary>
        ///
        /// <param name="id">   The identifier.   </param>
        public static void SetThreadUserId(int id)
        {

        }

        /// <summary>   Gets the thread user identifier.   </summary>
        ///
        /// <returns>   The thread user identifier.   </returns>
        public static int GetThreadUserId()
        {
            return 0;
        }

        private static uint _dwIndex = 0;
    }
}
