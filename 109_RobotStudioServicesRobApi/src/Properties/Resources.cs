/*
 * Looks up the certificate dialog's strings through a ResourceManager under the settable Culture,
 * and builds its icons from embedded manifest resources each time they are read.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace RobotStudio.Services.RobApi.Desktop
{
    /// <summary>
    /// The texts (Properties/Resources.resx) and images (Properties/Info.png, Warning.png) of the
    /// certificate dialog.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager("RobotStudio.Services.RobApi.Desktop.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// While this stays null, ResourceManager uses the current UI culture for each lookup.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string DefaultCertWarning => _resourceManager.GetString("DefaultCertWarning", Culture);

        internal static string CertTrustError => _resourceManager.GetString("CertTrustError", Culture);

        internal static string CertMismatch => _resourceManager.GetString("CertMismatch", Culture);

        /// <summary>
        /// Each read decodes a new Bitmap, which the caller then owns.
        /// </summary>
        internal static Bitmap Info => LoadImage("Info.png");

        internal static Bitmap Warning => LoadImage("Warning.png");

        private static Bitmap LoadImage(string name)
        {
            // The name is appended to the namespace prefix, so "Info.png" is read from the
            // resource "RobotStudio.Services.RobApi.Desktop.Properties.Info.png".
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("RobotStudio.Services.RobApi.Desktop.Properties." + name))
                return new Bitmap(stream);
        }
    }
}
