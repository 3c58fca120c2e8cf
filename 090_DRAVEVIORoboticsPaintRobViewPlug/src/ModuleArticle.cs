/*
 * Names the three RFID-tracked paint applicator parts.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid {
  public enum ModuleArticle {
    AirMotor,
    Bellcup,
    SaNozzle
  }
}
