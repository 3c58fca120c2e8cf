/*
 * Plain record of three position extents: an overall range plus first and last objects.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobObjectListExtents
  {
    public RobPosExt Range;
    public RobPosExt FirstObject;
    public RobPosExt LastObject;
  }
}
