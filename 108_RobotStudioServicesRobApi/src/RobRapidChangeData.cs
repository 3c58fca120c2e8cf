/*
 * Describes a change by type, task, module and change count; setters are internal, so only this
 * assembly fills it.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobRapidChangeData
  {
    public RobRapidChangeType ChangeType { get; internal set; }
    public string TaskName { get; internal set; }
    public string ModuleName { get; internal set; }
    public int ChangeCount { get; internal set; }
  }
}
