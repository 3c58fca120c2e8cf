using System;

namespace DRAVEVIO.Robotics.RobApi2.Parser {
  #pragma warning disable 1591

    /// <summary>
    /// Exception class for xpath parser errors.
    /// </summary>
    [Serializable()]
    internal class XPathParserException : Exception {
        /// <summary>
        /// Instantiate exception.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public XPathParserException(string message) : base(message) { }
        /// <summary>
        /// Instantiates exception.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public XPathParserException(string message, Exception inner)
            : base(message, inner) { }
    }
}
