using System;

namespace CcControl
{
    /// <summary>
    /// An operation the colour-change control does not support in its current state.
    /// </summary>
    public class CcControlException : Exception
    {
        public CcControlException(string message) : base(message)
        {
        }
    }
}
