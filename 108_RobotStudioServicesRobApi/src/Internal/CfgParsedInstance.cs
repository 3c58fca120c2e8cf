/*
 * Stores one configuration instance: its raw source line, a case-insensitive attribute map, and an
 * id the parser fills from a separate public-id line. Name is the value of the name attribute, or
 * null if there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotStudio.Services.RobApi.Internal
{
    public class CfgParsedInstance
    {
        public Dictionary<string, string> Data { get; private set; }
        public ulong InstanceId { get; internal set; }
        public String RawText { get; private set; }

        public CfgParsedInstance(string rawText)
        {
            RawText = rawText;
            Data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public String Name =>
            TryGetValue("name", out var value)
                ? value
                : null;

        public bool TryGetValue(string attributeName, out string value)
        {
            return Data.TryGetValue(attributeName, out value);
        }

        public IEnumerable<String> GetAttributeNames()
        {
            // Returns a copy of the keys, so callers can change Data while iterating.
            return Data.Keys.ToList();
        }
    }
}
