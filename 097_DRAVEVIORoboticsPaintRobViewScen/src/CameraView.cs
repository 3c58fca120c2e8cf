/*
 * Names the six viewing sides that select how the trackball remaps axes.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Scene
{
  public enum CameraView
  {
    Front,
    Back,
    Top,
    Bottom,
    Left,
    Right
  }
}
