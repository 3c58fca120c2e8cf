using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors
{
    /// <summary>
    /// A simple event args that contains an <see cref="IMachine">IMachine</see>.
    /// Used by <see cref="ISerialMachineSelector">ISerialMachineSelector</see> and <see cref="IMachineSelector">IMachineSelector</see>.
    /// </summary>
    public class MachineSelectorEventArgs : EventArgs
    {
        #region Variables

        /// <summary>
        /// The machine is set once in the constructor and can only be read afterwards.
        /// </summary>
        private IMachine machine;

        #endregion

        #region Constructor

        /// <summary>
        /// The public constructor.
        /// </summary>
        /// <param name="machine">The machine that fired the event.</param>
        public MachineSelectorEventArgs(IMachine machine)
        {
            // Null is stored as given; no check is made.
            this.machine = machine;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the machine that fired the event.
        /// </summary>
        public IMachine Machine
        {
            get { return machine; }
        }
        #endregion
    }
}
