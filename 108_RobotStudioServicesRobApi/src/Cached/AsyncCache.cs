/*
 * Lazily computes a value with an async factory and keeps it until reset, letting only one caller
 * touch the cached state at a time. GetValueAsync runs the factory only when no valid value is
 * held, and ResetAsync clears it so the next read recomputes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Cached
{
    internal class AsyncCache<T> : IDisposable
    {
        /// <summary>
        /// The initial count of one lets a single caller in, so concurrent first reads wait instead
        /// of each invoking the factory.
        /// </summary>
        SemaphoreSlim _sem = new SemaphoreSlim(1); //lock
        bool _valid;
        T _value;
        Func<Task<T>> _getValueFunc;

        public AsyncCache(Func<Task<T>> getValueFunc)
        {
            if (getValueFunc == null)
            {
                throw new ArgumentNullException(nameof(getValueFunc));
            }

            _getValueFunc = getValueFunc;
        }

        public async Task ResetAsync()
        {
            await _sem.WaitAsync();
            _valid = false;
            _value = default;
            _sem.Release();
        }

        public async Task<T> GetValueAsync()
        {
            await _sem.WaitAsync();
            try
            {
                if (!_valid)
                {
                    // The factory runs while the semaphore is held; if it throws, _valid stays
                    // false and the next call retries.
                    T newValue = await _getValueFunc?.Invoke();
                    _value = newValue;
                    _valid = true;
                }
            }
            finally
            {
                _sem.Release();
            }

            return _value;
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _sem?.Dispose();
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
