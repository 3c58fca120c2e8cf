namespace RobotStudio.Services.RobApi.Desktop
{
    /// <summary>
    /// A response to the DRAVEVIORobotControllerCerficateRequired event.
    /// </summary>
    public enum ServerCertificateValidationResponse
    {
        /// <summary>
        /// The certificate is not trusted and the connection will not be established.
        /// </summary>
        Reject = 0,

        /// <summary>
        /// The certificate is trusted for this session.
        /// </summary>
        AcceptOnce,

        /// <summary>
        /// The certificate is trusted always.
        /// </summary>
        WhiteList
    }
}
