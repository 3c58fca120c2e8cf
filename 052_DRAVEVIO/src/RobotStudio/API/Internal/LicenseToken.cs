/*
 * Holds one feature name and releases that feature's license through LicenseValidator on Dispose.
 * A null or empty name makes Dispose do nothing.
 */
using DRAVEVIO.Robotics.RobotStudio;
using System;
using Microsoft.Licensing;
using LicenseInformation = Microsoft.Licensing.LicenseInformation;

namespace RobotStudio.API.Internal
{
    internal class LicenseToken : IDisposable
    {
        private string _feature;
        internal LicenseToken(string feature)
        {
            _feature = feature;
        }

        public void Dispose()
        {
            if (!string.IsNullOrEmpty(_feature))
            {
                LicenseValidator.ReleaseLicense(_feature);
            }
        }
    }
}
