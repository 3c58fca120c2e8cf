/*
 * Internal compile-time constants for controller id and name lengths, key and option sizes, and an
 * event priority; because they are const, their values are built into each call site.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    internal static class RobConstants
    {
        public const int ROBCONTROLLER_MAX_CTRLID_LEN = 256;
        public const int ROBCONTROLLER_MAX_CTRLNAME_LEN = 256;
        public const int RetrieveOptimal = -1;
        public const int UAS_ENCRYPT_KEY_SIZE = 27;
        public const uint CRYPT_OPTIONS = 0xBBEFF801;
        public const int CRYPT_OPTIONS_SIZE = 4;
        public const uint RobEventPriorityHigh = 0xFFFFFFFE;
        public const int ROBCMCTRL_PROP_MAX_BUFFERSIZE = 1;
    }
}
