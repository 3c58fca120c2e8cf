// Stand-in for the licensing runtime Microsoft.Licensing (not served here): the runtime, licence
// and exception members that DRAVEVIO.Robotics.Paint.RobView.License (folder 083) calls.
// This stand-in always refuses: its licence store is empty and it installs nothing, so every
// product that asks it runs unlicensed.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Licensing
{
    /// <summary>
    /// State of an installed licence.
    /// </summary>
    public enum LicenseState
    {
        Valid,
        Expired
    }

    /// <summary>
    /// A feature (a named right) that a licence grants.
    /// </summary>
    public interface IFeature
    {
        string Name { get; }
    }

    /// <summary>
    /// An installed licence.
    /// </summary>
    public interface ILicense
    {
        IEnumerable<IFeature> Features { get; }
        LicenseState State { get; }
        DateTime ActualExpirationDate { get; }
    }

    /// <summary>
    /// The licences installed on this machine.
    /// </summary>
    public interface ILicenseStore
    {
        IEnumerable<ILicense> GetLicenses(string productName, string productVersion);
    }

    /// <summary>
    /// The licensing runtime of one protected assembly.
    /// </summary>
    public interface ISLMRuntime
    {
        ILicenseStore Licenses { get; }
    }

    public static class SLMRuntimeFactory
    {
        /// <summary>
        /// The runtime for the given assembly; one per assembly.
        /// </summary>
        public static ISLMRuntime CachedForProtectedAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            lock (_runtimes)
            {
                SLMRuntime runtime;
                if (!_runtimes.TryGetValue(assembly, out runtime))
                {
                    runtime = new SLMRuntime();
                    _runtimes.Add(assembly, runtime);
                }
                return runtime;
            }
        }

        private static readonly Dictionary<Assembly, SLMRuntime> _runtimes = new Dictionary<Assembly, SLMRuntime>();
    }

    /// <summary>
    /// The stand-in runtime: its store holds no licence.
    /// </summary>
    internal class SLMRuntime : ISLMRuntime, ILicenseStore
    {
        public ILicenseStore Licenses
        {
            get { return this; }
        }

        public IEnumerable<ILicense> GetLicenses(string productName, string productVersion)
        {
            return new ILicense[0];
        }
    }

    /// <summary>
    /// Raised when the licence storage of this machine cannot be reached.
    /// </summary>
    public class StorageInaccessibleException : Exception
    {
        public StorageInaccessibleException(string message)
            : base(message)
        {
        }
    }
}
