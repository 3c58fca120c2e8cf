/*
 * Labels a data server as IPS, controller or external.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup
{
  internal enum MachineServerType
  {
    IPS,
    Controller,
    External,
  }
}
