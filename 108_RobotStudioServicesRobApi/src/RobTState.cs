/*
 * Numbering starts at -1 for Unknown, so NoSteps is 0 and Cycling is 6.
 */
namespace RobotStudio.Services.RobApi
{
  public enum RobTState
  {
    Unknown = -1,
    NoSteps,
    CycleStop,
    CycleStopChanged,
    StepStop,
    Running,
    StartSteps,
    Cycling   // step forever
  }
}
