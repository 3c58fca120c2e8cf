/*
 * Declares a handler signature for collection change notifications that takes a sender and event
 * arguments.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Collection
{
    public delegate void CollectionChangeDelegate(Object sender, EventArgs e);
}
