/*
 * Plain, mutable pair of a name string and a value string.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobUIParams
  {
    public string Name { get; set; }
    public string Value { get; set; }
  }
}
