/*
 * Reads main computer data from the device tree. The base Url is the devices domain followed by
 * the controller, computer system and CPU-and-memory path, built by the base class according to
 * controller version. Each getter reads one property of either the CPU device or the memory
 * device, and converts the text where a number is needed.
 */
using System;
using System.Globalization;

namespace Internal.DAL
{
    internal class MainComputerDevice : DevicesDataAccessObject
    {
        public static readonly string DeviceController = "/HW_DEVICES/CONTROLLER";
        public static readonly string ComputerSystem = "/COMPUTER_SYSTEM";
        public static readonly string ProcessorAndMemory = "/CPU_AND_MEM_MC";

        public static readonly string MainProcessor = "MC_CPU";
        public static readonly string Ram = "MC_CPU_MEMORY";

        public static readonly string Temperature = "PROPERTY_MC_CPU_TEMPERATURE";
        public static readonly string BoardType = "PROPERTY_MC_CPU_BOARD_TYPE";
        public static readonly string CpuInfo = "PROPERTY_MC_CPU_TYPE";
        public static readonly string RamSize = "PROPERTY_MC_CPU_RAM_SIZE";

        public MainComputerDevice(ControllerInternal controller) : base(controller, false, DeviceController, ComputerSystem, ProcessorAndMemory)
        {
        }

        /// <summary>
        /// Keeps the text up to and including the first space, so 41.5 followed by a space and a
        /// unit becomes 41.5 plus a trailing space, which float.Parse accepts; with no space, or
        /// one at index 0, the whole text is parsed and any non-numeric part makes it throw.
        /// </summary>
        public float GetCpuTemperature()
        {
            string temp = GetStringValue(MainProcessor, Temperature);
            int pos = temp.IndexOf(' ');
            if (pos > 0)
            {
                temp = temp.Substring(0, pos + 1);
            }

            return float.Parse(temp, CultureInfo.InvariantCulture);
        }

        public string GetBoardType()
        {
            return GetStringValue(MainProcessor, BoardType);
        }

        public string GetCpuInfo()
        {
            return GetStringValue(MainProcessor, CpuInfo);
        }

        /// <summary>
        /// TryParse leaves ram at 0 when the text is not an integer, so an unreadable size is
        /// reported as 0 rather than throwing.
        /// </summary>
        public int GetRamSize()
        {
            string data = GetStringValue(Ram, RamSize);
            int ram = 0;
            int.TryParse(data, out ram);

            return ram;
        }
    }
}
