/*
 * Maps error ids, ignoring case, to severities that override the defaults ErrorMessageFactory
 * would use. Configure adds or replaces an entry, and GetSeverityFor returns the entry or the
 * caller's fallback.
 */
using System;
using System.Collections.Generic;
namespace Dravevio.Robotics.Parsers.Rapid
{
    public class RapidErrorMessageConfig
    {
        private Dictionary<string, Severity> _errors = new Dictionary<string, Severity>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A later call for the same id replaces the earlier one, and "r900" and "R900" name the
        /// same entry.
        /// </summary>
        public void Configure(string errorId, Severity severity)
        {
            if (_errors.ContainsKey(errorId))
            {
                _errors[errorId] = severity;
            }
            else
            {
                _errors.Add(errorId, severity);
            }
        }

        internal Severity GetSeverityFor(string errorId, Severity severity)
        {
            if (_errors.ContainsKey(errorId))
            {
                return _errors[errorId];
            }
            return severity;
        }
    }
}
