/*
 * Declares a controller's SMB data as settable properties: a serial number with its own validity
 * flag and three RobSMBStatus values for the cabinet and for the sensor, plus three integer
 * fields.
 */
namespace RobotStudio.Services.RobApi
{
    public interface IRobControllerSMBData
    {
        bool CabinetSerialNumberValid { get; set; }
        string CabinetSerialNumber { get; set; }
        RobSMBStatus CabinetSISStatus { get; set; }
        RobSMBStatus CabinetABSACCStatus { get; set; }
        RobSMBStatus CabinetCalibStatus { get; set; }

        bool SensorSerialNumberValid { get; set; }
        string SensorSerialNumber { get; set; }
        RobSMBStatus SensorSISStatus { get; set; }
        RobSMBStatus SensorABSACCStatus { get; set; }
        RobSMBStatus SensorCalibStatus { get; set; }

        int DriveModule { get; set; }
        int MeasurementLink { get; set; }
        int MeasurementBoard { get; set; }
    }
}
