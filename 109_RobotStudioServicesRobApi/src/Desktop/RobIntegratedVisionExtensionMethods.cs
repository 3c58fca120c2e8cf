/*
 * Adds GetCameras, which awaits the camera count, then fetches each camera by index 0 to count-1
 * in turn into an array in index order; a count of zero gives an empty array.
 */
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Desktop
{
    public static class RobIntegratedVisionExtensionMethods
    {
        public static async Task<RobCameraInfo[]> GetCameras(this IRobIntegratedVision vision)
        {
            var count = await vision.GetNumberOfCameras().ConfigureAwait(false);
            var cameras = new RobCameraInfo[count];
            for (uint i = 0; i < count; i++)
            {
                var camera = await vision.GetCameraInfoUsingIndex(i).ConfigureAwait(false);
                cameras[i] = camera;
            }
            return cameras;
        }
    }
}
