namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// Enumeration type used by the IPS calibration thread
    /// </summary>
    public enum CalibrationState { Calibrating, Error, Idle, Unknown };
}
