/*
 * Implements the SMB data interface with auto-properties only, with no checks, so values pass
 * through unchanged and start as false, null, zero or the enum's zero value.
 */
namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Being internal, it can be reached from outside this assembly only through the interface.
    /// </summary>
    internal class RobSMBControllerData : IRobControllerSMBData
    {
        public bool CabinetSerialNumberValid { get; set; }
        public string CabinetSerialNumber { get; set; }
        public RobSMBStatus CabinetSISStatus { get; set; }
        public RobSMBStatus CabinetABSACCStatus { get; set; }
        public RobSMBStatus CabinetCalibStatus { get; set; }

        public bool SensorSerialNumberValid { get; set; }
        public string SensorSerialNumber { get; set; }
        public RobSMBStatus SensorSISStatus { get; set; }
        public RobSMBStatus SensorABSACCStatus { get; set; }
        public RobSMBStatus SensorCalibStatus { get; set; }

        public int DriveModule { get; set; }
        public int MeasurementLink { get; set; }
        public int MeasurementBoard { get; set; }
    }
}
