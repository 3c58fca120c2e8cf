using Microsoft.Win32;
using System.Diagnostics;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// This class implement a performance counter. It check in the registry if
    /// usage of the counter is enabled and if so it increase or decreases these
    /// counter.
    /// </summary>
    public class PCounter
    {
        private const string _category = "DRAVEVIO Robotics PC SDK";
        private const string _registryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\DRAVEVIO\Robotics IT\"
                                             + @"Applications\Robot Application Builder";

        private const string _valueName = "EnableLocalCounters";

        private bool _inUse;
        private PerformanceCounter _process;
        private PerformanceCounter _global;

        /// <summary>
        /// Constructs a new performance counter with the given name.
        /// </summary>
        /// <param name="name">Name of counter.</param>
        public PCounter(string name)
        {
            // The enable check runs once here, so a change in the registry takes effect only for
            // counters constructed afterwards.
            _inUse = IsEnabledInRegistry() && CategoryExists();
            if (_inUse)
            {
                Process thisProcess = Process.GetCurrentProcess();
                // Each counter has a per-process instance named after the process, plus a shared
                // Global instance. The per-process instance is removed when the process ends.
                _process = CreateCounter(_category, name, thisProcess.ProcessName, false);
                _global = CreateCounter(_category, name, "Global", true);
            }
        }

        /// <summary>
        /// Decrement the performance counter for this process and the global counter.
        /// </summary>
        public void Decrement()
        {
            if (_inUse)
            {
                _process.Decrement();
                _global.Decrement();
            }
        }

        /// <summary>
        /// Increments the performance counter for this process and global counter.
        /// </summary>
        public void Increment()
        {
            if (_inUse)
            {
                _process.Increment();
                _global.Increment();
            }
        }

        /// <summary>
        /// Get the value of the performance counter for this process.
        /// </summary>
        /// <value>Value of the performance counter.</value>
        public long ProcessValue
        {
            get
            {
                return _inUse ? _process.RawValue : 0;
            }
        }

        /// <summary>
        /// Get the value of the global performance counter.
        /// </summary>
        /// <value>Value of the global performance counter.</value>
        public long GlobalValue
        {
            get
            {
                return _inUse ? _global.RawValue : 0;
            }
        }

        /// <summary>
        /// Increments the given performance counter.
        /// </summary>
        /// <returns>Incremented performance counter.</returns>
        public static PCounter operator ++(PCounter counter)
        {
            // The operator modifies the counter passed in and returns that same object, so
            // counter++ and ++counter both give the updated instance.
            counter.Increment();
            return counter;
        }

        /// <summary>
        /// Deincrements the given performance counter.
        /// </summary>
        /// <returns>Decremented performance counter.</returns>
        public static PCounter operator --(PCounter counter)
        {
            counter.Decrement();
            return counter;
        }

        #region Private methods
        private bool IsEnabledInRegistry()
        {
            bool rc = false;
            try
            {
                // Only a string value is accepted. A DWORD or a missing key yields null and leaves
                // counting disabled.
                string s = Registry.GetValue(_registryPath, _valueName, null) as string;
                if (s != null)
                {
                    bool.TryParse(s, out rc);
                }
            }
            catch
            {
                // Any failure reading the registry, such as an access denial, disables counting
                // instead of stopping construction.
                rc = false;
            }

            return rc;
        }

        private static bool CategoryExists()
        {
            return PerformanceCounterCategory.Exists(_category);
        }

        private PerformanceCounter CreateCounter(string category, string name, string instance, bool global)
        {
            return new PerformanceCounter
            {
                CategoryName = category,
                CounterName = name,
                InstanceName = instance,
                InstanceLifetime = global 
                                       ? PerformanceCounterInstanceLifetime.Global 
                                       : PerformanceCounterInstanceLifetime.Process,
                ReadOnly = false
            };
        }
        #endregion Private methods
    }
}
