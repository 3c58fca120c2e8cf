// Stand-in for Slps.Licensing.Installation (not served here): the installer base class that
// DRAVEVIO.Robotics.Paint.RobView.License (folder 083) derives from. The stand-in licensing
// runtime (stubs/Microsoft.Licensing) keeps no store that needs installing, so verification
// only checks what the caller handed in; it installs and grants nothing.
using System;
using System.Configuration.Install;

namespace Slps.Licensing.Installation
{
    public static class RuntimeInstaller
    {
        /// <summary>
        /// What the installer registers for the permutation.
        /// </summary>
        public enum OptionsEnum
        {
            AddinPermit
        }
    }

    /// <summary>
    /// Installs and verifies the licensing runtime for one licence permutation.
    /// </summary>
    public class PermutationInstallerBase : Installer
    {
        private readonly string _permutationId;
        private readonly RuntimeInstaller.OptionsEnum _options;

        public PermutationInstallerBase(string permutationId, RuntimeInstaller.OptionsEnum options)
        {
            if (string.IsNullOrEmpty(permutationId))
                throw new ArgumentException("A permutation id is needed", "permutationId");
            _permutationId = permutationId;
            _options = options;
        }

        /// <summary>
        /// Throws Microsoft.Licensing.StorageInaccessibleException when the licence storage of
        /// the permutation cannot be reached. The stand-in runtime has an (empty) store in memory.
        /// </summary>
        public void VerifyInstalled()
        {
            if (Microsoft.Licensing.SLMRuntimeFactory.CachedForProtectedAssembly(GetType().Assembly).Licenses == null)
                throw new Microsoft.Licensing.StorageInaccessibleException(string.Format("The licence storage of permutation {0} cannot be reached", _permutationId));
        }
    }
}
