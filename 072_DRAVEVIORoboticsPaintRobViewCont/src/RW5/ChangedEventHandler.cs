using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    /// <summary>
    /// Delegate for updated event handler
    /// </summary>
    /// <typeparam name="TSender">The type of the object that was updated.</typeparam>
    /// <typeparam name="TValue">The type of the updated value.</typeparam>
    /// <param name="sender">The original object being triggered.</param>
    /// <param name="value">The new value.</param>
    public delegate void ChangedEventHandler<TSender, TValue>(TSender sender, TValue value);
}
