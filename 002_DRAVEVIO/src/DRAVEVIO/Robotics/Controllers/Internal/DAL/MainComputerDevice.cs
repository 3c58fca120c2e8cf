/*
 * Reads main computer data from the devices domain. The constructor passes three id segments, /2,
 * /3 and /9, so the url ends with them, and each getter reads one attribute of the instance keyed
 * by MainProcessor or Ram.
 */
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    class MainComputerDevice : DevicesDataAccessObject
    {
        public static readonly string DeviceController = "/2";
        public static readonly string ComputerSystem = "/3";
        public static readonly string ProcessorMemory = "/9";
        public static readonly string MainProcessor = "18";
        public static readonly string Ram = "113";
        public static readonly string Temperature = "10007";
        public static readonly string BoardType = "10089";
        public static readonly string CpuInfo = "10091";
        public static readonly string RamSize = "10090";

        public MainComputerDevice(Controller controller)
            : base(controller, false, DeviceController, ComputerSystem, ProcessorMemory)
        {
        }

        public float GetCpuTemperature()
        {
            var tempS = GetStringValue(MainProcessor, Temperature);
            // Only the text before the first space is kept, together with the space itself.
            // float.Parse accepts that trailing space, so "45.5 C" parses as 45.5, and invariant
            // culture makes "." the decimal separator.
            int i = tempS.IndexOf(' ');
            if (i > 0)
            {
                tempS = tempS.Substring(0, i + 1);
            }
            
            float temp = float.Parse(tempS, CultureInfo.InvariantCulture);
            return temp;
        }

        public string GetBoardType()
        {
            return GetStringValue(MainProcessor, BoardType);
        }

        public string GetCpuInfo()
        {
            return GetStringValue(MainProcessor, CpuInfo);
        }

        public int GetRamSize()
        {
            var sizeS = GetStringValue(Ram, RamSize);
            // Same trimming as the temperature: "2048 MB" becomes "2048 " and parses to 2048,
            // while a value without a space is parsed whole.
            int i = sizeS.IndexOf(' ');
            if (i > 0)
            {
                sizeS = sizeS.Substring(0, i + 1);
            }
            return int.Parse(sizeS, CultureInfo.InvariantCulture);
        }
    }
}
