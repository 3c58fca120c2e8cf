/*
 * Builds a read-only task entry from one RWS response item, giving a name, a selection state and a
 * motion flag.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobTaskPanelItem
  {
    public string Name { get; internal set; }
    public RobTaskSelectionState State { get; internal set; }
    public bool IsMotionTask { get; internal set; }

    /// <summary>
    /// Returns null when the item has no name; an active value other than On or Off, including a
    /// missing one, becomes NotApplicable.
    /// </summary>
    internal static RobTaskPanelItem ParseRws(IRwsResponseItem item)
    {
      var taskname = item["name"];
      if (taskname is null) return null;
      var ret = new RobTaskPanelItem { Name = taskname };
      switch (item["active"]) { 
        case "On": ret.State = RobTaskSelectionState.On; break;
        case "Off": ret.State = RobTaskSelectionState.Off; break;
        case "NA": 
        default: ret.State = RobTaskSelectionState.NotApplicable; break;
      }
      ret.IsMotionTask = RwsHelper.IsTrue(item["motiontask"]);
      return ret;
    }
  }
}
