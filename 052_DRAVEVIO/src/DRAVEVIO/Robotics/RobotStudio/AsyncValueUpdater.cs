/*
 * Coalesces value updates: Set stores the latest value and, if no update is running, awaits the
 * update action repeatedly until the value it last applied matches the latest one. Calls made
 * while an update is in flight return at once. For Set(1) followed by Set(2) and Set(3) during the
 * first await, the action runs for 1 and then 3, skipping 2.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Update a backgend task when the value is set
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncValueUpdater<T>
    {
        T _shouldValue;
        Func<T, Task> _updateAction;
        bool _updating;

        public AsyncValueUpdater(Func<T, Task> updateAction)
        {
            _updateAction = updateAction;
        }

        public async Task Set(T value)
        {
            _shouldValue = value;

            if (_updating)
                return;

            _updating = true;
            try
            {
                T commitedValue;
                do
                {
                    commitedValue = _shouldValue;
                    await _updateAction(_shouldValue);
                } while (!EqualityComparer<T>.Default.Equals(commitedValue, _shouldValue));
            }
            finally
            {
                // Resetting the flag in finally lets a later Set start a new loop even if the
                // action threw.
                _updating = false;
            }
        }
    }
}
