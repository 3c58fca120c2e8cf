namespace RobotStudio.Services.RobApi
{
    public struct KeyStringInfo
    {
        public string Key;
        public uint SerialNo;
        public uint SignatureNo;
        public string ProgramName;
    }

    /// <summary>
    /// User components use 1 to 999, and the special components have fixed signatures above 1000.
    /// </summary>
    public static class RobInstallSignatures
    {
        /// <summary>
        /// Usable signatures for user components, e.g., tasks.
        /// </summary>
        public const int SIGNATURE_MIN = 1;
        /// <summary>
        /// Inclusive upper bound of the user range; SIGNATURE_EXT starts just above it at 1001.
        /// </summary>
        public const int SIGNATURE_MAX = 999;

        /// <summary>
        /// Signature of a user extension (header) among the components.
        /// </summary>
        public const int SIGNATURE_EXT = 1001;
        /// <summary>
        /// Signature of a user EOs (header) among the components.
        /// </summary>
        public const int SIGNATURE_EO = 1002;
        /// <summary>
        /// Signature of a the boot application.
        /// </summary>
        public const int SIGNATURE_BOOT = 1003;
        /// <summary>
        /// Signature of a the file server.
        /// </summary>
        public const int SIGNATURE_FS = 1004;
        /// <summary>
        /// Signature of the user extension license.
        /// </summary>
        public const int SIGNATURE_LICEXT = 1023;
    }
    
}
