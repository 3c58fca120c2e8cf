/*
 * Maps either one HRESULT or an inclusive range of them to an exception type. CompareTo tests a
 * code against whichever of the two forms the entry holds.
 */
using System;
using System.ComponentModel;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Structure that connect hresults to exceptions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct ExceptionRegistrationEntry
    {
        private bool _isRange;
        public readonly uint HResult;
        public readonly uint Lower;
        public readonly uint Higher;
        public readonly Type ExceptionType;

        /// <summary>
        /// Chains to the range constructor to set ExceptionType, then turns the entry into a
        /// single-code one, with Lower and Higher left at zero.
        /// </summary>
        public ExceptionRegistrationEntry(uint hresult, Type t) : this(0, 0, t)
        {
            HResult = hresult;
            _isRange = false;
        }

        public ExceptionRegistrationEntry(uint lower, uint higher, Type t)
        {
            HResult = 0;
            Lower = lower;
            Higher = higher;
            ExceptionType = t;
            _isRange = true;
        }

        public bool CompareTo(uint hresult)
        {
            // Range ends are inclusive: Lower 5 and Higher 9 match both 5 and 9 but not 10.
            return _isRange 
                ? hresult >= Lower && hresult <= Higher 
                : hresult == HResult;
        }
    }
}
