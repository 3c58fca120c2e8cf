/*
 * Plain record pairing a position extent with a module name and a routine name.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobPCP
  {
    public RobPosExt Range;
    public string ModuleName;
    public string RoutineName;
  }
}
