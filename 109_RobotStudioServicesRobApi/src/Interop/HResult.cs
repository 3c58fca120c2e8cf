/*
 * Holds HRESULT codes that the RobApi layer compares against the results of COM calls.
 */
namespace RobotStudio.Services.RobApi.Interop
{
    internal static class HResult
    {
        public const int ROB_E_CONTROLLER_NOT_PRESENT = unchecked((int)0xC0040411); // -1073478639;
        public const int ROB_E_VC_RUNNING = unchecked((int)0xC0040703); // -1073477885;
        public const int ROB_E_VC_COLDSTART_REQUIRED = unchecked((int)0xC0040704); // -1073477884;
    }
}
