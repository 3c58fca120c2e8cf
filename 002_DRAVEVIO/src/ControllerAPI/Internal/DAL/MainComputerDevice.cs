using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class MainComputerDevice : DevicesDataAccessObject
    {
        public const string DeviceController = "/HW_DEVICES/CONTROLLER";
        public const string ComputerSystem = "/COMPUTER_SYSTEM";
        public const string ProcessorAndMemory = "/CPU_AND_MEM_MC";
        public const string MainProcessor = "MC_CPU";
        public const string Ram = "MC_CPU_MEMORY";

        public const string Temperature = "PROPERTY_MC_CPU_TEMPERATURE";
        public const string Temperature6_6 = "PROPERTY_COME_TEMPERATURE";

        public const string BoardType = "PROPERTY_MC_CPU_BOARD_TYPE";
        public const string BoardType6_6 = "PROPERTY_CARRIER_BOARD_HWID";

        public const string CpuInfo = "PROPERTY_MC_CPU_TYPE";
        public const string CpuInfo6_6 = "PROPERTY_COME_CPU_TYPE";

        public const string RamSize = "PROPERTY_MC_CPU_RAM_SIZE";
        public const string RamSize6_6 = "PROPERTY_MC_RAM_SIZE";


        private Version _rwVersion;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">The controller from where info should be read.</param>
        public MainComputerDevice(ControllerInternal controller) :
            base(controller, false, new[] { DeviceController, ComputerSystem, ProcessorAndMemory })
        {
            // The RobotWare version is read once here, so every getter uses the version known when
            // this object was constructed.
            _rwVersion = controller.Connection.ControllerInfo.RobotWareVersion;
        }

        /// <summary>
        /// Gets the current core temperature in main computer.
        /// </summary>
        public float GetCpuTemperature()
        {
            // From RobotWare 6.6 the temperature, board, CPU and RAM properties use the *6_6
            // names.
            string temp = GetStringValue(MainProcessor, _rwVersion >= new Version(6, 6) ? Temperature6_6 : Temperature);
            // The value may carry a suffix after a space. Text from the first space onward is cut
            // before parsing; if the string starts with a space, nothing is cut.
            int idx = temp.IndexOf(' ');
            if (idx > 0)
            {
                temp = temp.Substring(0, idx + 1);
            }
            // Parses with the invariant culture so the decimal point does not depend on the local
            // PC's settings.
            return float.Parse(temp, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the type name of the main computer internal extension board.
        /// </summary>
        public string GetBoardType()
        {
            return GetStringValue(MainProcessor, _rwVersion >= new Version(6, 6) ? BoardType6_6 : BoardType);
        }

        /// <summary>
        /// Gets the main computer CPU core name.
        /// </summary>
        public string GetCpuInfo()
        {
            return GetStringValue(MainProcessor, _rwVersion >= new Version(6, 6) ? CpuInfo6_6 : CpuInfo);
        }

        /// <summary>
        /// Gets the amount of memory in bytes available in the main computer.
        /// </summary>
        public int GetRamSize()
        {
            int ram;
            // If parsing fails, TryParse leaves ram at 0, so this method returns 0 instead of
            // throwing.
            int.TryParse(GetStringValue(Ram, _rwVersion >= new Version(6, 6) ? RamSize6_6 : RamSize), out ram);
            return ram;
        }
    }//end class
}//end namespace
