/*
 * Builds the error messages produced while parsing Rapid code and records them in one place.
 * Static state shared by every caller holds the current file name, an optional listener that
 * collects each message, and an optional config that can override severity by error id. Callers
 * set the file, listener and config first. Each Create overload then resolves the severity, builds
 * the message with the current file name, hands it to the listener if one is set, and returns it.
 * ErrorMessageListner is an append-only list of what was created.
 */
using Antlr4.Runtime;
using System.Collections.Generic;
namespace Dravevio.Robotics.Parsers.Rapid
{
    class ErrorMessageFactory
    {
        /// <summary>
        /// Stays "N/a" until SetFile is called, and every later message carries whatever name was
        /// set last.
        /// </summary>
        private static string _currentFile = "N/a";
        private static ErrorMessageListner _errorMessageListner;
        private static RapidErrorMessageConfig _rapidErrorMessageConfig;

        public static ErrorMessage Create(string errorId, string message, IToken start)
        {
            // The default is Error, and a configured severity for this id replaces it.
            Severity severity = Severity.Error;
            if (_rapidErrorMessageConfig != null)
            {
                severity = _rapidErrorMessageConfig.GetSeverityFor(errorId, severity);
            }

            var error = new ErrorMessage(errorId, _currentFile, message,
                start, (int)severity);
            if (_errorMessageListner != null)
            {
                _errorMessageListner.Add(error);
            }
            return error;
        }
        internal static void SetFile(string fileName)
        {
            _currentFile = fileName;
        }
        /// <summary>
        /// The severity argument is only a fallback: a config entry for errorId wins, so passing
        /// Warning still yields Error if the config says so.
        /// </summary>
        internal static ErrorMessage Create(string errorId, string msg, int line, int charPositionInLine, Severity severity = Severity.Error)
        {
            if (_rapidErrorMessageConfig != null)
            {
                severity = _rapidErrorMessageConfig.GetSeverityFor(errorId, severity);
            }

            var error = new ErrorMessage(errorId, _currentFile, msg, line, charPositionInLine, (int)severity);
            if (_errorMessageListner!=null)
            {
                _errorMessageListner.Add(error);
            }
            return error;
        }

        internal static void SetListner(ErrorMessageListner errorMessageListner)
        {
            _errorMessageListner = errorMessageListner;
        }

        internal static void Configure(RapidErrorMessageConfig config)
        {
            _rapidErrorMessageConfig = config;
        }
    }
    class ErrorMessageListner
    {
        /// <summary>
        /// Grows for the lifetime of the listener, and GetErrors hands out this same list rather
        /// than a snapshot.
        /// </summary>
        List<ErrorMessage> _errors = new List<ErrorMessage>();
        internal void Add(ErrorMessage error)
        {
            _errors.Add(error);
        }

        internal IEnumerable<ErrorMessage> GetErrors()
        {
            return _errors;
        }
    }
}
