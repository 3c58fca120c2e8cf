/*
 * Stores the timeout and slow factor in Adapter's shared static fields, then calls Uas.Init; the
 * class itself cannot be instantiated.
 */
using System;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

namespace Adapters
{
    [CLSCompliant(false)]
    public abstract class Manager : Adapter
    {
        private Manager()
            : base(null)
        { }

        public static void Init(int timeout, float slow)
        { Adapter._dwTimeout = (uint)timeout; Adapter._fSlow = slow; Uas.Init(); }
    }
}
