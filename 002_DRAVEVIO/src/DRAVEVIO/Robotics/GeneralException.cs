using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics {
    /// <summary>
    /// This class is a base exception for the DRAVEVIO exceptions.
    /// </summary>
    [Serializable]
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public abstract class GeneralException : BaseException {
        /// <summary>
        /// _load is set only by SetHresult, and only then does Message look up text by hresult.
        /// _message caches the result after the first read.
        /// </summary>
        private bool _load;
        private string _message;

        /// <summary>
        /// Initializes a new instance of the GeneralException class
        /// </summary>
        protected internal GeneralException() {
        }

        /// <summary>
        /// Initializes a new instance of the GeneralException class
        /// </summary>
        /// <param name="message">The message</param>
        protected internal GeneralException(String message)
            : base(message) {
        }

        /// <summary>
        /// Initializes a new instance of the GeneralException class
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="innerException">The inner exception</param>
        protected internal GeneralException(String message, Exception innerException)
            : base(message, innerException) {
        }


        /// <summary>
        /// Initialises a new instance of the GeneralException class with the specified SerializationInfo and StreamingContext
        /// </summary>
        /// <param name="info">The SerializationInfo</param>
        /// <param name="context">The StreamingContext</param>
        protected GeneralException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }

        /// <summary>
        /// With an inner exception, the message is taken from that exception, or from the first
        /// inner exception of an aggregate, and may be replaced by an override-table entry for its
        /// HResult. Without one, the message comes from the error table for this HResult. If
        /// nothing is found, base.Message is used.
        /// </summary>
        public override string Message {
            get {
                /* base.Message will in .Net versions prior to 2.0 return the type of exception. Howevever, in
                 * .Net version 2.0 it will return the actual error message, therefore we need to do something else.
                 */
                if (_load) {
                    if (_message == null) {
                        if (null != InnerException) {
                            Exception e = null;
                            AggregateException aggregateException = InnerException as AggregateException;
                            if ((aggregateException != null) && (aggregateException.InnerExceptions != null) &&
                                (0 < aggregateException.InnerExceptions.Count)) {
                                e = aggregateException.InnerExceptions[0];
                            }
                            else {
                                e = InnerException;
                            }
             
                            _message = e.Message;
                            TryLoadPCSDKMessage(e.HResult, ref _message);
                        }
                        else {
                            LoadMessage();
                        }
                    }
                    return _message ?? base.Message;
                }
                return base.Message;
            }
        }

        internal void SetHresult(int hres) {
            HResult = hres;
            _load = true;
        }
        private void LoadMessage() {
            // The override table is checked only when the main table has an entry for the code,
            // and an override match replaces that text.
            if (TryLoadMessage("DRAVEVIO.Robotics.Controllers.DRAVEVIO.Robotics.RobError.xml", HResult, ref _message)) {
                TryLoadPCSDKMessage(HResult, ref _message);
            }
        }

        private static bool TryLoadPCSDKMessage(int HResult, ref string message) {
            return TryLoadMessage("DRAVEVIO.Robotics.Controllers.DRAVEVIO.Robotics.OverwriteRobError.xml", HResult, ref message);
        }

        private static bool TryLoadMessage(string streamName, int HResult, ref string message) {
            // The code is formatted to match the attribute text in the resources. For example,
            // 0xC004841C is written as "0xC004841CL".
            string errorCode = string.Format(CultureInfo.InvariantCulture, "0x{0:X}L", HResult);
            using(Stream stream = typeof(GeneralException).Assembly.GetManifestResourceStream(streamName)) {
                using(XmlReader reader = XmlReader.Create(stream)) {
                    while(reader.Read()) {
                        // Compares only the first attribute of each element other than the root
                        // ErrorCodes element, and returns the inner XML of the first match.
                        if(reader.NodeType == XmlNodeType.Element && reader.Name != "ErrorCodes" && reader.GetAttribute(0) == errorCode) {
                            message = reader.ReadInnerXml();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
