/*
 * Immutable error record for relayed RWS calls, built either from explicit values, as for timeouts
 * and transport failures with uint.MaxValue as the code, or copied field by field from a
 * deserialized TransportRwsError.
 */
using System.Net;
using RobotStudio.Services.RobApi;

namespace RobotStudio.Services.RobApi.Transport.RWSRemote
{
    public class RwsErrorRemote : IRwsError
    {
        internal RwsErrorRemote(HttpStatusCode httpStatusCode, RobHResult errorCode, string message)
        {
            HttpStatusCode = httpStatusCode;
            ErrorCode = errorCode;
            Message = message;
        }

        internal RwsErrorRemote(TransportRwsError error)
        {
            this.HttpStatusCode = error.HttpStatusCode;
            this.ErrorCode = error.ErrorCode;
            this.Message = error.Message;
        }

        public HttpStatusCode HttpStatusCode { get; }
        public RobHResult ErrorCode { get; }
        public string Message { get; }
    }
}
