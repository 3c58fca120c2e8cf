/*
 * A custom error body keyed by error number, with id and type.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public interface ICustomError
  {
    int Id { get; set; }
    int ErrorNumber { get; set; }
    string CustomBody { get; set; }
    int Type { get; set; }
  }
}
