/*
 * A reference-counted controller object, shared between server tags, and the name it is found by.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
  internal class SignalTags
  {
    public string SignalName { get; set; }
    public IDisposable Tag { get; set; }
    public int Count { get; set; }
  }
}
