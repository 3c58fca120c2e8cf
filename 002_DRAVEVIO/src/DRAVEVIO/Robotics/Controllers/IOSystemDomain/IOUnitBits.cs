using System;
using ControllerAPI = DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
    /// <summary>
    /// Connects the state of a specific signal within a unit to its physical address on an I/O bus, allowing its state to be changed by creating a new object. 
    /// </summary>
    [System.CLSCompliant(true)]
    public class IOUnitBits
    {
        /// <summary>
        /// Holds the data as it was when this object was built; its bytes are never written here.
        /// </summary>
        private DRAVEVIO.Robotics.Controllers.Internal.IOUnitData _data;

        internal IOUnitBits(DRAVEVIO.Robotics.Controllers.Internal.IOUnitData unitData)
        {
            this._data = unitData;
        }

		/// <summary>
		/// Gets the byte representing the values of the signals in a particular unit.
		/// </summary>
		public byte Data
        { get { return this._data.data; } }
		/// <summary>
		/// Gets the mask corresponding to the signals in a particular unit for which values are read or changed.
		/// </summary>
		public byte Mask
        { get { return this._data.mask; } }
    }
}
