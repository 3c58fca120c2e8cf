/*
 * Result holding a new module name and a change count that stays -1 unless set.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobSetTextResult
  {
    public string NewModuleName;
    public int ChangeCount = -1;
  }
}
