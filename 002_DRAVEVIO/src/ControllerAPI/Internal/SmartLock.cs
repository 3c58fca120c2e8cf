using System;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// A named monitor: Lock runs an action while holding it (re-entrant on one thread).
    /// </summary>
    internal sealed class SmartLock
    {
        private readonly string _name;

        public SmartLock(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public void Lock(Action action)
        {
            Monitor.Enter(this);
            try
            {
                action();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
