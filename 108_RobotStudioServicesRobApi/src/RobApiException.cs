using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// A failure reported by the controller or the transport. HResult holds the status
    /// (a RobHResult value); the message combines its text, the caller's message and the data of
    /// the reply.
    /// </summary>
    [Serializable]
    public class RobApiException : Exception
    {
        public RobApiException(RobHResult hr, string message = null, string messageDetails = null, Exception cause = null)
            : this(unchecked((int)hr), messageDetails, message, cause)
        {
        }

        public RobApiException(int status, string data, string message = null, Exception cause = null)
            : base(BuildMessage(status, data, message), cause)
        {
            HResult = status;
            ControllerData = data;
        }

        public RobApiException(RobApiResult result, string message)
            : this(result.Status, result.Data, message)
        {
        }

        public RobHResult RobHResult => unchecked((RobHResult)HResult);

        /// <summary>
        /// The data of the controller's reply, or the details given by the caller.
        /// </summary>
        public string ControllerData { get; }

        private static string BuildMessage(int status, string data, string message)
        {
            string text = ErrorStrings.GetErrorString(status);
            if (!string.IsNullOrEmpty(message))
                text += " " + message;
            if (!string.IsNullOrEmpty(data))
                text += " (" + data + ")";
            return text;
        }
    }

    /// <summary>
    /// Result codes of the desktop transport that have no RobHResult member.
    /// </summary>
    public static class RobResult
    {
        public static readonly int RESULT_TIMEOUT = unchecked((int)RobHResult.ROB_E_TIMEOUT);
        public static readonly int RESULT_EXE = unchecked((int)RobHResult.ROB_E_CONNECT);
        public static readonly int RESULT_ERR = unchecked((int)RobHResult.ROB_E_FAIL);
        public static readonly int LOGIN_FAILED = unchecked((int)RobHResult.SYS_CTRL_E_UAS_REJECT);
    }
}
