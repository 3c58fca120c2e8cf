using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Finds RobotWare media on this PC through the provider the host registers
    /// (RpkProvider); without one there is no local media.
    /// </summary>
    public static class RobInstall
    {
        public static IRobInstallRpkProvider RpkProvider { get; set; }

        /// <summary>
        /// The folder of the unpacked RobotWare media of version, or null when there is none.
        /// With useVc, media of an acceptable version (as a virtual controller runs) is taken too;
        /// otherwise only the exact version.
        /// </summary>
        public static async Task<string> FindRobotWarePathAsync(RobMediaVersion version, bool useVc)
        {
            var provider = RpkProvider;
            if (provider == null || version == null)
                return null;
            return await provider.FindUnpackedRobotWarePathAsync(version, !useVc).ConfigureAwait(false);
        }
    }
}
