/*
 * Plain record holding a routine URL, stack URL, position extent and execution level.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobActivationRecord
  {
    public string RoutineUrl;
    public RobPosExt PCP;
    public string StackUrl;

    public RobExecutionLevel ExecutionLevel;
  }
}
